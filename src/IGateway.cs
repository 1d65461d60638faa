using System;
using System.Xml;
using System.Data;

namespace Siemens.WELTADOR.Framework
{
    /// <summary>
    /// Interface for gateway classes.
    /// Gateway classes provide the interface for Service Layer clients to receive and send messages from or to 
    /// an external system.
    /// </summary>
    public partial interface IGateway : System.IDisposable
    {

        #region Status
        /// <summary>
        /// Get number of bytes received from external system.
        /// </summary>
        int ReceivedBytes { get; }

        /// <summary>
        /// Provide the number of messages received (with defined and undefined message type)
        /// </summary>
        /// <remarks>
        /// Messages without message type are subtracted after receipt (for counting)
        /// </remarks>
        int ReceivedMessages { get; }

        /// <summary>
        /// Provide the number of bytes sent to external system
        /// </summary>
        int SentBytes { get; }

        /// <summary>
        /// Provide the number of message sent (with defined and undefined message type)
        /// </summary>
        /// <remarks>
        /// Messages without message type are added after send (for counting)
        /// </remarks>
        int SentMessages { get; }

        /// <summary>
        /// Provide the name of the external system which the gateway is connected to
        /// </summary>
        string SystemName { get; }

        /// <summary>
        /// Provide the status of a connection between gateway and external system.
        /// </summary>
        /// <value>true if connect to external system is open; otherwise false.</value>
        bool IsConnectionOpen { get; }
        #endregion

        #region Methods
        /// <summary>
        /// Open the connection between gateway and external system.
        /// </summary>
        void Open();

        #endregion

        #region Message transfer

        /// <summary>
        /// Send a message to a external system.
        /// </summary>
        /// <param name="strMessageName">Name of the message (is used as message type)</param>
        /// <param name="strMessage">Message content</param>
        void Send(string strMessageName, string strMessage);

        /// <summary>
        /// Send a message to a external system.
        /// </summary>
        /// <param name="strMessageName">Name of the message (is used as message type)</param>
        /// <param name="xdMessageData">Message content</param>
        void Send(XmlDocument xdMessageData, string strMessageName);

        /// <summary>
        /// Send a message to a external system.
        /// </summary>
        /// <param name="strMessageName">Name of the message (is used as message type)</param>
        /// <param name="dsMessageData">Message content</param>
        void Send(DataSet dsMessageData, string strMessageName);

        /// <summary>
        /// Specifies a location to store messages in filebased communications systems.
        /// </summary>
        string StrDatapath { get; set; }

        /// <summary>
        /// This event occurs when a message is received from external system.
        /// </summary>
        event MessageReceivedEventHandler MessageReceived;

        /// <summary>
        /// This event occurs when a message is sent to the external system.
        /// </summary>
        event MessageSentEventHandler MessageSent;
        #endregion
    }
}
