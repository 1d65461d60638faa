/*
 * Supplies, for each partner system, the element name that SelectGateway looks up below a system
 * entry, plus a fixed culture code, on top of the settings inherited from ProductSettings.
 */
using Microsoft.Win32;

namespace Siemens.WELTADOR.Framework
{
	/// <summary>
	/// Zusammenfassung für Gateway.
	/// </summary>
	public class GatewayProductSettings : ProductSettings
	{
		#region Systems
		/// <summary>
		/// Every gateway type property returns the same element name and every setter discards its
		/// value, so assignments have no effect.
		/// </summary>
		public static string ArtisGatewayType
		{
			get { return "gateway";}
			set {;}
		}

		public static string KultuGatewayType
		{
			get { return "gateway";}
			set {;}
		}

		public static string CM500GatewayType
		{
			get { return "gateway";}
			set {;}
		}

		public static string ArkosGatewayType
		{
			get { return "gateway";}
			set {;}
		}

		public static string RzueGatewayType
		{
			get { return "gateway";}
			set {;}
		}

		public static string EstwGatewayType
		{
			get { return "gateway";}
			set {;}
		}

		public static string MsrGatewayType
		{
			get { return "gateway";}
			set {;}
		}

		public static string EsdisGatewayType
		{
			get { return "gateway";}
			set {;}
		}

		public static string RtaGatewayType
		{
			get { return "gateway";}
			set {;}
		}

		public static string SnmpGatewayType
		{
			get { return "gateway";}
			set {;}
		}

		public static string MsrIsoOsiGatewayType
		{
			get { return "gateway";}
			set {;}
		}


		#endregion

		public static string Culture
		{
			// The setter ignores assigned values, so this property always reads de.
			get	{ return "de"; }
			set	{ ; }
		}
	}
}
