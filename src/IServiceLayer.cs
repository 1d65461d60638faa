using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using System.Globalization;

namespace Siemens.WELTADOR.Framework
{
    /// <summary>
    /// Dieses Interface stellt die Funktionalitäten des Service-Layers zur Verfuegung.
    /// </summary>
    public interface IServiceLayer
    {
        /// <summary>
        /// Dient dem Aufbau der Kommunikation zwischen einem Client und dem Service-Layer
        /// </summary>
        /// <param name="clientInformation">Client, der den Service-Layer aufruft</param>
        void Open(ClientInformation clientInformation, CultureInfo cultureInfo);

        /// <summary>
        /// Dient dem Schliessen der Kommunikation zwischen Client und ServiceLayer
        /// </summary>
        void Close(ClientInformation clientInformation);

        /// <summary>
        /// Parametrisierter Aufruf eines Services
        /// </summary>
        DataSet Execute(ICmService cmService);
    }
}
