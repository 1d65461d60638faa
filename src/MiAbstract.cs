using System.Xml;
using Siemens.WELTADOR.Framework.Logging;
using System.Data;
using System;

namespace Siemens.WELTADOR.Framework
{
    // The 'MiAbstract' class
    public abstract class MiAbstract : IUMi, IDisposable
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
        /// Der externe Status
        /// 1 oder 0
        /// </summary>
        protected int iStatusExtern = 1;

        /// <summary>
        /// Der Parnter Status
        /// 1 oder 0
        /// </summary>
        protected int iStatusPartner = 1;

        /// <summary>
        /// Repraesentiert, ob die Kommunikationsstrecke zum Partnersystem aufgebaut ist oder nicht
        /// </summary>
        protected bool isConnectionOpen;

        /// <summary>
        /// Eine Instance von Stream2Xml, um das Nachrichtformat umzuwandeln
        /// </summary>
        protected Stream2Xml stream2Xml;

        /// <summary>
        /// Eine XmlDocument-Instance der Konfigurationsdatei für dieses Gateway ("Gatewayconfig.xml")
        /// </summary>
        protected XmlDocument xdConfig;

        /// <summary>
        /// Der Name des Systems, zu dem der Mieaufgebaut wird
        /// </summary>
        protected string strSystemName;

        /// <summary>
        /// Der Xpath zum Systemnamen
        /// </summary>
        protected const string strSystemNameXPath = "SystemName";

        #endregion

        /// <summary>
        /// Shared "Gateways" category, the same one AbstractGateway uses.
        /// </summary>
        CM100Logger logger;

        #region Events

        /// <summary>
        /// Der Ereignishandler für neue Nachrichten
        /// </summary>
        public abstract event MessageReceivedEventHandler MessageReceived;


        /// <summary>
        /// Der Ereignishandler für gesendete Nachrichten
        /// </summary>
        public virtual event MessageSentEventHandler MessageSent;

        #endregion

        /// <summary>
        /// Öffnet die Verbindung
        /// </summary>
        public abstract void Open ();

        /// <summary>
        /// Beendet die Verbindung
        /// </summary>
        public abstract void Close();
        public abstract void Dispose();


        #region Constructor

          /// <summary>
          /// Same setup as AbstractGateway: counters at zero, closed state, and an empty system
          /// name when the SystemName element is missing.
          /// </summary>
          public MiAbstract(XmlDocument xdGatewayConfig, XmlDocument xdStream2XmlConfig)
          {
            iReceivedBytes    = 0;
            iReceivedMessages = 0;
            iSentBytes = 0;
            iSentMessages = 0;
            isConnectionOpen = false;

            xdConfig = xdGatewayConfig;
            XmlElement xeSystemName = xdConfig.DocumentElement.SelectSingleNode(strSystemNameXPath) as XmlElement;
            try
            {
              strSystemName  = xeSystemName.InnerText;
            }
            catch (NullReferenceException)
            {
              strSystemName = string.Empty;
            }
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
        /// Der Name des Systems, zu dem der Mieaufgebaut wird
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
            // Settable, unlike the other counters, so derived or outside code may reset it.
            set{  iSentBytes = value;  }
        }

        public virtual int StatusExtern
        {
            get {   return iStatusExtern;    }
            set {  iStatusExtern = value;    }
        }

        public virtual int StatusPartner
        {
            get {   return iStatusPartner;   }
            set {  iStatusPartner = value;   }
        }

        /// <summary>
        /// Die Anzahl der von dieser Instanz gesendeten Nachrichten
        /// </summary>
        public virtual int SentMessages
        {
            get{  return iSentMessages;  }
        }
        #endregion

        /// <summary>
        /// Repraesentiert, ob die Kommunikationsstrecke zum Partnersystem aufgebaut ist oder nicht
        /// </summary>
        public virtual bool IsConnectionOpen
        {
            get{  return isConnectionOpen;   }
        }


        public string StrDatapath { get; set; }


        #region Methods

        /// <summary>
        /// Sendet eine Nachricht an das Partnersystem
        /// </summary>
        /// <param name="strMessageName">der Name der entsprechenden Message im der Konfigurationsdatei</param>
        /// <param name="strMessage">der zu sendende Nachrichteninhalt</param>
        public abstract void Send(string strMessageName, string strMessage);


        public virtual void Send(XmlDocument xdMessageData, string strMessageName)
        {
            // zuerst muss die Nachricht in das für Partnersystem entsprechende Format umgewandelt werden.
            // XmlNode mit der Message bearbeiten

            if (xdMessageData.DocumentElement == null)
            {
                return;
            }
            // A root that is itself named Message counts as already tagged, so no child element is
            // appended in that case.
            if (xdMessageData.DocumentElement.Name != "Message" && xdMessageData.DocumentElement.SelectSingleNode("Message") == null)
            {  // falls der Node noch nicht da ist, einfügen
              XmlElement xeMessage = xdMessageData.CreateElement("Message");
                xeMessage.SetAttribute("name", strMessageName);
                xdMessageData.DocumentElement.AppendChild(xeMessage);
            }
            stream2Xml.CompleteDocument(xdMessageData.DocumentElement);
            string strMessage = stream2Xml.ConvertToMessage(strSystemName, strMessageName, xdMessageData.DocumentElement);

            // und dann senden
            Send(strMessageName, strMessage);

            // Logged at debug level, after the transport call, and only if that call did not
            // throw.
            logger.DebugFormat("Die gesendete Nachricht:  \r\n {0}", strMessage);

            logger.DebugFormat("Die gesendete Nachricht als XmlDokumnet: \r\n {0}", Tools.GetFormatedXmlDocument(xdMessageData));

            if (MessageSent != null)
            {
              MessageEventArgs e = new MessageEventArgs (strMessageName, strMessage, xdMessageData);
              MessageSent (this, e);
            }
        }

        public virtual void Send(DataSet dsMessageData, string strMessageName)
        {
            // DataSet über Stream2Xml in ein XmlDocument umwandeln

            XmlDocument xdData = new XmlDocument(); 
            // Unlike AbstractGateway, the DataSet is mapped directly into a document by
            // Stream2Xml, with no extra transformation step before the XML Send.
            this.stream2Xml.MessageFromDataSet(dsMessageData, xdData, strMessageName);

            // und senden
            Send (xdData, strMessageName);
        }
        #endregion
	}
}
