using System;
using System.IO;
using Xunit;

namespace GatewayLibrary.Tests
{
    public class ExampleTests
    {
        [Fact]
        public void ExamplePrintsBothDirections()
        {
            GatewaySelectionTests.Reset(string.Empty);
            TextWriter previous = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            int exitCode;
            try
            {
                exitCode = Program.Main(new[] { "4711", "24500", "QUITT004711NO" });
            }
            finally
            {
                Console.SetOut(previous);
            }

            Assert.Equal(0, exitCode);
            Assert.Contains("Plant received (BsId 101): AUFTRAG004711025", output.ToString());
            Assert.Contains("MessageReceived: <Message name=\"QUITT\" direction=\"receive\"><Kennung>QUITT</Kennung><Wagennummer>004711</Wagennummer>" +
                "<Status oldValue=\"NO\">abgelehnt</Status></Message>", output.ToString());
        }
    }
}
