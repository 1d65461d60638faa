// An example host: sends one order to the plant control window through the MSR gateway and receives the
// plant's answer. The plant window and user32 are the stand-ins in stubs/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using PlantStubs;
using Siemens.WELTADOR.Framework;
using Siemens.WELTADOR.Framework.Gateways.Msr32;

public static class Program
{
    public static int Main(string[] args)
    {
        // Exit codes: 2 for a wrong argument count, 1 when the MSR gateway is not active, 0 after
        // a completed exchange.
        if (args.Length != 3)
        {
            Console.Error.WriteLine("usage: Example <Wagennummer> <Gewicht in kg> <telegram the plant sends back>");
            return 2;
        }
        string folder = AppDomain.CurrentDomain.BaseDirectory;
        // The configuration lookup is pointed at the Config folder beside the executable before
        // SelectGateway reads GatewayConfig.xml.
        ProductSettings.ApplicationDataDirectory = Path.Combine(folder, "Config");
        if (!CustomizeGateway.SelectGateway(CustomizeGateway.MSR))
        {
            Console.Error.WriteLine("The MSR gateway is not active in GatewayConfig.xml.");
            return 1;
        }

        XmlDocument gatewayConfig = new XmlDocument();
        gatewayConfig.Load(Path.Combine(folder, "ExampleGateway.xml"));
        XmlDocument messages = new XmlDocument();
        messages.Load(Path.Combine(folder, "ExampleMessages.xml"));

        // The plant window is registered before the gateway is created and opened, because Open
        // without that window leaves the connection closed. The using blocks dispose the gateway
        // first, then the plant window.
        using (PlantWindow plant = new PlantWindow())
        using (Msr32Client gateway = new Msr32Client(gatewayConfig, messages))
        {
            // Handlers are attached before Open so that the open-state change and every answer are
            // printed.
            gateway.ConnectionStateChanged += (sender, e) => Console.WriteLine("Connection open: {0}", e.IsOpen);
            // AsXml is null for a telegram that matches no receive definition, so the raw text is
            // printed instead.
            gateway.MessageReceived += (sender, e) => Console.WriteLine("MessageReceived: {0}",
                e.AsXml != null ? e.AsXml.DocumentElement.OuterXml : e.Message + " (not parsed)");
            gateway.Open();

            XmlDocument order = new XmlDocument();
            // ExampleTests shows that the arguments 4711 and 24500 reach the plant as
            // AUFTRAG004711025.
            order.LoadXml("<Auftrag><Message name='AUFTRAG'><Wagennummer/><Gewicht/></Message></Auftrag>");
            order.SelectSingleNode("//Wagennummer").InnerText = args[0];
            order.SelectSingleNode("//Gewicht").InnerText = args[1];
            gateway.Send(order, "AUFTRAG");
            // Send delivers the telegram before it returns, so the plant's list is already filled
            // here.
            foreach (KeyValuePair<int, string> telegram in plant.Received)
                Console.WriteLine("Plant received (BsId {0}): {1}", telegram.Key, telegram.Value);

            // The gateway parses the answer and raises MessageReceived before SendTelegram
            // returns.
            plant.SendTelegram(args[2]);
        }
        return 0;
    }
}
