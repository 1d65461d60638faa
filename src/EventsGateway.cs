using System;
using System.Data;
using System.Xml;

namespace Siemens.WELTADOR.Framework
{
	/// <summary>
	/// Zusammenfassung für MessageEventArgs.
	/// </summary>
	public class MessageEventArgs : System.EventArgs
	{
		/// <summary>
		/// Built by the partner-format conversion; the XML and DataSet forms are optional and may
		/// be null.
		/// </summary>
		private string strMessageID;
		private string strMessage;

		private XmlDocument xdMessage;
		private DataSet     dsMessageData;

		/// <summary>
		/// Leaves AsXml null; use this form when no XML form of the message exists.
		/// </summary>
		public MessageEventArgs(string strMessageID, string strMessage)
		{
			this.strMessageID = strMessageID;
			this.strMessage   = strMessage;
		}

		public MessageEventArgs(string strMessageID, string strMessage, XmlDocument xdMessage)
		{
			this.strMessageID = strMessageID;
			this.strMessage   = strMessage;
			this.xdMessage    = xdMessage;
		}

		/// <summary>
		/// Message Id getter
		/// </summary>
		public string MessageID
		{
			get { return strMessageID; }
		}

		/// <summary>
		/// Message getter
		/// </summary>
		public string Message
		{
			get { return strMessage; }
		}

		/// <summary>
		/// XmlDocument getter
		/// </summary>
		public XmlDocument AsXml
		{
			get { return xdMessage; }
		}

		/// <summary>
		/// DataSet getter -setter
		/// </summary>
		public DataSet AsDataset
		{
			get { return dsMessageData; }
			set { dsMessageData = value; }
		}
	}

	/// <summary>
	/// Not derived from EventArgs; handlers receive it as a plain object.
	/// </summary>
	public class ConnectionStateChangedEventArgs
	{
		private bool isOpen;
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="isOpen">is gateway open</param>
		public ConnectionStateChangedEventArgs(bool isOpen)
		{
			this.isOpen = isOpen;
		}

		/// <summary>
		/// Allows to check if a gateway is open
		/// </summary>
		public bool IsOpen
		{
			get
			{
				return isOpen;
			}
		}


	}
}
