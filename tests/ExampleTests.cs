/*
 * Runs the example program end to end and checks both directions in its console output. The plant
 * receives the order telegram, and the answer is parsed into XML whose Status holds the mapped
 * text and keeps the raw code as oldValue.
 */
using Xunit;

namespace GatewayLibrary.Tests
{
    public class ExampleTests
    {
        [Fact]
        public void ExamplePrintsBothDirections()
        {
            GatewaySelectionTests.Reset(string.Empty);
            int exitCode = 0;
            // Program.Main sets the application data directory itself, to its own Config folder.
            string output = TestConfig.ConsoleOutput(() => exitCode = Program.Main(new[] { "4711", "24500", "QUITT004711NO" }));

            Assert.Equal(0, exitCode);
            Assert.Contains("Plant received (BsId 101): AUFTRAG004711025", output);
            Assert.Contains("MessageReceived: <Message name=\"QUITT\" direction=\"receive\"><Kennung>QUITT</Kennung><Wagennummer>004711</Wagennummer>" +
                "<Status oldValue=\"NO\">abgelehnt</Status></Message>", output);
        }
    }
}
