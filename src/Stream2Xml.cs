/*
 * Converts between fixed-format text messages, XML message documents and DataSets, driven by the
 * configuration XmlDocument given to the constructor. Incoming text is matched against regular
 * expressions built from the Data elements of a receive Message configuration, and nested Message
 * configurations repeat for as long as they keep matching. Outgoing XML becomes text either
 * through XSLT bodies wrapped in a generated stylesheet frame or by joining Output selections.
 * CompleteDocument pads, formats and maps field values to their configured lengths, while the
 * MessageToDataset and MessageFromDataSet pairs move values between message XML and DataSet tables
 * through Mapping elements. Several values carry over between calls: the end token, the
 * parsing-error flag, the wrapping sequence number, the last quoted Wagennummer used as a filter
 * and the site-specific default table.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Windows.Forms;

using Siemens.WELTADOR.Framework.Logging;


namespace Siemens.WELTADOR.Framework
{
	public class Stream2Xml
	{
		//Member
		int					iSequenzNummer = 0;
		XmlDocument			xdConfigData = null;
		CM100Logger			logger;
		/// <summary>
		/// Format template for a complete XSLT 1.0 stylesheet. {0} receives the output method
		/// ("text" or "xml") and {1} receives the body copied from an XslTrans configuration
		/// element.
		/// </summary>
		string				strXSLFrame = "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\"><xsl:output method=\"{0}\"/>{1}</xsl:stylesheet>";

		/// <summary>
		/// An empty value disables truncation. Otherwise both ParseMessage overloads cut the
		/// incoming text at the first occurrence of this token.
		/// </summary>
		string				strEndToken = string.Empty;
		/// <summary>
		/// A quoted literal that MessageFromDataSet appends to a configured filter expression. It
		/// starts as a pair of single quotes and is replaced by the quoted, trimmed value whenever
		/// a mapping targets Wagennummer.
		/// </summary>
		string				strFilterWagennummer = "''";

		/// <summary>
		/// Sentinels returned by generateRegularExpression in diagnostic mode. They mean the text
		/// failed at the first field, or it ended before the failing field's length.
		/// parseMessagePart logs no warning for either one.
		/// </summary>
		const string		wrongMessage = "WRONGMESSAGE";
		const string		cuttedMessage = "CUTTEDMESSAGE";
		const string		strLoggerName = "Stream2Xml";
		/// <summary>
		/// Reset by the three-argument ParseMessage and set by parseMessagePart. It reflects only
		/// the most recent parse.
		/// </summary>
		bool				isParsingErrorOccurred = false;
		/// <summary>
		/// Lookup table for defaults written as $[Key]. It is replaced as a whole through the
		/// Anlagenspezifisch setter.
		/// </summary>
		NameValueCollection	anlagenspezifischeBegriffe = new NameValueCollection();

		/// <summary>
		/// Element names that GetEVIidentifikation and GetEVImessage use to walk from the first
		/// MessageList of the configuration down to the template nodes they fill in.
		/// </summary>
		const string		strIdentifikation = "Identifikation";
		const string		strConnectAttempts = "connectAttempts";
		const string		strEVIidentification = "EVIidentification";
		const string		strMessageList = "MessageList";
		const string		strEVImessage = "EVImessage";
		const string		strStoerungsmeldung = "Stoerungsmeldung";
		const string		strEVIevent = "EVIevent";


		//Konstruktoren
		public Stream2Xml(XmlDocument xdConfig)
		{
			// The configuration may be null. ConvertToMessage, ParseMessage and the XSLT
			// TransformDocument check for that and return null, while the other methods use it
			// directly.
			xdConfigData = xdConfig;

			logger = new CM100Logger(strLoggerName);
		}

		//Funktionen

		/// <summary>
		/// Erzeugt einen String aus den Nachrichtendaten mit Hilfe des konfigurierten Stylesheets
		/// </summary>
		/// <param name="strMessageName"></param>
		/// <param name="xdMessageData"></param>
		/// <returns></returns>
		public string ConvertToMessage(string strSystem, string strMessageName, string strStyleSheetName, XmlDocument xdMessageData)
		{
			string			strXpath;
			XmlNode			xnConfig;
			XmlNode			xnMessageData;

			// Without configuration there is nothing to look up, so null is returned after a
			// warning instead of text.
			if (this.xdConfigData == null)
			{
				logger.WarnFormat(TracingMessages.GatewayConfigFileNotLoaded, strSystem);
				return null;
			}

			//Konfigurationsdaten fuer die Messagekonvertierung holen
			strXpath = string.Format("MessageList[@interface='{0}']/Message[(@name='{1}') and (@direction='send')]", strSystem, strMessageName);

			xnConfig = this.xdConfigData.DocumentElement.SelectSingleNode(strXpath);
			if (xnConfig == null)
			{
				logger.DebugFormat("Stream2Xml.ParseMessage: Ein XML-Element konnte mit dem XPath Ausdruck {0} nicht in den Konfigurationsdaten gefunden werden!", strXpath);
				return null;
			}

			//Pruefen ob die Message an sich im XML vorhanden ist (Daten von der KSS)
			strXpath = string.Format("Message[@name='{0}']", strMessageName);

			// The message data must hold a Message element of the same name as a direct child of
			// its document element; deeper occurrences are not found.
			xnMessageData = xdMessageData.DocumentElement.SelectSingleNode(strXpath);
			if (xnMessageData == null)
			{
				logger.DebugFormat("Stream2Xml.ParseMessage: Das XML-Dokument mit den Nachrichtendaten enthält kein Message Element mit dem Namen {0}", strMessageName);
				return null;
			}

			//umwandeln
			return convertToMessagePart(xnMessageData, xnConfig, strStyleSheetName);
		}

		/// <summary>
		/// Erzeugt einen String aus den Nachrichtendaten anhand der ToMessage-Konfiguration
		/// </summary>
		/// <param name="strMessageName"></param>
		/// <param name="xeMessageData"></param>
		/// <returns></returns>
		public string ConvertToMessage(string strSystem, string strMessageName, XmlElement xeMessageData)
		{
			string			strXpath;
			string			strXMLData;

			// Descends through first children until it reaches an element named Message or one
			// without children. A wrapper such as MessageList/Message is therefore skipped
			// automatically.
			while (xeMessageData.Name != "Message" && xeMessageData.HasChildNodes)
			{
				xeMessageData = xeMessageData.ChildNodes[0] as XmlElement;
			}

			//Konfigurationsdaten fuer die Messagekonvertierung holen
			strXpath = string.Format("MessageList[@interface='{0}']//Message[@name='{1}']/ToMessage", strSystem, strMessageName);

			XmlNode xnConfigContainer = xdConfigData.DocumentElement.SelectSingleNode(strXpath);
			// A missing ToMessage configuration contributes an empty string rather than null, so
			// the recursive calls below can concatenate without checks.
			if (xnConfigContainer == null)
				return string.Empty;

			//Antworten
			strXMLData = string.Empty;

			// Only Output children contribute. Their name attribute is an XPath relative to the
			// message element, and their texts are joined in configuration order.
			foreach (XmlNode xnConfig in xnConfigContainer.ChildNodes)
			{
				if (xnConfig.Name == "Output")
				{
					strXpath = ((XmlElement)xnConfig).GetAttribute("name");
					XmlNode xnOutput = xeMessageData.SelectSingleNode(strXpath);

					try
					{
						// A selection that finds no node throws here. The catch below turns that
						// into an empty result for the whole call, so text already gathered at
						// this level is dropped.
						strXMLData += xnOutput.InnerText;
					}
					catch (NullReferenceException)
					{
						logger.DebugFormat(
							"Innerhalb einer {0} Meldung an das {1} System sollte der Inhalt eines Knotens aus den Nachrichtendaten verwendet werden. " +
							"Dazu wurde der XPath Ausdruck '{2}' verwendet. Leider gab die Selektion keinen Knoten zurück. " +
							"Das Senden der Nachricht wurde abgebrochen. Inhalt der Meldungsdaten: \r\n {3}",
							strMessageName, strSystem, strXpath, xeMessageData.OuterXml);

						return string.Empty;
					}
				}
			}

			// Child Message elements are converted recursively and appended after this level's
			// outputs. For example, Outputs a and b with submessages s1 and s2 yield a, b, s1, s2
			// in that order.
			XmlNodeList xnlMessages = xeMessageData.SelectNodes("Message");
			foreach (XmlNode xnMessage in xnlMessages)
			{
				XmlElement xeMessage = xnMessage as XmlElement;
				string strSubMessageName = xeMessage.GetAttribute("name");

				strXMLData += ConvertToMessage(strSystem, strSubMessageName, xnMessage as XmlElement);
			}

			return strXMLData;
		}

		/// <summary>
		/// Looks up the named XslTrans under the message configuration and runs it with text output
		/// over a standalone copy of the message node. The results of child Message nodes are then
		/// appended, each paired with the configuration child of the same name.
		/// </summary>
		private string convertToMessagePart(XmlNode xnMessageData, XmlNode xnMessageConfig, string strStyleSheetName)
		{
			string			strStyleSheet;
			string			strXSLTFrame;
			StringReader	strStyleSheetReader;
			XmlTextReader	xtrStyleSheet;
			XslCompiledTransform		xctTranslater;
			StringWriter	strWriter;

			string			strTranslatedMessage;
			string			strXpath;
			XmlNode			xnStylesheet;
			XmlNodeList		xnlNachrichten;
			XmlDocument		xdTemp;
			XmlWriter		xwriter;

			strXpath = string.Format("XslTrans[@name='{0}']", strStyleSheetName);
			xnStylesheet = xnMessageConfig.SelectSingleNode(strXpath);
			if (xnStylesheet == null)
			{
				// A missing stylesheet yields an empty string, so a parent level appends nothing
				// for this message.
				return string.Empty;
			}

			strStyleSheet = xnStylesheet.InnerXml;

			strXSLTFrame = insertXslFrame(strStyleSheet, "text");
			strStyleSheetReader = new StringReader(strXSLTFrame);
			xtrStyleSheet = new XmlTextReader(strStyleSheetReader);

			//message Element umwandeln
			xdTemp = new XmlDocument();
			// Imports a deep copy into a fresh document, so the stylesheet's root node is this
			// message element and not the whole data document.
			xdTemp.AppendChild(xdTemp.ImportNode(xnMessageData, true));

			XPathNavigator xnav = xdTemp.CreateNavigator();

			xctTranslater = new XslCompiledTransform();
			// The stylesheet is compiled anew on every call, including every recursive call for
			// submessages.
			xctTranslater.Load(xtrStyleSheet, null, new XmlUrlResolver());


			using(strWriter = new StringWriter())
			{
				// Uses the compiled stylesheet's own output settings, so the text output method
				// from the frame takes effect.
				using(xwriter = XmlWriter.Create(strWriter, xctTranslater.OutputSettings))
				{
					xctTranslater.Transform(xnav, new XsltArgumentList(), xwriter);
				}
			}

			strTranslatedMessage = strWriter.ToString();


			//subelemente holen und umwandeln
			xnlNachrichten = xnMessageData.SelectNodes("Message");
			// Only direct child Message elements are visited here, and each one recurses into its
			// own children.
			foreach (XmlNode xnTempMessage in xnlNachrichten)
			{
				XmlNode xnNewConfig;
				XmlElement xeTemp = xnTempMessage as XmlElement;
				string strMessageName = xeTemp.GetAttribute("name");
				strXpath = string.Format("Message[@name='{0}']", strMessageName);
				xnNewConfig = xnMessageConfig.SelectSingleNode(strXpath);
				if (xnNewConfig == null)
				{
					logger.DebugFormat("Zu einer Nachricht mit dem Namen {0} gibt es keine Konfigdaten", strMessageName);
					// A submessage without a matching configuration child discards the whole part,
					// including this message's already transformed text.
					return string.Empty;
				}

				strTranslatedMessage += convertToMessagePart(xnTempMessage, xnNewConfig, strStyleSheetName);
			}

			return strTranslatedMessage;
		}

		/// <summary>
		/// Erzeugt ein XmlDokument von einem als Parameter übergebenen String
		/// </summary>
		/// <param name="strMessage">Der umzuwandelnden String</param>
		/// <returns></returns>
		public XmlDocument ParseMessage(string strSystem, string strMessage)
		{
			string			strXpath;
			XmlNodeList		xnlMessages;
			string			strMessageName;

			strMessageName = string.Empty;

			// Falls Endtoken -> Message kuerzen
			if (strEndToken != string.Empty)
			{
				// Cuts at the first occurrence of the token and drops the token itself. For
				// example, "ABC#XYZ" with token "#" becomes "ABC".
				if (strMessage.IndexOf(strEndToken) > -1)
				{
					strMessage = strMessage.Substring(0, strMessage.IndexOf(strEndToken));
				}
			}

			//Konfigurationsdaten laden
			if (this.xdConfigData == null)
			{
				logger.Debug("this.ParseMessage: Das XML-Dokument mit den Konfigurationsdaten konnte nicht geladen werden");
				return null;
			}

			//alle ankommende Messages holen
			strXpath = string.Format("MessageList[@interface='{0}']/Message[(@direction='receive')]", strSystem);

			// Candidate receive messages for this interface are returned in document order.
			xnlMessages = this.xdConfigData.DocumentElement.SelectNodes(strXpath);

			//Messagenamen holen
			foreach (XmlNode xnMessage in xnlMessages)
			{
				XmlElement xeMessage = xnMessage as XmlElement;
				string	strTemp = xeMessage.GetAttribute("name");

				// The first configured name that the text starts with is chosen. With names "AB"
				// listed before "ABC", a text "ABC…" is taken as "AB", so configuration order
				// decides between overlapping prefixes.
				if (strMessage.IndexOf(strTemp) == 0)
				{
					strMessageName = strTemp;
					break;
				}
			}

			//an Hauptfunktion delegieren
			return this.ParseMessage(strSystem, strMessageName, strMessage);
		}


		/// <summary>
		/// Erzeugt ein XmlDokument von einem als Parameter übergebenen String
		/// </summary>
		/// <param name="strMessage">Der umzuwandelnden String</param>
		/// <returns></returns>
		public XmlDocument ParseMessage(string strSystem, string strMessageName, string	strMessage)
		{
			string			strXpath;
			XmlElement		xeMessage;

			// Falls Endtoken -> Message kuerzen
			if (strEndToken != string.Empty)
			{
				if (strMessage.IndexOf(strEndToken) > -1)
				{
					strMessage = strMessage.Substring(0, strMessage.IndexOf(strEndToken));
				}
			}

			//Konfigurationsdaten laden
			if (this.xdConfigData == null)
			{
				logger.Debug("this.ParseMessage: Das XML-Dokument mit den Konfigurationsdaten konnte nicht geladen werden");
				return null;
			}

			//Message Konfigurationsdaten holen
			strXpath = string.Format("MessageList[@interface='{0}']/Message[(@name='{1}' and @direction='receive')]", strSystem, strMessageName);

			// Matches on both name and direction, so send configurations of the same name are
			// ignored.
			xeMessage = this.xdConfigData.DocumentElement.SelectSingleNode(strXpath) as XmlElement;
			// A "use" attribute redirects to the configuration of another receive message, whose
			// name and attributes the root element then takes.
			if (xeMessage != null && xeMessage.GetAttribute("use") != string.Empty)
			{
				strXpath = string.Format("MessageList[@interface='{0}']/Message[(@name='{1}' and @direction='receive')]", strSystem, xeMessage.GetAttribute("use"));

				xeMessage = this.xdConfigData.DocumentElement.SelectSingleNode(strXpath) as XmlElement;
			}

			if (xeMessage == null)
			{
				// When the "use" redirect fails, the logged XPath is the redirected one.
				logger.DebugFormat("Stream2Xml.ParseMessage: Ein XML-Element konnte mit dem XPath Ausdruck {0} nicht in den Konfigurationsdaten gefunden werden!", strXpath);
				return null;
			}

			XmlDocument xdMessageData = new XmlDocument();

			XmlDeclaration 	dec = xdMessageData.CreateXmlDeclaration("1.0", "utf-8", "");

			// A shallow import, so the root element takes over the configuration element's
			// attributes but none of its children. The parsed fields are appended afterwards.
			xdMessageData.AppendChild(xdMessageData.ImportNode(xeMessage, false));
			xdMessageData.InsertBefore(dec, xdMessageData.DocumentElement);

			isParsingErrorOccurred = false;
			// The returned position is ignored. A failed match leaves the root with no fields or
			// only some of them, and only IsParsingErrorOccurred tells a real parse error apart
			// from a cut or unknown message.
			parseMessagePart(xeMessage, xdMessageData.DocumentElement, strMessage, 0);

			return xdMessageData;
		}



		/// <summary>
		/// Matches the Data pattern of one configuration level at iStartPos, appends the captured
		/// fields to xeMessageRoot, then parses each child Message configuration as a repeating
		/// block. It returns the absolute position after the consumed text, or 0 when nothing
		/// matched or a count check failed.
		/// </summary>
		private int parseMessagePart(XmlElement xeConfig, XmlElement xeMessageRoot, string strMessage, int iStartPos)
		{
			// Reaching the end of the text returns 0, which a repeating caller reads as "no
			// further instance".
			if (iStartPos == strMessage.Length)
			{
				//nichts mehr zu parsen
				return 0;
			}

			String 	strRegexp;
			Regex 	regObject;
			Match	Match;
			string	strTemp, strTemp2;
			int		iRet;
			XmlElement 	xmlTemp = null;
			XmlNode		xnTemp;
			XmlDocument	xmlDoc;
			int			iNewStart;
			int			iProcessedChars;

			strTemp = strMessage.Substring(iStartPos);
			iProcessedChars = strTemp.Length;

			//Anfang d. Nachricht vorderen umbruch loeschen
			strTemp = strTemp.TrimStart(new char[] {'\r', '\n'});
			// Leading CR/LF characters are skipped but still counted. For example, start 10 with
			// remaining "\r\nAB": 4 characters become 2, so the start moves to 12.
			iStartPos += iProcessedChars - strTemp.Length;


			//Den Regulären Ausdruck für dieses Meldungsteil generieren
			strRegexp = generateRegularExpression( xeConfig, string.Empty);

			// The pattern begins with ^, so it can only match at the trimmed position.
			regObject = new Regex(strRegexp);
			Match = regObject.Match(strTemp);

			if (! Match.Success )
			{
				// On failure the pattern is rebuilt in diagnostic mode against the same text. This
				// finds the first field that fails and yields either a sentinel or a readable
				// description.
				strTemp2 = generateRegularExpression( xeConfig, strTemp);
				if (strTemp2 != cuttedMessage && strTemp2 != wrongMessage)
				{
					logger.WarnFormat("Das Parsen der Meldung war nicht erfolgreich: \r\n {0}", strTemp2);
					isParsingErrorOccurred = true;
				}
				return 0;
			}


			// Absolute position just after this level's fields. Child blocks continue from here.
			iNewStart = iStartPos + Match.Length ;
			// Fields are added before the child blocks are parsed, so they stay in the element
			// even if a later count check fails.
			regexMatch2Xml(Match, xeConfig, xeMessageRoot);

			xmlDoc = xeMessageRoot.OwnerDocument;

			foreach ( XmlNode xnTemp2 in xeConfig.ChildNodes )
			{
				xmlTemp = xnTemp2 as XmlElement;
				if (xmlTemp != null && xmlTemp.Name == "Message" )
				{
					string strMinCnt;
					int	iMinCount;

					// Das Zaehlfeld besorgen
					strMinCnt = xmlTemp.GetAttribute("checkCount");
					iMinCount = 0;
					if (strMinCnt != string.Empty)
					{
						// checkCount names a field that has already been parsed in this message,
						// and its value gives the expected number of repetitions. Any other count
						// marks a parsing error and aborts the whole part with 0, which drops it
						// together with its fields already added to the root.
						XmlNode xnTemp3 = xeMessageRoot.SelectSingleNode(strMinCnt);
						if (xnTemp3 != null)
						{
							strMinCnt = xnTemp3.InnerText;
							iMinCount = Convert.ToInt32(strMinCnt);
						}
					}

					int iCnt = 0;
					// A child Message block repeats as long as it keeps matching and consuming
					// text. Each match is appended and parsing continues after it. The failed final
					// attempt, or one that consumes nothing, is never appended.
					do
					{
						// Each attempt receives its own shallow copy of the child configuration.
						// The resulting element carries the configuration's attributes and gets
						// its fields only if the parse succeeds.
						xnTemp = xmlDoc.ImportNode(xnTemp2, false);
						iRet = this.parseMessagePart(xmlTemp, (XmlElement) xnTemp, strMessage, iNewStart);

						// A successful child returns a position greater than its start; a failure
						// returns 0. For example, a child starting at 20 that consumes 8
						// characters returns 28 and is appended, and the next attempt starts at
						// 28.
						if (iRet > iNewStart)
						{
							xnTemp = xeMessageRoot.AppendChild(xnTemp);
							iNewStart = iRet;
							iCnt++;
						}
						else
							iRet = 0;
					} while (iRet > 0);

					// Min Anzahl vorhanden ?
					if (iMinCount > 0 && iCnt != iMinCount)
					{
						// Nicht gut, ab hier war wohl Manip. am Paket
						isParsingErrorOccurred = true;
						return 0;
					}
				}
			}


			// Position after this level and all its accepted child blocks. The parent uses it as
			// the start of the next repetition.
			return iNewStart;
		}


		/// <summary>
		/// Creates one element per Data configuration child, named after the field and filled with
		/// the trimmed capture of the group of the same name. The value is then passed through the
		/// enum table or the null/default handling before the element is appended to xeRoot.
		/// </summary>
		private XmlElement regexMatch2Xml(Match match, XmlElement xeConfig, XmlElement xeRoot)
		{
			XmlElement				xmlTemp;
			XmlElement				xmlConfigElem;
			string					strName;
			string					strAllowedNull;
			bool					bAllowedNull;
			string					strDefault;
			string					strTemp;
			
			foreach (XmlNode oNodeTemp in xeConfig.ChildNodes)
			{
				if ( oNodeTemp.Name == "Data" )
				{
					xmlConfigElem = oNodeTemp as XmlElement;
					strName = xmlConfigElem.GetAttribute("name");
					strAllowedNull = xmlConfigElem.GetAttribute("allowedNull");
					// Convert.ToBoolean accepts "true" or "false" in any letter case; any other
					// non-empty text throws.
					bAllowedNull = (strAllowedNull != string.Empty) ? Convert.ToBoolean(strAllowedNull) : false ;
					strDefault = xmlConfigElem.GetAttribute("default");

					xmlTemp = xeRoot.OwnerDocument.CreateElement(strName);

					string capTemp;
					// generateRegularExpression names each capture group after the same name
					// attribute, so every Data field has a matching group in the match.
					capTemp = match.Groups[ strName ].Captures[0].Value ; 

					// For Ankunftszugnummer the leading zeros are also removed. For example, "
					// 00123 " becomes "123".
					if( strName == "Ankunftszugnummer")
						capTemp = capTemp.Trim(new char[] {' ', '\r', '\n'}).TrimStart(new char[] {'0'});
					else
						capTemp = capTemp.Trim(new char[] {' ', '\r', '\n'});

					xmlTemp.InnerText = capTemp;


					strTemp = xmlTemp.InnerText ;

					// An enum mapping wins over the null handling. The original text is kept in
					// oldValue so it remains traceable.
					string strEnumValue = GetEnumValue( xmlConfigElem, strTemp.Trim() );

					if( strEnumValue != string.Empty)
					{
						xmlTemp.InnerText = strEnumValue;
						xmlTemp.SetAttribute("oldValue", strTemp);
					}
					else if (strTemp.Trim() == string.Empty && bAllowedNull)
					{
						if( strDefault == string.Empty)
						{
							xmlTemp.InnerText = "NULL";
						}
						else
						{
							xmlTemp.InnerText = strDefault;
						}
					}

					xeRoot.AppendChild(xmlTemp);
				}
			}

			return null;
		}

		/// <summary>
		/// Erzeugt eine Message aus dem übergebenen DataSet
		/// </summary>
		/// <param name="dsInputMessage">Das Input DataSet</param>
		/// <param name="xdOutputMessage">Das erstellte XmlDokument</param>
		/// <param name="strMessageName">Die Bezeichnung der Meldung</param>
		public void MessageFromDataSet(DataSet dsInputMessage, XmlDocument xdOutputMessage, string strMessageName)
		{
			XmlElement				xeConfigMessage;
			string					strXPath;

			// Searches the MessageList of every interface and takes the first Message with this
			// name. When none exists, nothing is appended.
			strXPath = string.Format(@"MessageList/Message[@name='{0}']", strMessageName);
			xeConfigMessage = xdConfigData.DocumentElement.SelectSingleNode(strXPath) as XmlElement;
			if(xeConfigMessage != null)
			{
				MessageFromDataSet(dsInputMessage, xdOutputMessage, xeConfigMessage);
			}
		}

		/// <summary>
		/// Erzeugt eine Message aus dem übergebenen DataSet
		/// </summary>
		/// <param name="dsInputMessage">Das Input DataSet</param>
		/// <param name="xnOutputMessage">Das erstellte XmlDokument bzw. XmlElement</param>
		/// <param name="xeConfigData">Die Konfigurationsdaten</param>
		public void MessageFromDataSet(DataSet dsInputMessage, XmlNode xnOutputMessage, XmlElement xeConfigData)
		{
			// Builds Message elements from the rows of the configured table. For a document target
			// only the first row is used; for an element target there is one Message per row, each
			// followed by its recursively built submessages.
			XmlElement				xeRoot;
			XmlElement				xeMessage;
			XmlDocument				xdRoot;

			if( xnOutputMessage is XmlDocument)
			{
				xdRoot = xnOutputMessage as XmlDocument;
			}
			else
			{		
				xdRoot = xnOutputMessage.OwnerDocument;
			}

			XmlNodeList				xnlConfigNodes;
			XmlNodeList				xnlRows;
			DataTable				dtSource;

			XmlNamespaceManager		xnm;
			XmlNode					xnTemp;
			string					strSource, strTarget, strValue, strTableName;

			string					strXPath;
			string					strName;
			string					strTemp;
			int						iCurRow;

			// Registers each xmlns:prefix attribute of the configuration root, so the prefixes can
			// be used in the XPaths below.
			xnm = new XmlNamespaceManager(xdConfigData.NameTable);
			foreach (XmlAttribute att in xdConfigData.DocumentElement.Attributes)
			{
				if (att.Prefix == "xmlns")
				{
					xnm.AddNamespace(att.LocalName, att.Value);
				}
			}

			// Meldungstabellen holen ( im Übergebenen DataSet)
			strXPath = @"FromDataSet[@mapping='Tables']";
			// Without a Tables mapping this configuration level produces nothing, not even an
			// empty Message.
			if ((xnTemp = xeConfigData.SelectSingleNode(strXPath, xnm)) == null)
			{
				// Nichts anfangen
				return;
			}
			else
			{
				XmlElement xeFromDataSet;
				xeFromDataSet = xnTemp as XmlElement;

				strName = xeConfigData.GetAttribute("name");
				strTableName = xeFromDataSet.GetAttribute("tablename");
				if( strTableName == string.Empty || ! dsInputMessage.Tables.Contains(strTableName))
				{
					throw new Exception(string.Format("Der angegebene Tabellenname fuer ({0}) existiert nicht im übergebenen DataSet", strName));
				}

				// Sortierung sicherstellen
				strTemp = xeFromDataSet.GetAttribute("sort");
				dtSource = dsInputMessage.Tables[strTableName];
				if (strTemp != string.Empty)
				{
					// The sort attribute is passed on to Tools.GetSortetDataTable, and the
					// returned table replaces the source for everything below.
					dtSource = Tools.GetSortetDataTable(dtSource, strTemp, true);
				}

				// Filter setzen
				strTemp = xeFromDataSet.GetAttribute("filter");
				// The filter attribute is an expression prefix completed by the last quoted
				// Wagennummer. For example, "Wagennummer = " plus 4711 gives "Wagennummer =
				// '4711'". Because the parent row's mappings run before its submessages, a
				// submessage sees the Wagennummer of its parent row.
				if (strTemp != string.Empty && strFilterWagennummer != string.Empty)
				{
					dtSource = Tools.GetFilteretDataTable(dtSource, strTemp + strFilterWagennummer, true);
				}

				// Felder(als XML) konvertieren
				xnlConfigNodes = xeFromDataSet.SelectNodes("Mapping", xnm);

				// Falls nichts da ist leere Message rausschicken
				if (dtSource.Rows.Count == 0 && xnOutputMessage is XmlDocument )
				{
					xeMessage = xdRoot.CreateElement("Message");
					xeMessage.SetAttribute("name", strName);
					xeMessage = xnOutputMessage.AppendChild(xeMessage) as XmlElement;
				}

				// Alle infrage kommende Datensaetze durchlaufen
				iCurRow = 1;
				foreach (DataRow drTemp in dtSource.Rows)
				{
					// Falls eine TopLevelMessage (Ausgehende Nachricht) Return
					if (iCurRow > 1 && xnOutputMessage is XmlDocument )
					{
						break;
					}

					xeMessage = xdRoot.CreateElement("Message");
					xeMessage.SetAttribute("name", strName);
					xeMessage = xnOutputMessage.AppendChild(xeMessage) as XmlElement;
		
					// Meldungszeilen (Properties) parsen
					foreach (XmlNode xnConfigNode in xnlConfigNodes)
					{
						XmlElement xeNewData;
						XmlElement xeConfigData2 = xnConfigNode as XmlElement;

						strSource = xeConfigData2.GetAttribute("source");
						strTarget = xeConfigData2.GetAttribute("target");

						strValue = string.Empty;
						// A "Table.X" source is resolved through the special names below. Any
						// other X reads column X from the first row of that table.
						int iPunkt = strSource.IndexOf(".");
						if (iPunkt > -1)
						{
							string strSourceTable = strSource.Substring(0, iPunkt);
							string strSourceTemp = strSource.Substring(iPunkt + 1);

							if( ! dsInputMessage.Tables.Contains(strSourceTable))
							{
								throw new Exception(string.Format("Der angegebene Tabellenname fuer ({0}) existiert nicht im übergebenen DataSet", strName));
							}

							switch(strSourceTemp)
							{
								case "Count":

									// Counts the rows of the named table in the DataSet, not of
									// the sorted or filtered source.
									strValue = dsInputMessage.Tables[strSourceTable].Rows.Count.ToString();
									break;

								case "Index":
									
									// 1-based position of the current row within the sorted and
									// filtered source.
									strValue = iCurRow.ToString();
									break;

								case "value":
									// Reads from the current source row the column named by
									// target, not by source.
									strValue = drTemp[strTarget].ToString();
									break;

								// Sequenznummer ist im Erzeuger zu setzen
								case "SequenceNumber":
									// Emits the value before incrementing. For example, 999 is
									// emitted, the counter reaches 1000 and is reset to 1.
									strValue = iSequenzNummer.ToString();

									// Sequenznummern sind immer im Bereich von 1-999
									iSequenzNummer++;
									if (iSequenzNummer >= 1000)
									{
										iSequenzNummer = 1;
									}

									break;

									// Wert ausm Datensatz holen
								default:
									bool bHatRows;

									if( dsInputMessage.Tables[strSourceTable].Columns.Contains(strSourceTemp))
									{
										bHatRows = dsInputMessage.Tables[strSourceTable].Rows.Count > 0;
									}
									else
									{
										bHatRows = false;
									}

									if (bHatRows)
									{	
										// Always row 0 of the named table, regardless of which
										// source row is being mapped.
										strValue = dsInputMessage.Tables[strSourceTable].Rows[0][strSourceTemp].ToString();									
									}
									
									break;
							}
						}
						else
						{
							// Die Summe ist gefragt
							if (strSource.IndexOf("+") > -1)
							{
								string[] strArrTemp;
								int iTemp = 0;

								// Sums the Int32 columns named between the '+' signs in the
								// current row. Null cells and columns of other types are skipped.
								// For example, A=3, B null and C a string give "3".
								strArrTemp = strSource.Split(new Char[] {'+'});
								foreach (string strArrTemp2 in strArrTemp)
								{
									if (dtSource.Columns[strArrTemp2].DataType.FullName == "System.Int32")
									{
										if (!drTemp.IsNull(strArrTemp2))
										{
											iTemp += (int) drTemp[strArrTemp2];
										}
									}
								}

								strValue = iTemp.ToString();
							}
							else
							{
								if (! dtSource.Columns.Contains(strSource))
								{
									throw new Exception(string.Format("Das Feld ({0}) ist nicht in der Tabelle ({1}) des DataSets enthalten", strSource, dtSource.TableName));
								}

								if (drTemp[strSource] == DBNull.Value)
								{
									// DBNull becomes the marker "NULL", which CompleteDocument
									// later replaces with a default or blanks.
									strValue = "NULL";
								}
								else
								{
									if (dtSource.Columns[strSource].DataType.FullName == "System.Boolean" && drTemp.IsNull(strSource))
									{
										drTemp[strSource] = false;
									}

									if (dtSource.Columns[strSource].DataType.FullName == "System.DateTime")
									{
										// Formatted with the current culture's default pattern.
										// CompleteDocument's date case parses it back with
										// DateTime.Parse.
										strValue = ((DateTime) drTemp[strSource]).ToString();
									}
									else
									{
										strValue = drTemp[strSource].ToString();
										// Remembers the quoted, trimmed value for the filter of
										// later FromDataSet mappings, including those of this
										// row's submessages.
										if (strTarget == "Wagennummer") strFilterWagennummer = "'" + strValue.Trim() + "'" ;
									}
								}
							}
						}

						// Every mapping produces a target element, even when its value stayed
						// empty.
						xeNewData = xdRoot.CreateElement(strTarget);
						xeNewData.InnerText = strValue;
						xeMessage.AppendChild(xeNewData);
					}

					iCurRow++;

					//Submessages einlesen
					strXPath = @"Message";

					// Child Message configurations are built once per row and appended inside this
					// row's Message.
					xnlRows = xeConfigData.SelectNodes(strXPath, xnm);
					foreach (XmlNode xn2 in xnlRows)
					{
						XmlElement xeMessageConfig = xn2 as XmlElement;
						MessageFromDataSet(dsInputMessage, xeMessage, xeMessageConfig);
					}
				}
			}
		}



		/// <summary>
		/// Erstellt ebenfalls ein XML-Dokument, jedoch wird für die Konvertierung ein XslTransfom verwendet
		/// </summary>
		/// <param name="strMessageName"></param>
		/// <param name="strStyleSheetName"></param>
		/// <param name="xdMessageData"></param>
		/// <returns></returns>
		public XmlDocument TransformDocument(string strSystem, string strMessageName, string strStyleSheetName, XmlDocument xdMessageData)
		{
			// Runs the named send stylesheet with xml output over the whole message document, then
			// parses the output into a new XmlDocument.
			if (this.xdConfigData == null)
			{
				logger.Debug("Stream2Xml.ParseMessage: Das XML-Dokument mit den Konfigurationsdaten konnte nicht geladen werden");
				return null;
			}

			XmlDocument		xmlRetDoc;
			string			strXSLTFrame;
			string			strXpath;
			XmlNode			xn;
			XslCompiledTransform		xctTranslater;
			StringWriter	strWriter;
			XmlTextReader	xtrStyleSheet;
			XPathNavigator	xnav;
			XmlWriter		xwriter;

			//Konfigurationsdaten fuer die Messagekonvertierung holen
			strXpath = string.Format("MessageList[@interface='{0}']/Message[(@name='{1}') and (@direction='send')]/XslTrans[@name='{2}']",
				strSystem, strMessageName, strStyleSheetName);


			xn = this.xdConfigData.DocumentElement.SelectSingleNode(strXpath);

			if (xn == null)
			{
				logger.DebugFormat("this.TransformDocument: Ein XML-Element konnte mit dem XPath Ausdruck {0} nicht in den Konfigurationsdaten gefunden werden!", strXpath);
				return null;
			}

			strXSLTFrame = insertXslFrame(xn.InnerXml, "xml");

			StringReader	strXSLTReader = new StringReader(strXSLTFrame);
			xtrStyleSheet = new XmlTextReader(strXSLTReader);

			xnav = xdMessageData.CreateNavigator();

			xctTranslater = new XslCompiledTransform();
			xctTranslater.Load(xtrStyleSheet, null, new XmlUrlResolver());

			using(strWriter = new StringWriter())
			{
				// Created without the stylesheet's output settings. The result is read back below,
				// so it must be a well-formed document with a single root element.
				using ( xwriter = XmlWriter.Create( strWriter))
				{
					xctTranslater.Transform(xnav, new XsltArgumentList(), xwriter);
				}
			}
			
			xmlRetDoc = new XmlDocument();
			xmlRetDoc.Load(new XmlTextReader(new StringReader(strWriter.ToString())));

			return xmlRetDoc;
		}
		
		/// <summary>
		/// Setzt die Informationen aus 'xnMessageData' als TopLevel Message an den 'xnResult' Knoten an
		/// </summary>
		/// <param name="strMessageName"></param>
		/// <param name="xnMessageData"></param>
		/// <param name="xnResult"></param>
		public void TransformDocument(string strSystem, string strMessageName, XmlNode xnMessageData, XmlNode xnResult)
		{
			// Builds Message elements from source XML through a FromDataSet configuration with
			// XPATH mapping. For each node selected by the ParentNode XPath it creates one Message
			// with name and interface attributes, fills it from the Mappings and recurses into the
			// configured submessages.
			string			strXpath;
			string			strMapping;
			XmlNode			xnConfig;
			XmlDocument		xmlDataDoc;
			XmlDocument		xmlResultDoc;

			xmlDataDoc = xnMessageData.OwnerDocument;
			// A document target receives a new MessageList root, so it must not already have a
			// document element.
			if (xnResult is XmlDocument)
			{
				xmlResultDoc = xnResult as XmlDocument;
				xnResult = xmlResultDoc.AppendChild(xmlResultDoc.CreateElement(strMessageList));
			}
			else
			{
				xmlResultDoc = xnResult.OwnerDocument;
			}

			//Konfigurationsdaten fuer die Messagekonvertierung holen
			strXpath = string.Format("MessageList[@interface='{0}']//Message[@name='{1}']/FromDataSet", strSystem, strMessageName);

			xnConfig = this.xdConfigData.DocumentElement.SelectSingleNode(strXpath);
			if (xnConfig == null)
			{
				logger.DebugFormat("this.TransformDocument: Ein XML-Element konnte mit dem XPath Ausdruck {0} nicht in den Konfigurationsdaten gefunden werden!", strXpath);
				return;
			}

			XmlElement			xeConfig = xnConfig as XmlElement;
			XmlNodeList			xnlMappings;
			XmlNodeList			xnlSourceConfig;
			XmlNodeList			xnlMessages;
			XmlElement			xeMessage;
			// The configuration Message that owns this FromDataSet. Its child Message elements
			// define the submessages.
			XmlNode				xnParent = xeConfig.ParentNode;

			XmlNamespaceManager		xnm;
			Regex					regObject;
			Match					regExMatch;
			int						iCnt;

			xnm = new XmlNamespaceManager(xmlDataDoc.NameTable);
			foreach (XmlAttribute att in xdConfigData.DocumentElement.Attributes)
			{
				if (att.Prefix == "xmlns")
				{
					xnm.AddNamespace(att.LocalName, att.Value);
				}
			}

			strMapping = xeConfig.GetAttribute("mapping");
			// Only the XPATH mapping is handled here, in any letter case. Other mapping values
			// return without adding anything.
			if (strMapping.ToUpper() == "XPATH")
			{
				xnlMappings = xeConfig.SelectNodes("Mapping");

				// The text of ParentNode is an XPath, evaluated against the message data, that
				// selects the repeating source nodes.
				xnConfig = xeConfig.SelectSingleNode("ParentNode");
				strXpath = xnConfig.InnerText;

				xnlSourceConfig = xnMessageData.SelectNodes(strXpath, xnm);

				iCnt = 0;
				foreach (XmlNode source in xnlSourceConfig)
				{
					xeMessage = xnResult.AppendChild(xmlResultDoc.CreateElement("Message")) as XmlElement;
					xeMessage.SetAttribute("name", strMessageName);
					xeMessage.SetAttribute("interface", strSystem);

					foreach (XmlNode xnMapping in xnlMappings)
					{
						string		strSource;
						string		strTarget;
						XmlElement	xeMapping = xnMapping as XmlElement;

						strSource = xeMapping.GetAttribute("source");
						strTarget = xeMapping.GetAttribute("target");

						// Sources containing "(" are read as count(x), sum(x) or index(d). The
						// inner XPath cannot contain ")", and a source matching none of the three
						// adds no element.
						if (strSource.IndexOf("(") > -1)
						{
							regObject = new Regex(@"count\((?<XPath>[^\)]*)\)");

							regExMatch = regObject.Match(strSource);
							if (regExMatch.Success)
							{
								strSource = regExMatch.Groups["XPath"].Value;
								XmlNodeList xnlXPathMatches = source.SelectNodes(strSource, xnm);
								XmlElement xeNewData = xmlResultDoc.CreateElement(strTarget);
								xeNewData.InnerText = xnlXPathMatches.Count.ToString();
								xeMessage.AppendChild(xeNewData);
							}
							else
							{
								regObject = new Regex(@"sum\((?<XPath>[^\)]*)\)");

								regExMatch = regObject.Match(strSource);
								if (regExMatch.Success)
								{
									strSource = regExMatch.Groups["XPath"].Value;
									XmlNodeList xnlXPathMatches = source.SelectNodes(strSource, xnm);
									int iSum;
									iSum = 0;
									foreach(XmlNode xnTemp in xnlXPathMatches)
									{
										// Each selected node's text must parse as Int32. An empty
										// selection gives a sum of 0.
										iSum += Convert.ToInt32(xnTemp.InnerText);
									}
									XmlElement xeNewData = xmlResultDoc.CreateElement(strTarget);
									xeNewData.InnerText = iSum.ToString();
									xeMessage.AppendChild(xeNewData);
								}
								else
								{
									// index(d) accepts a single digit only, and the digit is added
									// to the zero-based source position. For example, index(1) on
									// the third source node gives 3.
									regObject = new Regex(@"index\((?<Start>\d)\)");

									regExMatch = regObject.Match(strSource);
									if (regExMatch.Success)
									{
										int iNumber;
										iNumber = Convert.ToInt32(regExMatch.Groups["Start"].Value);
										XmlElement xeNewData = xmlResultDoc.CreateElement(strTarget);
										iNumber = iNumber + iCnt;
										xeNewData.InnerText = iNumber.ToString();
										xeMessage.AppendChild(xeNewData);
									}
								}
							}
						}
						else
						{
							// A plain XPath relative to the source node adds one target element
							// per match and none when nothing matches.
							XmlNodeList xnlXPathMatches = source.SelectNodes(strSource, xnm);
								
							foreach (XmlNode xnTemp in xnlXPathMatches)
							{
								XmlElement xeNewData = xmlResultDoc.CreateElement(strTarget);
								xeNewData.InnerText = xnTemp.InnerText;
								xeMessage.AppendChild(xeNewData);
							}
						}
					}

					//Submessages einlesen
					xnlMessages = xnParent.SelectNodes("Message");
					foreach (XmlNode xn2 in xnlMessages)
					{
						XmlElement xeTemp = xn2 as XmlElement;
						string strTemp = xeTemp.GetAttribute("name");
						// Recurses with the current source node as context and this Message as
						// result, so the submessage XPaths are relative to it.
						TransformDocument(strSystem, strTemp, source, xeMessage);
					}

					iCnt++;
				}
			}
		}

		/// <summary>
		/// Vervollständigung der Werte anhand der Konfigurationsdaten
		/// </summary>
		/// <param name="xeInternal"></param>
		public void CompleteDocument(XmlElement xeInternal)
		{
			// Brings every configured Data field of a message to its final text: it supplies
			// defaults, resolves "NULL", formats by type, maps enums and forces each value to its
			// exact length. Submessages are processed recursively. Errors of one level are
			// collected and thrown together as a single exception.
			XmlElement		xeConfig;
			XmlElement		xeData;
			XmlNode			xnTemp;
			XmlElement		xeTemp;
			XmlNodeList		xnl2;

			XmlElement		xeMessage;

			string			strMsgName;
			string			strMsgNameInterface;
			string			strXPath;
			string			strName;
			string			strAllowedNull;
			bool			bAllowedNull;
			string			strDefault;
			string			strTemp;
			string			strValue;
			string			strFormat;
			string			strType;

			StringBuilder	strError = new StringBuilder();

			string			strUnit = "";

			DateTime		dtTemp;
			int				iTemp;

			int				len;

			// Accepts either a Message element or a parent, in which case its first Message child
			// is used.
			if (xeInternal.Name == "Message")
			{
				xeMessage = xeInternal;
			}
			else
			{
				strXPath = "Message";
				xnTemp = xeInternal.SelectSingleNode(strXPath);
				if (xnTemp == null)
				{
					logger.Debug("CompleteDocument: Der XML-Knoten muss ein Message-Element enthalten");
					return;
				}

				xeMessage = xnTemp as XmlElement;
			}

			strMsgName = xeMessage.GetAttribute("name");
			strMsgNameInterface = xeMessage.GetAttribute("interface");

			// Searches the whole configuration for the first Message of this name, regardless of
			// interface or direction.
			strXPath = string.Format("//Message[(@name='{0}')]", strMsgName);

			xnTemp = xdConfigData.DocumentElement.SelectSingleNode(strXPath);
			if (xnTemp == null)
			{
				logger.DebugFormat("CompleteDocument: Der XPath Ausdruck {0} trifft auf keinen Knoten in den Config-Daten zu", strXPath);
				return;
			}

			xeTemp = xnTemp as XmlElement;

			foreach (XmlNode oElement in xeTemp.ChildNodes)
			{
				if (oElement.Name == "Data")
				{
					xeConfig = oElement as XmlElement;
					strName = xeConfig.GetAttribute("name");
					strAllowedNull = xeConfig.GetAttribute("allowedNull");
					bAllowedNull = (strAllowedNull != string.Empty) ? Convert.ToBoolean(strAllowedNull) : false ;
					strDefault = xeConfig.GetAttribute("default");

					getDefaultvalueAnlagenspezifisch(ref strDefault);

					// Every Data element must carry a numeric length. It drives padding,
					// truncation and the default phys format.
					len = Convert.ToInt32(xeConfig.GetAttribute("length"));

					// Das Attribut setzen
					xnTemp = xeMessage.SelectSingleNode(strName);
					// A missing field is created from the default when one exists; otherwise the
					// error is recorded and the field skipped. A created default bypasses the type
					// formatting but still goes through the enum mapping and the length check.
					if (xnTemp == null)
					{
						if (strDefault == string.Empty)
						{
							
							strError.AppendFormat(TracingMessages.MessageFieldNotFound, strName);
							strError.AppendLine();
							continue;
						}

						// DefaultValue ist vorhanden
						// Also anlegen
						strValue = strDefault;
						xeData = xeMessage.OwnerDocument.CreateElement(strName);
						xeData.InnerText = strDefault;
						xeMessage.AppendChild(xeData);
					}
					else
					{
						xeData = xnTemp as XmlElement;
						strValue = xeData.InnerText;

						// The "NULL" marker takes the default, or three spaces when null is
						// allowed. The length step below turns those into exactly len spaces.
						// Otherwise an error is recorded.
						if (strValue == "NULL")
						{
							if (strDefault != string.Empty)
							{
								strValue = strDefault;
							}
							else
							{
								if (bAllowedNull == true)
								{
									strValue = "   ";
								}
								else
								{
									strError.AppendFormat(TracingMessages.NullValueNotAllowed, strName);
									strError.AppendLine();
									continue;
								}
							}
						}
						else
						{
							//Wert evtl. setzen
							strType = xeConfig.GetAttribute("type");
							if(strType == "phys")
							{
								// Without a format, phys fields use len zeros. For example, length
								// 4 gives "0000", so the number is zero-padded to the field width.
								strFormat = xeConfig.GetAttribute("format");
								if (strFormat == "")
									strFormat = string.Empty.PadLeft(len, '0');	
								strUnit = xeConfig.GetAttribute("unit");
							}
							else
							{
								strFormat = xeConfig.GetAttribute( "format" );
							}

							switch( strType.ToLower() )
							{
								case "date":

									if (strValue.Trim() != string.Empty)
									{
										try
										{
											// Tries the current culture's general parsing first,
											// then the exact configured format. The output always
											// uses the configured format with invariant culture.
											dtTemp = DateTime.Parse(strValue);
										}
										catch(FormatException)
										{
											dtTemp = DateTime.ParseExact(strValue, strFormat, Thread.CurrentThread.CurrentCulture);
										}
										strValue = dtTemp.ToString(strFormat, DateTimeFormatInfo.InvariantInfo);
									}
									else
									{
										strValue = string.Empty;
									}
								
									break;

								case "int":
								case "integer":
									// Falls Konvertierung nicht richtig funzt -> Strings sind manchmal voll daneben
									try
									{
										// Text that is not a number is written as 0 in the
										// configured format. For example, format "000" turns "7"
										// into "007" and "x" into "000".
										iTemp = Convert.ToInt32(strValue);
										strValue = iTemp.ToString(strFormat, NumberFormatInfo.InvariantInfo);
									}
									catch (FormatException)
									{
										iTemp = 0;
										strValue = iTemp.ToString(strFormat, NumberFormatInfo.InvariantInfo);
									}
									break;
	
								// nur fester Formatstring gestattet -> fixe Laenge
								case "string":
									if (strFormat != string.Empty)
									{
										// A format containing "00" zero-pads the value on the left
										// to len, and one containing "##" space-pads it on the
										// left. Any other format is used as a composite string
										// with the value as {0}. For example, length 5 and "42"
										// give "00042".
										if (strFormat.IndexOf("00") > -1)
										{
											strValue = strValue.Trim().PadLeft(len, '0');
										}
										else
										{
											if(strFormat.IndexOf("##") > -1)
											{
												strValue = strValue.Trim().PadLeft(len,' ');
											}
											else
											{
												strValue = string.Format(strFormat, strValue);
											}
										}
									}		
									break;

								case "phys":

									try
									{
										iTemp = Convert.ToInt32(strValue);
									}
									catch (FormatException)
									{
										iTemp = 0;
									}

									// The value is in base units and is divided by the unit's
									// factor, rounding half up. For example, unit "t" turns 12500
									// into (12500+500)/1000 = 13, and "cm" turns 127 into 13.
									// Other units leave the value unchanged.
									switch (strUnit.ToLower())
									{
										case "t":
										case "m":
											iTemp = (iTemp + 500) / 1000;
											break;
										case "dt":
										case "dm":
											iTemp = (iTemp + 50)/ 100;
											break;
										case "cm":
											iTemp = (iTemp + 5)/ 10;
											break;
										case "mm":
											break;
										case "kg":
											break;
									}

									// Zahlen immer im Invariant-Zahlenformat schreiben
									strValue = iTemp.ToString(strFormat, NumberFormatInfo.InvariantInfo);

									break;

								default:
									break;
							}
						}
					}
				
					// Laenge pruefen
					xeData.InnerText = strValue;
					strTemp = xeData.InnerText;

					string strEnumValue = GetEnumValue( xeConfig, strTemp.Trim() );
					if( strEnumValue != string.Empty)
					{
						xeData.InnerText = strEnumValue;
						xeData.SetAttribute("oldValue", strTemp);
					}

					// Enforces the exact width: longer values lose characters on the right,
					// shorter ones are padded on the right with spaces. For example, length 6
					// turns "ABCDEFGH" into "ABCDEF" and "ABC" into "ABC   ".
					if (xeData.InnerText.Length > len)
					{
						xeData.InnerText = xeData.InnerText.Substring(0, len);
					}
					if (xeData.InnerText.Length < len)
					{

						xeData.InnerText = xeData.InnerText.PadRight(len,' ');
					
					}
								
				}

				// Every data submessage with this configured name is completed recursively. An
				// exception from a child propagates at once, before this level's own errors are
				// thrown.
				if (oElement.Name == "Message")
				{
					xeConfig = oElement as XmlElement;
					strName = xeConfig.GetAttribute("name");

					strXPath = string.Format("Message[@name='{0}']", strName);
					xnl2 = xeMessage.SelectNodes(strXPath);

					foreach (XmlNode xn2 in xnl2)
					{
						CompleteDocument((XmlElement)xn2);
					}
				}

			}

			if (strError.Length == 0)
			{
				return;
			}
			else
			{
				// The message header and a leading line break are inserted before the collected
				// field errors.
				strName = string.Format(TracingMessages.ErrorsInMessage, strMsgName, strMsgNameInterface);
				strError.Insert(0, strName);
				strError.Insert(0, "\r\n");

				throw new Exception(strError.ToString());
			}
		}


		/// <summary>
		/// If the default contains $[Key] anywhere, the whole default is replaced by the table
		/// value for Key, and surrounding text is dropped. For example, "X$[Ort]Y" becomes the
		/// value stored under Ort. A missing or empty entry gives "Error" and a warning. Defaults
		/// without a placeholder stay unchanged.
		/// </summary>
		private void getDefaultvalueAnlagenspezifisch(ref string strDefaultValue)
		{
			Regex		regObject;
			Match		Match;

			// Jeder anlagenspezifische Wert sieht wie folgt aus:
			// $[Key]
			regObject = new Regex(@"\$\[(?<Key>[^\]]*)\]");
			Match = regObject.Match(strDefaultValue);
			if (Match.Success)
			{
				string strKey;

				strKey = Match.Groups["Key"].Value;
				strDefaultValue = anlagenspezifischeBegriffe[strKey];

				if (string.IsNullOrEmpty(strDefaultValue))
				{
					logger.WarnFormat("Es gibt keinen anlagenspezifischen Schlüssel mit der Bezeichnung {0}", strKey);
					strDefaultValue = "Error";
				}
			}
		}

		/// <summary>
		/// Returns the output of the first Case whose input equals the value, or an empty string
		/// when nothing matches. Callers treat an empty result as "keep the value", so a Case with
		/// an empty output has no effect.
		/// </summary>
		private string GetEnumValue( XmlElement xeDataConfig, string strEnumValue)
		{
			// Evtl. Enum finden
			string strRet = string.Empty;

			// Evtl. Enum-Element holen
			XmlNode xnTemp = xeDataConfig.SelectSingleNode("Enum");
			if (xnTemp != null)
			{
				// Pruefen auf globales Enum
				string strGlobalEnum = ((XmlElement) xnTemp).GetAttribute("GlobalEnum");
				string strXPath;
				if (strGlobalEnum != string.Empty)
				{
					strXPath = string.Format("//Enum[@name='{0}']", strGlobalEnum);
					// A GlobalEnum reference is looked up across the whole configuration document,
					// not only within the current message.
					xnTemp = xnTemp.OwnerDocument.DocumentElement.SelectSingleNode(strXPath);
				}

				// jetzt muss das gefundene Element da sein
				XmlNodeList xnlEnumCases = xnTemp.SelectNodes("Case");
				foreach (XmlNode xnEnumCase in xnlEnumCases)
				{
					XmlElement	xeCase = xnEnumCase as XmlElement;
					string strInput = xeCase.GetAttribute("input");
					string strOutput = xeCase.GetAttribute("output");

					if (strEnumValue == strInput)
					{
						strRet = strOutput;
						break;
					}
				}
			}

			return strRet;
		}

		/// <summary>
		/// Konvertiert einen String in ein Byte Array
		/// </summary>
		/// <param name="strMessage">Der umzuwandelnde String</param>
		/// <returns></returns>
		public byte[] String2ByteArray(string strMessage)
		{
			// Encoding.ASCII replaces any character outside 7-bit ASCII with '?'.
			return Encoding.ASCII.GetBytes(strMessage);
		}

		/// <summary>
		/// Konvertiert einen übergebenen ByteArray in einen String
		/// </summary>
		/// <param name="message"></param>
		/// <param name="iCount"></param>
		/// <returns></returns>
		public string ByteArray2String(byte[] message, int iCount)
		{
			// Decodes only the first iCount bytes, for example the count actually received into a
			// larger buffer.
			return Encoding.ASCII.GetString(message, 0, iCount);
		}

		/// <summary>
		/// Konvertiert einen übergebenen ByteArray in einen String
		/// </summary>
		/// <param name="message"></param>
		/// <returns></returns>
		public string ByteArray2String(byte[] message)
		{
			return Encoding.ASCII.GetString(message);
		}

		/// <summary>
		/// Erstellt ein geeignetes DataSet für den übergebenen XML Meldung
		/// </summary>
		/// <param name="xdMessage"></param>
		/// <returns></returns>
		public DataSet MessageToDataset(XmlDocument xdMessage)
		{
			// Creates the DataSet type named by the receive configuration and fills it from the
			// message. It returns null when no assemblyPath is configured.
			DataSet ds;

			// erstmal die Config holen um das DataSet zu instanzieren
			XmlElement xeMessage = xdMessage.DocumentElement;
			string strName = xeMessage.GetAttribute("name");
			string strXpath = string.Format("MessageList/Message[(@name='{0}') and (@direction='receive')]", strName);

			XmlElement xeConfig = xdConfigData.DocumentElement.SelectSingleNode(strXpath) as XmlElement;
			string strDataSetAssemblyPath = xeConfig.GetAttribute("assemblyPath");
			if (strDataSetAssemblyPath == string.Empty)
			{
				logger.DebugFormat("Kein assemblyPath angegeben fuer: ({0})", strName);
				return null;
			}

			string strDataSetName = xeConfig.GetAttribute("datasetName");

			// The assembly is loaded from the configured path on every call. CreateInstance needs
			// the full type name and returns null when the type is not found.
			Assembly asm = Assembly.LoadFrom(strDataSetAssemblyPath);
			ds = asm.CreateInstance(strDataSetName) as DataSet;

			MessageToDataset(xeMessage, ref ds);
			return ds;
		}

		/// <summary>
		/// Befüllt ein übergebenen DataSet mit den Daten der Message
		/// </summary>
		/// <param name="xeMessage"></param>
		/// <param name="dsMessage"></param>
		public void MessageToDataset(XmlElement xeMessage, ref DataSet dsMessage)
		{			
			// Fills rows of the DataSet according to each ToDataSet element of the message's
			// configuration, then recurses into child Message elements. The configuration is the
			// first Message of this name at any depth, regardless of interface or direction.
			XmlNodeList		xnlToDataSet;
			XmlNodeList		xnlMapping;
			XmlElement		xeConfigMessage;
			XmlElement		xeToDataSet;
			XmlElement		xeMapping;

			string			strName;
			string			strSource;
			string			strTarget;
			string			strConst;
			string			strXPath;
			string			strTableName;
			string			strErrorMsg;
			string			strAddNewRow;
			string			strFormat;
			string			strType;

			DataTable		dtTemp;
			DataRow			row;
			System.Type		enSourceType;
			System.Type		enTargetType;

			object			objValue;

			strName = xeMessage.GetAttribute("name");

			strXPath = string.Format("MessageList//Message[(@name='{0}')]", strName );

			xeConfigMessage = this.xdConfigData.DocumentElement.SelectSingleNode(strXPath) as XmlElement;
			// Ins DataSet uebertragen
			xnlToDataSet = xeConfigMessage.SelectNodes("ToDataSet");
			foreach (XmlNode xnToDataSet in xnlToDataSet)
			{
				bool bAddNewRow;

				xeToDataSet = xnToDataSet as XmlElement;
				strTableName = xeToDataSet.GetAttribute("table");
				strAddNewRow = xeToDataSet.GetAttribute("addNewRow");
				// addNewRow must parse as a boolean. When false, the mappings write into the last
				// existing row of the table, which must therefore already exist.
				bAddNewRow = Convert.ToBoolean(strAddNewRow);

				// Pruefen ob Tabelle existiert
				if (! dsMessage.Tables.Contains(strTableName))
				{
					strErrorMsg = string.Format(TracingMessages.TabelleNichtInDataset, strTableName);
					throw new Exception(strErrorMsg);
				}

				dtTemp = dsMessage.Tables[strTableName];
				// Evtl neue Row anlegen (normalfall)
				if (bAddNewRow)
				{
					row = dtTemp.NewRow();
				}
				else
				{
					row = dtTemp.Rows[dtTemp.Rows.Count - 1];
				}

				// Mapping parsen
				xnlMapping = xeToDataSet.SelectNodes("Mapping");
				foreach (XmlNode xnMapping in xnlMapping)
				{
					xeMapping = xnMapping as XmlElement;

					strSource = xeMapping.GetAttribute("source");
					strTarget = xeMapping.GetAttribute("target");
					strConst = xeMapping.GetAttribute("const");

					strType = string.Empty;
					XmlElement xeData2 = null;

					if (strSource != string.Empty)
					{
						try
						{
							// A source is first read as an XPath relative to the message. If that
							// throws, for example because no node was found,
							// getDataTableFieldValue resolves it as [Table.Field] or as literal
							// text.
							XmlNode xn2 = xeMessage.SelectSingleNode(strSource);
							objValue = xn2.InnerText;

							strXPath = string.Format("Data[@name='{0}']", strSource);
							// The Data configuration whose name equals the source supplies type,
							// trim, unit and format for the conversion below.
							xeData2 = xeConfigMessage.SelectSingleNode(strXPath) as XmlElement;
						}
						catch
						{
							objValue = getDataTableFieldValue(dsMessage, strSource);
						}
					}
					else
					{
						objValue = strConst;
					}

					// Datentypen pruefen und konvertieren
					if( objValue.ToString() != "NULL")
					{
						enSourceType = objValue.GetType();
						strType = (xeData2 != null) ? xeData2.GetAttribute("type") : string.Empty;
						if (! row.Table.Columns.Contains(strTarget))
						{
							strErrorMsg = string.Format("Die Tabelle {0} des DataSets {1} enthält keine Spalte {2}", row.Table.TableName, row.Table.DataSet.DataSetName, strTarget);
							logger.Debug(strErrorMsg);
							throw new Exception(strErrorMsg);
						}
						enTargetType = row.Table.Columns[strTarget].DataType;

						if (strType.ToLower().Equals("string"))
						{
							string strTrim = xeData2.GetAttribute("trim");
							if(strTrim != null)
							{
								switch (strTrim.ToLower())
								{
									case "trimlzero":
										// With trim="trimLZero" on a string-typed field, the
										// leading zeros are removed before storing.
										objValue = objValue.ToString().TrimStart(new char[] {'0'});
										break;
								}
							}
						}
						// Falls Wert und Datenfeldtypen nicht identisch
						if (enSourceType != enTargetType)
						{
							// Erstmal direkt versuchen zu übertragen
							try
							{
								// The value is first converted directly. For phys fields the value
								// is then scaled back to base units, the inverse of
								// CompleteDocument. For example, unit "t" turns "13" into 13000.
								row[strTarget] = System.Convert.ChangeType(objValue, enTargetType);

								if (strType.ToLower().Equals("phys"))
								{
									int iTemp = Convert.ToInt32(objValue);
									string strUnit = xeData2.GetAttribute("unit");
									switch(strUnit.ToLower())
									{
										case "t":
										case "m":
											iTemp *= 1000;
											break;
										case "dt":
										case "dm":
											iTemp *= 100;
											break;
										case "cm":
											iTemp *= 10;
											break;
										case "mm":
											break;
										case "kg":
											break;
									}
									row[strTarget] = System.Convert.ChangeType(iTemp, enTargetType);
								}
							}
							catch(Exception)
							{
								// Falls es direkt nicht geflutscht hat muessen wir kreativ werden
								switch (enTargetType.FullName)
								{
									case "System.DateTime":
										if (xeData2 != null)
										{
											strFormat = xeData2.GetAttribute("format");
											try
											{
												row[strTarget] = DateTime.ParseExact(objValue.ToString(), strFormat, Thread.CurrentThread.CurrentCulture);
											}
											catch 
											{
												row[strTarget] = DateTime.MaxValue;
											}
										}
										break;

									case "System.Int32":
									case "System.Int16":
									case "System.Int64":
										row[strTarget] = 0;
										break;
						
									default :
										logger.WarnFormat("Beim Versuch die Daten für das Feld {0} der Tabelle {1} " + 
											"vom Ausgangstyp {2} in den Zieltyp {3} zu konvertieren gab es Probleme. Der Zieltyp war nicht bekannt. " + 
											"Zu konvertierender Wert: {4}. Die Daten sollten aus dem XmlElement {5} übertragen werden.",
											strTarget, strTableName, enSourceType, enTargetType, objValue, strSource);
										break;
								}
							}
						}
						else
						{
							// XML values are strings, so this branch is taken for string columns
							// and for constants of matching type.
							row[strTarget] = objValue;
						}
					}
					else
					{
						// oder es ist einfach nen NULL
                        if (row.Table.Columns[strTarget].DataType.FullName == "System.String")
                            row[strTarget] = string.Empty;
                        else
                            row[strTarget] = DBNull.Value;
					}
				}

				// Neue Row evtl. anfuegen
				if (bAddNewRow)
				{
					// The new row is added only after all its mappings are set.
					dtTemp.Rows.Add(row);
				}
			}

			// Submessages auch uebernehmen
			xnlMapping = xeMessage.SelectNodes("Message");
			// Submessages run after all ToDataSet elements of this level, so their [Table.Field]
			// sources can read the parent's newly added last row.
			foreach (XmlNode xn in xnlMapping)
			{
				XmlElement xeMessage2 = xn as XmlElement;
				MessageToDataset(xeMessage2, ref dsMessage);
			}
		}

		private object getDataTableFieldValue(DataSet ds, string strValue)
		{
			Regex		regObject;
			Match		regExMatch;
			object		objRet;

			// Accepts "[Table.Field]". For example, "[Wagen.Nummer]" reads column Nummer from the
			// last row of table Wagen. Any other text is returned as it stands.
			regObject = new Regex(@"\[(?<TableName>[^\.]*)\.(?<FieldName>[^\]]*)\]");
			regExMatch = regObject.Match(strValue);

			// wenn nicht [Table.Field] angegeben ist, wird der Wert zurück gegeben
			if (! regExMatch.Success)
			{
				objRet = strValue;
			}
			else
			{
				string strTableName = regExMatch.Groups["TableName"].Value;
				string strFieldName = regExMatch.Groups["FieldName"].Value;
				int iLastRowIndex = ds.Tables[strTableName].Rows.Count - 1;
				objRet = ds.Tables[strTableName].Rows[iLastRowIndex][strFieldName];
			}

			return objRet;
		}

		/// <summary>
		/// With an empty message this returns the anchored pattern that concatenates
		/// (?&lt;name&gt;regexp) for each Data child, in order. Non-Data children, including nested
		/// Message configurations, add nothing. With a message it tests each growing prefix pattern
		/// and reports the first field that fails.
		/// </summary>
		private string generateRegularExpression(XmlElement xeMessage, string strMessage)
		{
			StringBuilder	strRet;
			string			strRegexp;
			string			strName;
			string			strTemp;
			string			strLength;
			string			strSnippet;
			XmlElement		xeTemp;
			int				iLen;

			string			strValue = string.Empty;

			strRet = new StringBuilder(@"^");

			strName = string.Empty;
			strTemp = xeMessage.GetAttribute("name");
			
			iLen = 0;

			foreach ( XmlNode oNode in xeMessage.ChildNodes )
			{
				xeTemp = oNode as XmlElement;
				switch (oNode.Name)
				{
					case "Data":
						strName = xeTemp.GetAttribute("name");
						strLength = xeTemp.GetAttribute("length");
						iLen = Convert.ToInt32(strLength);
						strRegexp = string.Format("(?<{0}>{1})", strName, xeTemp.GetAttribute("regexp"));
						break;

					default:
						strRegexp = string.Empty;
						break;
				}

				strRet.Append(strRegexp);

				// nur testen wenn ein pattern reingelangt ist
				if (strMessage != string.Empty && strRegexp != string.Empty)
				{
					Regex			regObject;
					Match			Match;

					try
					{
						// Each test uses the pattern built so far, so a failure points at the
						// field just appended.
						regObject = new Regex(strRet.ToString());
						Match = regObject.Match(strMessage);
					}
					catch
					{
						return string.Format("Parsingfehler: Das Pattern {0} ist nicht gültig. Der Fehler trat auf, nachdem das Teilpattern {1} hinzugefügt wurde.", strRet.ToString(), strRegexp);
					}

					if (! Match.Success)
					{
						strTemp = string.Empty;

						// A failure on the first field yields wrongMessage.
						if (strValue == string.Empty)
						{
							strTemp = wrongMessage;
						}

						// If the text left after the last successful prefix is shorter than the
						// failing field's length, cuttedMessage is returned instead, overriding
						// wrongMessage. For example, length 30 with a matched prefix of 25 and a
						// field of 8 gives 5 < 8.
						if ((strMessage.Length - strValue.Length) < iLen)
						{
							strTemp = cuttedMessage;
						}

						if (strTemp == string.Empty)
						{
							// The description quotes up to 20 characters starting where the
							// failing field should begin.
							if (strMessage.Length > strValue.Length + 21)
							{
								strSnippet = strMessage.Substring(strValue.Length, 20);
							}
							else
							{
								strSnippet = strMessage.Substring(strValue.Length);
							}

							strTemp = string.Format("Parsingfehler bei dem Element {0}. Das Pattern {1} konnte den String *{2}* nicht parsen.\r\n", strName, strRegexp, strSnippet);
						}

						return strTemp;
					}

					// The matched prefix. Its length marks where the next field starts in the
					// text.
					strValue = Match.Value;
				}
			}

			return strRet.ToString() ; 
		}

		/// <summary>
		/// Joins the names of enclosing Message elements with underscores, outermost first. For
		/// example, Message A containing B containing C gives "A_B_C".
		/// </summary>
		private string	getMessageName(XmlElement xeMessage)
		{
			string	strRet;
			XmlElement xeParent = xeMessage.ParentNode as XmlElement;

			if (xeParent != null && xeParent.Name == "Message")
			{
				strRet = getMessageName(xeParent) + "_";
			}
			else
			{
				strRet = string.Empty;
			}

			strRet += xeMessage.GetAttribute("name");

			return strRet;
		}

		/// <summary>
		/// Writes the connect count into the connectAttempts node of the configuration template
		/// itself, so the configuration document keeps that value afterwards. It then returns a
		/// deep copy of the EVImessage node with an XML declaration. If only connectAttempts is
		/// missing, the message is still returned unchanged.
		/// </summary>
		public string GetEVIidentifikation(int Connects)
		{
			XmlNode xnTemp = null;
			XmlNode xn;
			XmlDeclaration dec = null;
			XmlDocument docTemp = new XmlDocument();

			xn = xdConfigData.DocumentElement.SelectSingleNode(strMessageList);
			if (xn != null)
			{
				xn = xn.SelectSingleNode(strIdentifikation);
				if (xn != null)
				{
					xnTemp = xn.SelectSingleNode(strEVImessage);
					if (xnTemp != null)
					{
						xn = xnTemp.SelectSingleNode(strEVIidentification);
						if (xn != null)
						{
							xn = xn.SelectSingleNode(strConnectAttempts);
							if (xn != null)
							{
								xn.InnerText = Connects.ToString();
							}
						}
					}
				}
			}

			if (xnTemp != null)
			{
				dec = docTemp.CreateXmlDeclaration("1.0", "utf-8", "");

				docTemp.AppendChild(docTemp.ImportNode(xnTemp, true));
				docTemp.InsertBefore(dec, docTemp.DocumentElement);
			}
			else
			{
				logger.DebugFormat("Fehler Identifikation fuer Esdis nicht gefunden");
				return string.Empty;
			}

			return docTemp.OuterXml;
		}

		/// <summary>
		/// Fills the known children of the EVIevent template in the configuration in place and
		/// serialises a deep copy of the enclosing EVImessage. Fields not named in the switch keep
		/// whatever the template or an earlier call left there.
		/// </summary>
		public string GetEVImessage(string ElementName, string ElementTyp, string ElementDomain, string Prioritaet, string ReceiveTime, uint Sequenz, string Text, string Ordnungsnummer, string dbKeyIdentifier)
		{		
			XmlNode xnTemp = null;
			XmlNode xn;
			XmlDeclaration dec = null;
			XmlDocument docTemp = new XmlDocument();
			
			// UTC timestamps with milliseconds and a literal 'Z'.
			const string strTimeFormat = @"yyyy-MM-ddTHH:mm:ss.fffZ";
			
			xn = xdConfigData.DocumentElement.SelectSingleNode(strMessageList);
			if (xn != null)
			{
				xn = xn.SelectSingleNode(strStoerungsmeldung);

				if (xn != null)
				{
					xnTemp = xn.SelectSingleNode(strEVImessage);
					
					if (xnTemp != null)
					{
						xn = xnTemp.SelectSingleNode(strEVIevent);
						
						if (xn != null)
						{
							// foreach evaluates xn.ChildNodes once, so reassigning xn inside the
							// loop does not change which nodes are visited.
							foreach (XmlNode x in xn.ChildNodes)
							{
								switch (x.Name)
								{
									case "elementName":
										x.InnerText = ElementName;
										break;
									case "elementType":
										x.InnerText = ElementTyp;
										break;
									case "elementDomain":
										x.InnerText = ElementDomain;
										break;
									case "sequenceNumber":
										x.InnerText = Sequenz.ToString();
										break;
									case "receiveTime":
										x.InnerText = ReceiveTime;                                        
										break;
									case "sendTime":
										x.InnerText = DateTime.UtcNow.ToString(strTimeFormat);
										break;
									case "raiseTime":
										x.InnerText = DateTime.UtcNow.ToString(strTimeFormat);
										break;
									case "briefDesc":
										x.InnerText = Ordnungsnummer;
										break;
									case "keyValue":
										// The first child is compared with three key names in
										// turn. On a match xn moves to the next sibling, which
										// receives the value. The later comparisons then look at
										// that sibling rather than at the key.
										xn = x.FirstChild;
										
										if (xn != null && xn.InnerText == "MessagePriority")
										{
											xn = xn.NextSibling;
											xn.InnerText = Prioritaet;
										}
										if (xn != null && xn.InnerText == "DBKey")
										{
											xn = xn.NextSibling;
											// The DBKey is domain_name, or domain_name_type when
											// dbKeyIdentifier is "3". For example, "D1", "W5" and
											// "T" give "D1_W5_T".
											xn.InnerText = ElementDomain + "_" + ElementName;

											if (dbKeyIdentifier.Equals("3"))
											{
												xn.InnerText = ElementDomain + "_" + ElementName + "_" + ElementTyp;
											}
										}
										if (xn != null && xn.InnerText == "MessageText")
										{
											xn = xn.NextSibling;
											xn.InnerText = Text;
										}
										break;
								}
							}
						}
					}
				}
			}
			
			if (xnTemp != null)
			{
				dec = docTemp.CreateXmlDeclaration("1.0", "utf-8", "");

				docTemp.AppendChild(docTemp.ImportNode(xnTemp, true));
				docTemp.InsertBefore(dec, docTemp.DocumentElement);
			}
			else
			{
				logger.DebugFormat("Fehler Elemnt ({0}) mit Prioritaet ({1}) nicht gefunden", ElementName, Prioritaet);
				return string.Empty;
			}

			return docTemp.OuterXml;
		}

		/// <summary>
		/// XSLT-Stylesheet mit Kopf und Fuss versorgen
		/// </summary>
		/// <param name="strXslTemplate"></param>
		/// <returns></returns>
		private string insertXslFrame(string strXslTemplate, string strOutputType)
		{			
			// For example, with "text" the result is an xsl:stylesheet holding <xsl:output
			// method="text"/> followed by the template. The template must therefore consist of
			// top-level XSLT elements such as xsl:template.
			return string.Format(strXSLFrame, strOutputType, strXslTemplate);
		}

		/// <summary>
		/// Endtoken: Message nach dem bearbeitet wird
		/// </summary>
		public string EndToken
		{
			// Read by both ParseMessage overloads before the message name is looked up.
			set
			{
				strEndToken = value;
			}

			get
			{
				return strEndToken;
			}
		}

		/// <summary>
		/// Gibt an, ob es beim Parsen der letzten Meldung zu einem Problem gekommen ist
		/// </summary>
		public bool IsParsingErrorOccurred
		{
			// False after a cut or unknown message too. Only pattern mismatches beyond the first
			// field and failed count checks set it.
			get
			{
				return isParsingErrorOccurred;
			}
		}

		/// <summary>
		/// Gibt die geladenen Konfigurationsdaten zurück
		/// </summary>
		public XmlDocument ConfigData
		{
			// The same instance that GetEVIidentifikation and GetEVImessage modify in place.
			get
			{
				return xdConfigData;
			}
		}

		/// <summary>
		/// Get_Property: die aktuelle Sequenznummer
		/// </summary>
		public int SequenzNummer
		{
			// The value the next SequenceNumber mapping will emit.
			get
			{
				return iSequenzNummer;
			}
		}

		public NameValueCollection Anlagenspezifisch
		{
			// Replaces the whole table by reference, so later changes the caller makes to the
			// collection are seen by default lookups.
			set
			{
				anlagenspezifischeBegriffe = value;
			}
		}
	
	}
}
