/*
 * Tests the Send overloads that MiAbstract provides for XML documents and DataSets. RecordingMi
 * overrides only the text-level Send(name, text), so the tests see exactly the fixed-width text
 * MiAbstract produces from the message definitions. They also check the MessageSent event raised
 * with it.
 */
using System.Collections.Generic;
using System.Xml;
using Siemens.WELTADOR.Framework;
using Xunit;

namespace GatewayLibrary.Tests
{
    /// <summary>A caller's gateway: records what reaches Send(name, text).</summary>
    class RecordingMi : MiAbstract
    {
        public readonly List<string> Sent = new List<string>();

        /// <summary>
        /// SystemName MSR makes the gateway use the MSR message definitions from TestConfig.
        /// </summary>
        public RecordingMi() : base(TestConfig.Xml("<Gateway><SystemName>MSR</SystemName></Gateway>"), TestConfig.MessageDefinitions()) { }

        public override event MessageReceivedEventHandler MessageReceived;
        /// <summary>
        /// Open and Close only set the isConnectionOpen flag inherited from MiAbstract; nothing is
        /// connected.
        /// </summary>
        public override void Open() { isConnectionOpen = true; }
        public override void Close() { isConnectionOpen = false; }
        public override void Dispose() { }
        public override void Send(string strMessageName, string strMessage) { Sent.Add(strMessageName + ":" + strMessage); }
    }

    public class MiAbstractTests
    {
        [Fact]
        public void SendXmlCompletesConvertsAndRaisesMessageSent()
        {
            RecordingMi gateway = new RecordingMi();
            MessageEventArgs sent = null;
            gateway.MessageSent += (sender, args) => sent = args;
            XmlDocument document = TestConfig.Xml("<Message name='QUITT'><Kennung>Q</Kennung><Anlage>Graz</Anlage><Nummer>7</Nummer><Gewicht>2400</Gewicht><Datum>2026-12-14</Datum>" +
                "<Wagen>9</Wagen><Text>ab</Text><Art>-</Art><Rest>NULL</Rest></Message>");

            // The XML overload turns the QUITT element into text and passes it to Send(name,
            // text). MessageSent carries the same text together with the very document that was
            // passed in.
            gateway.Send(document, "QUITT");

            Assert.Equal(new[] { "QUITT:Q     Graz000700220261214000009ab  -  " }, gateway.Sent);
            Assert.Equal("QUITT", sent.MessageID);
            Assert.Equal("Q     Graz000700220261214000009ab  -  ", sent.Message);
            Assert.Same(document, sent.AsXml);
        }

        [Fact]
        public void SendDataSetGoesThroughMessageFromDataSet()
        {
            RecordingMi gateway = new RecordingMi();
            string sent = null;
            gateway.MessageSent += (sender, args) => sent = args.Message;

            // The DataSet overload first builds a WAGENLISTE message from the tables, then
            // converts it like an XML send.
            gateway.Send(TestConfig.Wagons(), "WAGENLISTE");

            Assert.Equal(new[] { "WAGENLISTE:000022000020027 1400 2900 " }, gateway.Sent);
            Assert.Equal("000022000020027 1400 2900 ", sent);
        }
    }
}
