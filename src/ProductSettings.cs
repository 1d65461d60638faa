/*
 * Holds process-wide settings as static state: the plant name, the application data directory and
 * the plant configuration directory, plus two helpers for registry values. The plant name is read
 * from the command line only inside the ApplicationDataDirectory getter. So Anlage and
 * AnlageDataDirectory reflect the command line only after that getter has run or after Anlage was
 * set directly.
 */
using System;
using Microsoft.Win32;


namespace Siemens.WELTADOR.Framework
{
	/// <summary>
	/// Zusammenfassung für ProductSettings.
	/// </summary>
	public class ProductSettings
	{

		public ProductSettings ()
		{ }

		/// <summary>
		/// A missing value and text that bool.TryParse rejects both give false, since TryParse sets
		/// its output to false on failure.
		/// </summary>
		protected static bool GetProductDataBool(string key, RegistryKey parentKey)
		{
            bool bResult;
            bool.TryParse(System.Convert.ToString(parentKey.GetValue(key)), out bResult);
            return bResult;
		}

		protected static void SetProductData(string key, string value, RegistryKey parentKey)
		{
			parentKey.SetValue(key, value);
		}
		#region product Settings
		private static string anlage = "";

		private static string applicationDataDirectory = "";

		/// <summary>
		/// Das Datenverzeichnis der Anwendung
		/// </summary>
		public static string ApplicationDataDirectory
		{
			get
			{
				string strDataDirectory = "";
                bool isDeveloper = false;

                //Ermittle, ob als Parameter -develop und -anlage übergeben wurde'
                string[] mainArgs = System.Environment.GetCommandLineArgs();
                // Arguments are matched by substring, case-insensitively. For an argument like
                // -anlage:Name the plant becomes the text after the first colon; without a colon
                // IndexOf gives -1, so the whole argument is taken. A later matching argument
                // overwrites an earlier one.
                foreach (string _cla in mainArgs)
                {
					if (_cla.ToLower().Contains("-develop"))
					{
						//ist die Anwendung im Debug-Modus?
						isDeveloper = true;
					}
					if (_cla.ToLower().Contains("-anlage"))
					{
						anlage = _cla.Substring(_cla.IndexOf(":") + 1);
					}
				}

				if (anlage.Length == 0 || anlage == null)
				{ //Default Anlage LINZ
					anlage = "Linz";
				}

				// The greedy pattern takes the start-up path up to the last folder of the given
				// name. With no match, Value is empty and only the relative suffix remains; that
				// suffix is not empty, so the fallback below is skipped and nothing is cached.
				if (isDeveloper)
				{
					string sPath;
					switch (Anlage.ToLower())
					{
						case "graz":
							sPath = new System.Text.RegularExpressions.Regex(@".*\\SOLVALIX-Graz\\").Match(System.Windows.Forms.Application.StartupPath).Value;
							break;
						case "wels":
							sPath = new System.Text.RegularExpressions.Regex(@".*\\SolvaLix-Reihungskontrollsystem\\").Match(System.Windows.Forms.Application.StartupPath).Value;
							break;
						case "zenmetor":
							sPath = new System.Text.RegularExpressions.Regex(@".*\\ZENMETOR-Wave\\").Match(System.Windows.Forms.Application.StartupPath).Value;
							break;
						case "kouvola":
							sPath = new System.Text.RegularExpressions.Regex(@".*\\LORDETRA-Kouvola\\").Match(System.Windows.Forms.Application.StartupPath).Value;
							break;
						default:
							sPath = new System.Text.RegularExpressions.Regex(@".*\\SolvaLix-Reihungskontrollsystem\\").Match(System.Windows.Forms.Application.StartupPath).Value;
							break;
					}

					strDataDirectory = sPath + "03_Implementierung\\03_Quellen\\Config";
				}
				else
				{
					strDataDirectory = applicationDataDirectory;
				}

				// Only this fallback writes the field, so a path set through the setter or
				// computed here is reused on later calls outside developer mode.
				if (strDataDirectory.Length == 0 )
				{
				  strDataDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData ) + "\\Siemens\\InterFaceServer\\Config";
				  applicationDataDirectory = strDataDirectory;
				}

				return strDataDirectory;
			}
			set
			{ applicationDataDirectory = value.ToString(); }
		}

		
		#region Anlage
		/// <summary>
		/// Das Verzeichnis fuer die Anlage
		/// </summary>
		public static string AnlageDataDirectory
		{
			get
			{
				// Unlike the check in ApplicationDataDirectory, this one is case-sensitive and
				// looks at the whole command line.
				if (Environment.CommandLine.Contains("-develop"))
				{
					var rootfilePath = new System.Text.RegularExpressions.Regex(@".*\\VICOS_CM_100\\").Match(System.Windows.Forms.Application.StartupPath).Value;
					return $"{rootfilePath}03_ЦBB\\{(Anlage == "Wels"  ? "02": "03")}_{Anlage}\\04_Development\\Config{Anlage}\\";
				}
				else
				{
					//im Releasefall
					return $"{System.Windows.Forms.Application.StartupPath}\\Properties\\{Anlage}\\";
				}
			}
		}


		/// <summary>
		/// DAs Verzeichnis fuer die Anlage
		/// </summary>
		private static string anlageConfigDirectory = "";
		public static string AnlageConfigDirectory
		{
			get
			{
				return anlageConfigDirectory;
			}
			set
			{
				anlageConfigDirectory = value.ToString();
			}
		}

		/// <summary>
		/// die Anlage
		/// </summary>
		public static string Anlage
		{
			get
			{
				return anlage;
			}
			set
			{
				anlage = value;
			}
		}
		#endregion
		#endregion
	}
}
