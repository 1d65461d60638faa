/*
 * Decides whether the gateway for a named partner system is switched on, using a shared gateway
 * configuration file. SelectGateway loads that file on first use and keeps it in a static field
 * for all later calls. It then finds the system element by its name attribute, maps the system
 * name to a child element name from GatewayProductSettings, and reads that element's activ
 * attribute.
 */
namespace Siemens.WELTADOR.Framework
{
	using System;
	using System.Xml;
	using Siemens.WELTADOR.Framework.Logging;


	/// <summary>
	///	Das Interface für die spezifische Gateway-Integration
	/// </summary>
	public class CustomizeGateway
	{

		/// <summary>
		/// Das XmlDocument der Gateway-Configuration
		/// </summary>
		private static XmlDocument xdConfigData;

		/// <summary>
		/// These are the accepted system names; SelectGateway matches its argument against them
		/// case-sensitively, so any other spelling takes the default branch and yields false.
		/// </summary>
		public const string ARTIS = "ARTIS";
		public const string KULTU = "KULTU";
		public const string MSR = "MSR";
		public const string ESDIS = "ESDIS";
		public const string RZUE = "RZUE";
		public const string ESTW = "ESTW";
		public const string ARKOS = "ARKOS";
		public const string SNMP = "SNMP";
		public const string CM500 = "CM500";
		public const string RTA = "RTA";
		public const string MSRISOOSI = "MSRISOOSI";


		#region SelectGateway

		/// <summary>
		/// Diese Methode wählt den richtigen Gateway aus
		/// </summary>
		/// <returns>true wenn das angegebene Produkt verwendet werden soll, sonst false</returns>
		public static bool SelectGateway(string strSystem)
		{
			// XmlDocument verwalten
			XmlNode xdGatewayNode;
			XmlElement xe;
			string strSystemXPath, strSystemTypeActive;
			bool bSelect = false;

			CM100Logger logger = new CM100Logger("Gateways");

			// Both directories are read on every call, even once the configuration is cached;
			// reading ApplicationDataDirectory also rescans the command line and may set the plant
			// name.
			string applicationDataDirectory = ProductSettings.ApplicationDataDirectory;
			string anlageConfigDirectory = ProductSettings.AnlageConfigDirectory;

			// The document is only assigned after a successful load, so a failed load leaves the
			// field null and the next call tries again; once it is set, later changes to the file
			// on disk are not picked up.
			if ( xdConfigData == null )
			{
				string strConfigPath;
				string fileName = "GatewayConfig.xml";
				strConfigPath = String.Format("{0}\\\\{1}", anlageConfigDirectory, fileName);
				// The plant configuration directory is used when the file exists there; otherwise
				// the application data directory is used without a further existence check.
				if ( ! System.IO.File.Exists (strConfigPath))
				{
					strConfigPath = String.Format("{0}\\\\{1}", applicationDataDirectory, fileName);
				} 
				XmlDocument xdLoadedConfig = new XmlDocument ();
				try
				{
					xdLoadedConfig.Load(strConfigPath);
				}
				catch (Exception e)
				{
					throw new Exception (TracingMessages.GatewayConfigFileNotFound, e);
				}
				xdConfigData = xdLoadedConfig;
			}

			// XPath der richtigen Knoten finden
			strSystemXPath = String.Format("system[@name='{0}']", strSystem);
			// Only direct children of the root element are searched; for an argument of MSR this
			// matches a system element whose name attribute is MSR.
			xdGatewayNode = xdConfigData.DocumentElement.SelectSingleNode (strSystemXPath);
		
			if (xdGatewayNode != null)
			{
				string strGatewayType;
				switch (strSystem)
				{
					case ARTIS:
						strGatewayType = GatewayProductSettings.ArtisGatewayType;
						break;

					case KULTU:
						strGatewayType = GatewayProductSettings.KultuGatewayType;
						break;

					case RTA:
						strGatewayType = GatewayProductSettings.RtaGatewayType;
						break;

					case CM500:
						strGatewayType = GatewayProductSettings.CM500GatewayType;
						break;

					case MSR:
						strGatewayType = GatewayProductSettings.MsrGatewayType;
						break;
					case MSRISOOSI:
						strGatewayType = GatewayProductSettings.MsrIsoOsiGatewayType;
						break;

					case ESDIS:
						strGatewayType = GatewayProductSettings.EsdisGatewayType;
						break;

					case RZUE:
						strGatewayType = GatewayProductSettings.RzueGatewayType;
						break;

					case ESTW:
						strGatewayType = GatewayProductSettings.EstwGatewayType;
						break;

					case ARKOS:
						strGatewayType = GatewayProductSettings.ArkosGatewayType;
						break;

					case SNMP:
						strGatewayType = GatewayProductSettings.SnmpGatewayType;
						break;

					default:
						strGatewayType = string.Empty;
						break;
				}
				if (strGatewayType != string.Empty)
				{
					xe = (xdGatewayNode.SelectSingleNode(strGatewayType) ) as XmlElement;
					// The attribute is spelled "activ". Only the exact, case-sensitive value "yes"
					// activates the gateway; anything else, or a missing attribute or element, gives false.
					strSystemTypeActive = (xe != null) ? xe.GetAttribute ("activ") : string.Empty;
					if ( strSystemTypeActive == "yes" )
						bSelect = true;
				}
			}

            return bSelect;
		}
		#endregion
	}
}
