using System;
using System.Data;
using System.Xml;

namespace Siemens.WELTADOR.Framework
{
	/// <summary>
	/// Zusammenfassung für IGateway.
	/// </summary>
	public interface IUGateway : IGateway, IDisposable
	{
		/// <summary>
		/// Implementations raise MessageSent only after the partner-format message has been handed
		/// to the transport.
		/// </summary>
		event MessageReceivedEventHandler      MessageReceived;
		event MessageSentEventHandler          MessageSent;
		event ConnectionStateChangedEventHandler ConnectionStateChanged;

		/// <summary>
		/// Number of received messages
		/// </summary>
		int ReceivedMessages
		{
			get;
		}

		/// <summary>
		/// Number of received bytes
		/// </summary>
		int ReceivedBytes
		{
			get;
		}

		/// <summary>
		/// Number of sent messages
		/// </summary>
		int SentMessages
		{
			get;
		}

		/// <summary>
		/// Number of sent bytes
		/// </summary>
		int SentBytes
		{
			get;
		}

		/// <summary>
		/// Name of the system
		/// </summary>
		string SystemName
		{
			get;
		}
		
		/// <summary>
		/// Returns if the connection is open or not
		/// </summary>
		bool IsConnectionOpen
		{
			get;
		}

		/// <summary>
		/// Sending before Open depends on the implementation.
		/// </summary>
		void Open ();

		/// <summary>
		/// Sends the specified XmlDocument to the remote gateway
		/// </summary>
		/// <param name="xdMessageData">a system message</param>
		void Send (XmlDocument xdMessageData, string strMessageName);

		/// <summary>
		/// Sends the specified DataSet to the remote gateway
		/// </summary>
		/// <param name="dsMessageData">a data set object</param>
		void Send (DataSet dsMessageData, string strMessageName);

	}
}
