/*
 * Test helpers that build shared inputs for the gateway tests: message definitions loaded from an
 * XML file and pointed at a typed DataSet's assembly, console output captured from an action, XML
 * parsed from text, and a filled DataSet of two wagons with their axles. Tests run one at a time,
 * so the static settings and the redirected Console.Out are not touched by two tests at once.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;
using Siemens.WELTADOR.Framework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GatewayLibrary.Tests
{
    static class TestConfig
    {
        public static readonly string ConfigDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config");

        /// <summary>The message definitions of Data/Stream2XmlConfig.xml, with the typed DataSet's assembly.</summary>
        public static XmlDocument MessageDefinitions()
        {
            // ProductSettings holds this directory statically, so it stays set for every later
            // test.
            ProductSettings.ApplicationDataDirectory = ConfigDirectory;
            XmlDocument config = new XmlDocument();
            // After loading, the WAGEN message gets this assembly's location as assemblyPath. If
            // the file has no such message, SelectSingleNode returns null and the SetAttribute
            // call throws.
            config.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Stream2XmlConfig.xml"));
            ((XmlElement)config.SelectSingleNode("//Message[@name='WAGEN']")).SetAttribute("assemblyPath", typeof(TelegramDataSet).Assembly.Location);
            return config;
        }

        /// <summary>What the action writes to the console.</summary>
        public static string ConsoleOutput(Action action)
        {
            TextWriter previous = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                // Restoring in finally means a throwing action still gets its exception passed on,
                // without leaving later output going to this StringWriter.
                Console.SetOut(previous);
            }
            return output.ToString();
        }

        public static XmlDocument Xml(string text)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(text);
            return document;
        }

        /// <summary>Two wagons and their axles, as a host's DataSet would hold them.</summary>
        public static TelegramDataSet Wagons()
        {
            TelegramDataSet ds = new TelegramDataSet();
            ds.Tables["Wagen"].Rows.Add("100001", 10, 5, "A", "X");
            // Values follow the column order Wagennummer, Gewicht, Zuladung, Status, Quelle; this
            // wagon's Status is null.
            ds.Tables["Wagen"].Rows.Add("200002", 20, 7, DBNull.Value, "Y");
            // Axles name their wagon by Wagennummer: 100001 has one axle, and 200002 has two.
            ds.Tables["Achsen"].Rows.Add("100001", 300);
            ds.Tables["Achsen"].Rows.Add("200002", 900);
            ds.Tables["Achsen"].Rows.Add("200002", 400);
            return ds;
        }
    }

    /// <summary>The typed DataSet that the receive message WAGEN names by assemblyPath and datasetName.</summary>
    public class TelegramDataSet : DataSet
    {
        public TelegramDataSet()
        {
            DataSetName = "TelegramDataSet";
            DataTable wagen = Tables.Add("Wagen");
            wagen.Columns.Add("Wagennummer", typeof(string));
            wagen.Columns.Add("Gewicht", typeof(int));
            wagen.Columns.Add("Zuladung", typeof(int));
            wagen.Columns.Add("Status", typeof(string));
            wagen.Columns.Add("Quelle", typeof(string));
            DataTable achsen = Tables.Add("Achsen");
            achsen.Columns.Add("Wagennummer", typeof(string));
            achsen.Columns.Add("Last", typeof(int));
            // Adding the relation also creates a unique constraint on Wagen.Wagennummer and a
            // foreign key on Achsen, so each axle row must name an existing wagon. Nested puts
            // axles inside their wagon in XML output.
            Relations.Add("WagenAchsen", wagen.Columns["Wagennummer"], achsen.Columns["Wagennummer"]).Nested = true;
        }
    }
}
