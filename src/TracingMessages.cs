namespace Siemens.WELTADOR.Framework
{
	/// <summary>
	/// Meldungstexte für Ausnahmen und Logeinträge der Gateways und von Stream2Xml.
	/// </summary>
	public class TracingMessages
	{
		public const string GatewayConfigFileNotFound = "Die Gateway-Konfigurationsdatei GatewayConfig.xml konnte nicht geladen werden.";

		/// <summary>{0}: das System</summary>
		public const string GatewayConfigFileNotLoaded = "Die Konfigurationsdaten für das System {0} sind nicht geladen.";

		/// <summary>{0}: das Feld</summary>
		public const string MessageFieldNotFound = "Das Feld {0} fehlt in der Nachricht und hat keinen Defaultwert.";

		/// <summary>{0}: das Feld</summary>
		public const string NullValueNotAllowed = "Das Feld {0} darf nicht NULL sein.";

		/// <summary>{0}: der Nachrichtenname, {1}: die Schnittstelle</summary>
		public const string ErrorsInMessage = "Fehler in der Nachricht {0} der Schnittstelle {1}:\r\n";

		/// <summary>{0}: die Tabelle</summary>
		public const string TabelleNichtInDataset = "Die Tabelle {0} ist nicht im DataSet enthalten.";
	}
}
