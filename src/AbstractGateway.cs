using System;
using System.Xml;
using System.IO;
using System.Data;
using Siemens.WELTADOR.Framework.Logging;

namespace Siemens.WELTADOR.Framework
{
    /// <summary>
    /// Alle spezifischen Gateway-Modulen sollten von dieser Klasse abgeleitet werden.
    /// </summary>
    public abstract class AbstractGateway : IGateway , IDisposable
    {
        #region Properties

        /// <summary>
        /// Die Anzahl der von dieser Instanz empfangenen Nachrichten
        /// </summary>
        protected int iReceivedMessages;

        /// <summary>
        /// Die Anzahl der von dieser Instanz empfangenen Bytes
        /// </summary>
        protected int iReceivedBytes;

        /// <summary>
        /// Die Anzahl der von dieser Instanz gesendeten Nachrichten
        /// </summary>
        protected int iSentMessages;

        /// <summary>
        /// Die Anzahl der von dieser Instanz gesendeten Bytes
        /// </summary>
        protected int iSentBytes;

        /// <summary>
        /// Repraesentiert, ob die Kommunikationsstrecke zum Partnersystem aufgebaut ist oder nicht
        /// </summary>
        protected bool isConnectionOpen;

        /// <summary>
        /// Eine Instance von Stream2Xml, um das Nachrichtformat umzuwandeln
        /// </summary>
        protected Stream2Xml stream2Xml;

        /// <summary>
        /// Eine XmlDocument-Instance der Konfigurationsdatei für dieses Gateway
        /// </summary>
        protected XmlDocument xdConfig;

        /// <summary>
        /// Der Name des Systems, zu dem der Gatewayaufgebaut wird
        /// </summary>
        protected string strSystemName;

        /// <summary>
        /// Der Xpath zum Systemnamen
        /// </summary>
        protected const string strSystemNameXPath = "SystemName";
        #endregion

        /// <summary>
        /// Shared "Gateways" category, the same one SelectGateway uses.
        /// </summary>
        private CM100Logger logger;

        #region Events

        /// <summary>
        /// Der Ereignishandler für neue Nachrichten
        /// </summary>
        public abstract event MessageReceivedEventHandler MessageReceived;


        /// <summary>
        /// Der Ereignishandler für gesendete Nachrichten
        /// </summary>
        public virtual event MessageSentEventHandler MessageSent;
		/// <summary>
		/// Abstract, so every derived gateway must declare and raise it itself.
		/// </summary>
		public abstract event ConnectionStateChangedEventHandler ConnectionStateChanged;
		#endregion


        /// <summary>
        /// Öffnet die Verbindung
        /// </summary>
        public abstract void Open ();

        public abstract void Dispose();

        #region Constructor

        /// <summary>
        /// Counters start at zero and the connection is marked closed until a derived Open sets it.
        /// </summary>
        public AbstractGateway(XmlDocument xdGatewayConfig, XmlDocument xdStream2XmlConfig)
        {
            iReceivedBytes    = 0;
            iReceivedMessages = 0;
            iSentBytes = 0;
            iSentMessages = 0;
            isConnectionOpen = false;

            xdConfig = xdGatewayConfig;
            // A missing SystemName element yields null here. The catch below turns that into an
            // empty name instead of failing construction.
            XmlElement xeSystemName = xdConfig.DocumentElement.SelectSingleNode(strSystemNameXPath) as XmlElement;
            try
            {
                strSystemName  = xeSystemName.InnerText;
            }
            catch (NullReferenceException)
            {
                strSystemName = string.Empty;
            }
            // The conversion configuration is separate from the gateway configuration; both must
            // belong to the same partner system.
            stream2Xml = new Stream2Xml(xdStream2XmlConfig);

            logger = new CM100Logger("Gateways");
        }
        #endregion

        #region <properties>

        /// <summary>
        /// Die Anzahl der von dieser Instanz empfangenen Bytes
        /// </summary>
        public virtual int ReceivedBytes
        {
            get{  return iReceivedBytes;  }
        }

        /// <summary>
        /// Die Anzahl der von dieser Instanz empfangenen Nachrichten
        /// </summary>
        public virtual int ReceivedMessages
        {
            get{  return iReceivedMessages;  }
        }

        /// <summary>
        /// Der Name des Systems, zu dem der Gateway aufgebaut wird
        /// </summary>
        public virtual string SystemName
        {
            get{  return strSystemName;  }
        }

        /// <summary>
        /// Die Anzahl der von dieser Instanz gesendeten Bytes
        /// </summary>
        public virtual int SentBytes
        {
            get{  return iSentBytes;  }
        }

        /// <summary>
        /// Die Anzahl der von dieser Instanz gesendeten Nachrichten
        /// </summary>
        public virtual int SentMessages
        {
            get{  return iSentMessages;  }
        }

        /// <summary>
        /// Repraesentiert, ob die Kommunikationsstrecke zum Partnersystem aufgebaut ist oder nicht
        /// </summary>
        public virtual bool IsConnectionOpen
        {
            get{  return isConnectionOpen;  }
        }
        #endregion

        #region IGateway

        /// <summary>
        /// Explicit and constant: through IGateway both statuses always read 0 and writes are
        /// dropped.
        /// </summary>
        int IGateway.StatusExtern
        {
            get { return 0; }
            set { }
        }

        int IGateway.StatusPartner
        {
            get { return 0; }
            set { }
        }

        /// <summary>
        /// Beendet die Verbindung
        /// </summary>
        void IGateway.Close()
        {
            isConnectionOpen = false;
        }
        #endregion


        /// <summary>
        /// Plain storage; nothing in this class reads it.
        /// </summary>
        public string StrDatapath { get; set; }


		#region Methods

		/// <summary>
		/// Sendet eine Nachricht an das Partnersystem
		/// </summary>
		/// <param name="strMessageName">der Name der entsprechenden Message im der Konfigurationsdatei</param>
		/// <param name="strMessage">der zu sendende Nachrichteninhalt</param>
		public abstract void Send(string strMessageName, string strMessage);

		/// <summary>
		///  Sendet eine Nachricht in Xml-Format an das Partnersystem
		/// </summary>
		/// <param name="xdMessageData">die Originaldaten</param>
		/// <param name="strMessageName">der Name der entsprechenden Message im der Konfigurationsdatei</param>
		public virtual void Send(XmlDocument xdMessageData, string strMessageName)
		{
			// zuerst muss die Nachricht in das für Partnersystem entsprechende Format umgewandelt werden.
			// XmlNode mit der Message bearbeiten
			if (xdMessageData.DocumentElement.SelectSingleNode("Message") == null)
			{    // falls der Node noch nicht da ist, einfügen
				XmlElement xeMessage = xdMessageData.CreateElement ("Message");
				xeMessage.SetAttribute ("name", strMessageName);
				xdMessageData.DocumentElement.AppendChild (xeMessage);
			}


			// Must run before conversion so the document carries everything ConvertToMessage
			// needs.
			stream2Xml.CompleteDocument(xdMessageData.DocumentElement);

			string strMessage = stream2Xml.ConvertToMessage(strSystemName, strMessageName, xdMessageData.DocumentElement);

			// und dann senden
			Send (strMessageName, strMessage);

            //log message
            logger.Info($"Die gesendete Nachricht: {strMessage}");

			// Handlers receive the original document, already extended by the Message element.
			if (MessageSent != null)
			{
				MessageEventArgs e = new MessageEventArgs (strMessageName, strMessage, xdMessageData);
				MessageSent (this, e);
			}
		}

		/// <summary>
		/// Sendet ein DataSet-Object an das Partnersystem
		/// </summary>
		/// <param name="dsMessageData">DataSet-Object</param>
		/// <param name="strMessageName">der Name der entsprechenden Message im der Konfigurationsdatei</param>
		public virtual void Send (DataSet dsMessageData, string strMessageName)
		{
			// DataSet in XmlDocument mit ReadXmlSchema einlesen. Dabei werden alle Informationen
			// von der gegebenen Schema genutzt.
			StringReader sr      = new StringReader (dsMessageData.GetXml ());
			XmlTextReader rd     = new XmlTextReader (sr);
			XmlDocument   xdData = new XmlDocument ();
			xdData.Load (rd);
			rd.Close ();
			sr.Close ();

            //log message
            logger.Info("Die zu sendenden Originaldaten: " + xdData.OuterXml);

            // jetzt die Daten in das Partnerformat umwandeln
            XmlDocument xdStream = new XmlDocument ();
			// The result is written into a fresh document, which then goes through the XML Send.
			// MessageSent therefore carries the transformed document, not the raw table data.
			stream2Xml.TransformDocument (strSystemName, strMessageName, xdData.DocumentElement, xdStream);

			// und senden
			Send (xdStream, strMessageName);
		}
		#endregion

	}
}
