/*
 * Tests Msr32Client against the plant window, which exchanges WM_COPYDATA telegrams with the
 * gateway's window. Without a registered plant window, Open reports a closed connection instead of
 * throwing. With one, a session is followed: open, send an XML and a DataSet message, receive a
 * parsable and an unparsable telegram, check the counters, and see how a subscriber's exception
 * travels back to the sender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using PlantStubs;
using Siemens.WELTADOR.Framework;
using Siemens.WELTADOR.Framework.Gateways.Msr32;
using Xunit;

namespace GatewayLibrary.Tests
{
    public class Msr32ClientTests
    {
        static Msr32Client NewGateway()
        {
            return new Msr32Client(TestConfig.Xml("<Gateway><SystemName>MSR</SystemName></Gateway>"), TestConfig.MessageDefinitions());
        }

        [Fact]
        public void OpenWithoutPlantWindowLeavesTheConnectionClosed()
        {
            using (Msr32Client gateway = NewGateway())
            {
                List<bool> states = new List<bool>();
                gateway.ConnectionStateChanged += (sender, args) => states.Add(args.IsOpen);

                // Open raises ConnectionStateChanged exactly once, with false, and throws nothing.
                gateway.Open();

                Assert.False(gateway.IsConnectionOpen);
                Assert.Equal(new[] { false }, states);
            }
        }

        [Fact]
        public void TelegramsPassBothWays()
        {
            using (PlantWindow plant = new PlantWindow())
            using (Msr32Client gateway = NewGateway())
            {
                List<bool> states = new List<bool>();
                List<MessageEventArgs> sent = new List<MessageEventArgs>();
                List<MessageEventArgs> received = new List<MessageEventArgs>();
                gateway.ConnectionStateChanged += (sender, args) => states.Add(args.IsOpen);
                gateway.MessageSent += (sender, args) => sent.Add(args);
                MessageReceivedEventHandler record = (sender, args) => received.Add(args);
                gateway.MessageReceived += record;

                gateway.Open();
                Assert.True(gateway.IsConnectionOpen);
                Assert.Equal(new[] { true }, states);
                // GetMessageNames yields an empty first entry followed by QUITT.
                Assert.Equal(new[] { "", "QUITT" }, gateway.GetMessageNames().Cast<string>());

                gateway.Send(TestConfig.Xml("<Daten><Message name='QUITT'><Kennung>Q</Kennung><Anlage>Graz</Anlage><Nummer>7</Nummer><Gewicht>2400</Gewicht>" +
                    "<Datum>2026-12-14</Datum><Wagen>9</Wagen><Text>ab</Text><Art>-</Art><Rest>NULL</Rest></Message></Daten>"), "QUITT");
                gateway.Send(TestConfig.Wagons(), "BELEGUNG");

                // The plant stores each telegram's dwData with its text: 42 with QUITT and 0 with
                // BELEGUNG.
                Assert.Equal(new[] { new KeyValuePair<int, string>(42, "Q     Graz000700220261214000009ab  -  "), new KeyValuePair<int, string>(0, "1100001100300") }, plant.Received);
                Assert.Equal(new[] { "QUITT", "BELEGUNG" }, sent.ConvertAll(e => e.MessageID));
                Assert.Equal(2, gateway.SentMessages);
                // 51 is the 38 characters of the QUITT text plus the 13 of BELEGUNG, so SentBytes
                // counts text characters only.
                Assert.Equal(51, gateway.SentBytes);

                plant.SendTelegram("WAGEN123456013  1D10700");
                plant.SendTelegram("XYZ");

                Assert.Equal(2, received.Count);
                Assert.Equal("123456", received[0].AsXml.DocumentElement.SelectSingleNode("Wagennummer").InnerText);
                Assert.Equal("XYZ", received[1].Message);
                Assert.Null(received[1].AsXml);
                Assert.Equal(2, gateway.ReceivedMessages);
                // 26 is 23 characters of the WAGEN telegram plus 3 of XYZ. The extra byte the
                // plant adds to cbData is not counted.
                Assert.Equal(26, gateway.ReceivedBytes);

                // a subscriber that throws gets the telegram once; with no subscriber nothing is thrown
                MessageReceivedEventHandler failing = (sender, args) => { throw new InvalidOperationException(); };
                gateway.MessageReceived += failing;
                // The exception reaches the plant's SendTelegram call, and received grows to 3, so
                // the earlier subscriber still ran once.
                Assert.Throws<InvalidOperationException>(() => plant.SendTelegram("WAGEN123456013  1D10700"));
                Assert.Equal(3, received.Count);
                gateway.MessageReceived -= failing;
                gateway.MessageReceived -= record;
                // With no subscriber left, the telegram is still counted, which takes
                // ReceivedMessages to 4.
                plant.SendTelegram("XYZ");
                Assert.Equal(4, gateway.ReceivedMessages);

                ((IGateway)gateway).Close();
                Assert.False(gateway.IsConnectionOpen);
            }
        }
    }
}
