/*
 * Tests Stream2Xml, which translates between fixed-width telegram text and XML by the definitions
 * in TestConfig.MessageDefinitions(). The tests cover parsing text into nested Message elements,
 * completing and validating a document, and converting it back to text. They also cover mapping
 * DataSets to and from messages, XPath and XSLT transforms, EVI templates and byte conversion.
 * Each test gets its own instance, whose properties (EndToken, Anlagenspezifisch) and state (the
 * parsing-error flag, the WAGENLISTE Seq counter) carry over between calls within that test.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Threading.Tasks;
using System.Xml;
using Siemens.WELTADOR.Framework;
using Xunit;

namespace GatewayLibrary.Tests
{
    public class Stream2XmlTests
    {
        /// <summary>
        /// A WAGEN header is followed by two repeated blocks separated by CRLF. As the assertions
        /// show, the first block gives two DREHGESTELL values, 0500 and 1200, and the second gives
        /// one, 0700.
        /// </summary>
        const string Telegram = "WAGEN123456013  1D205001200\r\nD10700";

        readonly Stream2Xml stream2Xml = new Stream2Xml(TestConfig.MessageDefinitions());

        static string Field(XmlNode node, string xpath)
        {
            return node.SelectSingleNode(xpath).InnerText;
        }

        [Fact]
        public void ParseMessageReadsFieldsRepeatedBlocksEnumsAndNulls()
        {
            // Status reads NULL, and Art is mapped from the code 1 to Gueterwagen, with the raw
            // code kept in the oldValue attribute.
            XmlDocument message = stream2Xml.ParseMessage("MSR", Telegram);

            XmlElement root = message.DocumentElement;
            Assert.Equal("WAGEN", root.GetAttribute("name"));
            Assert.Equal("123456", Field(root, "Wagennummer"));
            Assert.Equal("NULL", Field(root, "Status"));
            Assert.Equal("L", Field(root, "Richtung"));
            Assert.Equal("Gueterwagen", Field(root, "Art"));
            Assert.Equal("1", ((XmlElement)root.SelectSingleNode("Art")).GetAttribute("oldValue"));
            Assert.Equal(2, root.SelectNodes("Message[@name='DREHGESTELL']").Count);
            Assert.Equal("0500,1200", string.Join(",", new[] { Field(root, "Message[1]/Message[1]/Last"), Field(root, "Message[1]/Message[2]/Last") }));
            Assert.Equal("0700", Field(root, "Message[2]/Message/Last"));
        }

        [Fact]
        public void ParseMessageRules()
        {
            // the end token cuts the telegram before the second block
            stream2Xml.EndToken = "\r\n";
            Assert.Single(stream2Xml.ParseMessage("MSR", Telegram).DocumentElement.SelectNodes("Message"));
            stream2Xml.EndToken = string.Empty;

            // a block whose checkCount field names more repetitions than follow is dropped and marks a parsing error
            Assert.Empty(stream2Xml.ParseMessage("MSR", "WAGEN123456013  1D305001200D10700").DocumentElement.SelectNodes("Message"));
            Assert.True(stream2Xml.IsParsingErrorOccurred);

            // a repeated block that matches without consuming text ends the repetition
            Task<XmlDocument> parse = Task.Run(() => stream2Xml.ParseMessage("MSR", "LISTE12x"));
            Assert.True(parse.Wait(10000));
            Assert.Equal("12", Field(parse.Result.DocumentElement, "Message[@name='WERT']/Ziffern"));
            Assert.Single(parse.Result.DocumentElement.SelectNodes("Message"));

            // "use" parses by another receive message's definition
            Assert.Equal("654321", Field(stream2Xml.ParseMessage("MSR", "WAGEX654321013  1D10700").DocumentElement, "Wagennummer"));

            // Text that matches no receive message gives null, and so does an interface without
            // definitions.
            Assert.Null(stream2Xml.ParseMessage("MSR", "XYZ123"));
            Assert.Null(stream2Xml.ParseMessage("ESDIS", Telegram));

            // a field that fails its pattern marks the last telegram; the next good one clears the mark
            stream2Xml.ParseMessage("MSR", "WAGEN123456013  XD10700");
            Assert.True(stream2Xml.IsParsingErrorOccurred);
            stream2Xml.ParseMessage("MSR", Telegram);
            Assert.False(stream2Xml.IsParsingErrorOccurred);
        }

        static XmlDocument Quittung()
        {
            // Kennung and Anlage are left out so that CompleteDocument has to fill them.
            return TestConfig.Xml("<Daten><Message name='QUITT'><Nummer>7</Nummer><Gewicht>12500</Gewicht><Datum>2026-12-14</Datum>" +
                "<Wagen>123</Wagen><Text>abcdefg</Text><Art>Gueterwagen</Art><Rest>NULL</Rest><Message name='POS'><Pos>3</Pos></Message></Message></Daten>");
        }

        [Fact]
        public void CompleteDocumentAndConvertToMessage()
        {
            NameValueCollection anlage = new NameValueCollection();
            anlage["Anlage"] = "Linz";
            stream2Xml.Anlagenspezifisch = anlage;
            XmlDocument document = Quittung();

            // With Anlagenspezifisch set, the missing Anlage is filled with Linz. The converted
            // Text is cut to four characters (abcdefg becomes abcd), while the earlier ab was
            // padded to four.
            stream2Xml.CompleteDocument(document.DocumentElement);

            Assert.Equal("QUITT Linz000701320261214000123abcdG  03", stream2Xml.ConvertToMessage("MSR", "QUITT", document.DocumentElement));
        }

        [Fact]
        public void CompleteDocumentReportsEveryMissingFieldAtOnce()
        {
            XmlDocument document = TestConfig.Xml("<Daten><Message name='QUITT'><Nummer>NULL</Nummer><Gewicht>1</Gewicht><Datum>2026-12-14</Datum><Wagen>1</Wagen><Art>x</Art><Rest>1</Rest></Message></Daten>");

            // Every problem is collected into one exception: the header with an empty interface
            // name, then one line per field.
            Exception e = Assert.Throws<Exception>(() => stream2Xml.CompleteDocument(document.DocumentElement));

            Assert.Contains(string.Format(TracingMessages.ErrorsInMessage, "QUITT", ""), e.Message);
            Assert.Contains(string.Format(TracingMessages.NullValueNotAllowed, "Nummer"), e.Message);
            Assert.Contains(string.Format(TracingMessages.MessageFieldNotFound, "Text"), e.Message);
            // an unknown plant key gives "Error"
            Assert.Equal("Erro", Field(document.DocumentElement, "Message/Anlage"));
        }

        [Fact]
        public void ConvertToMessageRules()
        {
            XmlDocument document = Quittung();
            document.SelectSingleNode("//Text").ParentNode.RemoveChild(document.SelectSingleNode("//Text"));
            // Without the required Text field, conversion returns an empty string instead of
            // throwing.
            Assert.Equal(string.Empty, stream2Xml.ConvertToMessage("MSR", "QUITT", document.DocumentElement));

            // The "text" format renders the QUITT template as Q7/abcdefg, and a message with no
            // such template gives null.
            Assert.Equal("Q7/abcdefg", stream2Xml.ConvertToMessage("MSR", "QUITT", "text", Quittung()));
            Assert.Null(stream2Xml.ConvertToMessage("MSR", "OTHER", "text", Quittung()));
        }

        [Fact]
        public void MessageFromDataSetMapsTables()
        {
            XmlDocument output = new XmlDocument();

            // The Wagons DataSet becomes one WAGENLISTE element with a nested ACHSLISTE element
            // per axle row.
            stream2Xml.MessageFromDataSet(TestConfig.Wagons(), output, "WAGENLISTE");

            XmlElement message = output.DocumentElement;
            Assert.Equal("0|2|200002|27|NULL|Y", string.Join("|", new[] { Field(message, "Seq"), Field(message, "Anzahl"), Field(message, "Wagennummer"), Field(message, "Summe"), Field(message, "Status"), Field(message, "Quelle") }));
            XmlNodeList axles = message.SelectNodes("Message[@name='ACHSLISTE']");
            Assert.Equal(2, axles.Count);
            Assert.Equal("1:400 2:900", Field(axles[0], "Index") + ":" + Field(axles[0], "Last") + " " + Field(axles[1], "Index") + ":" + Field(axles[1], "Last"));

            XmlDocument second = new XmlDocument();
            stream2Xml.MessageFromDataSet(TestConfig.Wagons(), second, "WAGENLISTE");
            // Seq counts up per Stream2Xml instance, so the second call on the same instance
            // yields 1.
            Assert.Equal("1", Field(second.DocumentElement, "Seq"));

            DataSet withoutTable = new DataSet();
            // A DataSet without the needed table makes the mapping throw.
            Assert.Throws<Exception>(() => stream2Xml.MessageFromDataSet(withoutTable, new XmlDocument(), "WAGENLISTE"));
        }

        [Fact]
        public void TransformDocumentByXPathAndXslt()
        {
            XmlDocument data = TestConfig.Xml(TestConfig.Wagons().GetXml());
            XmlDocument result = new XmlDocument();

            // The XPath transform produces one BELEGUNG message per wagon into result. The "xml"
            // overload applies an XSLT and returns its own document.
            stream2Xml.TransformDocument("MSR", "BELEGUNG", data.DocumentElement, result);

            XmlNodeList messages = result.DocumentElement.SelectNodes("Message[@name='BELEGUNG']");
            Assert.Equal(2, messages.Count);
            Assert.Equal("100001 1 300 1", Field(messages[0], "Wagennummer") + " " + Field(messages[0], "Achsen") + " " + Field(messages[0], "Last") + " " + Field(messages[0], "Nr"));
            Assert.Equal("200002 2 1300 2", Field(messages[1], "Wagennummer") + " " + Field(messages[1], "Achsen") + " " + Field(messages[1], "Last") + " " + Field(messages[1], "Nr"));

            XmlDocument list = stream2Xml.TransformDocument("MSR", "BELEGUNG", "xml", data);
            Assert.Equal("<Liste><W>100001</W><W>200002</W></Liste>", list.DocumentElement.OuterXml);
        }

        [Fact]
        public void MessageToDatasetFillsTheTypedDataSet()
        {
            // The parsed WAGEN message fills a TelegramDataSet. The weight field 013 arrives as
            // 13000, Status NULL becomes an empty string, and Quelle takes the interface name.
            // Achsen gets one row per DREHGESTELL from both blocks (3 rows), each carrying the
            // wagon number.
            DataSet ds = stream2Xml.MessageToDataset(stream2Xml.ParseMessage("MSR", Telegram));

            Assert.IsType<TelegramDataSet>(ds);
            DataRow wagen = ds.Tables["Wagen"].Rows[0];
            Assert.Equal("123456", wagen["Wagennummer"]);
            Assert.Equal(13000, wagen["Gewicht"]);
            Assert.Equal("", wagen["Status"]);
            Assert.Equal("MSR", wagen["Quelle"]);
            Assert.Equal(3, ds.Tables["Achsen"].Rows.Count);
            Assert.Equal("123456", ds.Tables["Achsen"].Rows[2]["Wagennummer"]);
            Assert.Equal(700, ds.Tables["Achsen"].Rows[2]["Last"]);

            DataSet withoutTables = new DataSet();
            // The ref overload fills the given DataSet and throws TabelleNichtInDataset for the
            // first missing table, Wagen.
            Exception e = Assert.Throws<Exception>(() => stream2Xml.MessageToDataset(stream2Xml.ParseMessage("MSR", Telegram).DocumentElement, ref withoutTables));
            Assert.Equal(string.Format(TracingMessages.TabelleNichtInDataset, "Wagen"), e.Message);
        }

        [Fact]
        public void EviMessagesFillTheirTemplates()
        {
            XmlElement identification = TestConfig.Xml(stream2Xml.GetEVIidentifikation(3)).DocumentElement;
            Assert.Equal("3", Field(identification, "EVIidentification/connectAttempts"));

            // W1, 5 and Nr1 fill elementName, sequenceNumber and briefDesc. The key values are 2,
            // Bf_W1_Weiche (station, element and type joined by underscores) and Stoerung.
            XmlElement evi = TestConfig.Xml(stream2Xml.GetEVImessage("W1", "Weiche", "Bf", "2", "t", 5, "Stoerung", "Nr1", "3")).DocumentElement;
            Assert.Equal("W1|5|Nr1", Field(evi, "EVIevent/elementName") + "|" + Field(evi, "EVIevent/sequenceNumber") + "|" + Field(evi, "EVIevent/briefDesc"));
            Assert.Equal("2|Bf_W1_Weiche|Stoerung", string.Join("|", new[] { Field(evi, "EVIevent/keyValue[1]/value"), Field(evi, "EVIevent/keyValue[2]/value"), Field(evi, "EVIevent/keyValue[3]/value") }));

            // Definitions without EVI templates make both builders return an empty string.
            Stream2Xml withoutTemplates = new Stream2Xml(TestConfig.Xml("<Config><MessageList interface='MSR'/></Config>"));
            Assert.Equal(string.Empty, withoutTemplates.GetEVIidentifikation(1));
            Assert.Equal(string.Empty, withoutTemplates.GetEVImessage("W1", "Weiche", "Bf", "2", "t", 5, "Stoerung", "Nr1", "1"));
        }

        [Fact]
        public void TextToBytesAndBack()
        {
            // One byte per character, and the length overload decodes only the first 3 bytes.
            byte[] bytes = stream2Xml.String2ByteArray("QUITT7");
            Assert.Equal(6, bytes.Length);
            Assert.Equal("QUITT7", stream2Xml.ByteArray2String(bytes));
            Assert.Equal("QUI", stream2Xml.ByteArray2String(bytes, 3));
        }
    }
}
