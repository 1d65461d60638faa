using System.Data;
using System.IO;
using System.Xml;

namespace Siemens.WELTADOR.Framework
{
	/// <summary>
	/// Hilfsfunktionen für DataTables und XML-Dokumente.
	/// </summary>
	public class Tools
	{
		/// <summary>
		/// Liefert eine Tabelle mit den Zeilen in der Reihenfolge des DataView-Sortierausdrucks.
		/// </summary>
		public static DataTable GetSortetDataTable(DataTable dtSource, string strSort, bool bCaseSensitive)
		{
			return getView(dtSource, string.Empty, strSort, bCaseSensitive).ToTable();
		}

		/// <summary>
		/// Liefert eine Tabelle mit den Zeilen, die den DataView-Filterausdruck erfüllen.
		/// </summary>
		public static DataTable GetFilteretDataTable(DataTable dtSource, string strFilter, bool bCaseSensitive)
		{
			return getView(dtSource, strFilter, string.Empty, bCaseSensitive).ToTable();
		}

		/// <summary>
		/// Liefert das Dokument als eingerückten XML-Text.
		/// </summary>
		public static string GetFormatedXmlDocument(XmlDocument xdDocument)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			using (StringWriter sw = new StringWriter())
			{
				using (XmlWriter writer = XmlWriter.Create(sw, settings))
				{
					xdDocument.Save(writer);
				}
				return sw.ToString();
			}
		}

		// Die Quelltabelle bleibt unverändert: Sortieren und Filtern arbeiten auf einer Kopie.
		private static DataView getView(DataTable dtSource, string strFilter, string strSort, bool bCaseSensitive)
		{
			DataTable dtCopy = dtSource.Copy();
			dtCopy.CaseSensitive = bCaseSensitive;
			return new DataView(dtCopy, strFilter, strSort, DataViewRowState.CurrentRows);
		}
	}
}
