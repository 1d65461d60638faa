using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;

namespace Siemens.WELTADOR.Framework
{
    /// <summary>
    /// Interface für die Implementierung von CM100-Services, über diese Schnittstelle 
    /// können kaufmännische Services allgemein mit CM100-Services genutzt werden.
    /// Wird von den Klassen CmService und SqlCmService implementiert.
    /// </summary>
    public interface ICmService
    {
        /// <summary>
        /// Service-Implementierung
        /// </summary>
        /// <returns>Ergebnis der Service-Implementierung als Dataset</returns>
        DataSet ExecuteImplementation();

        /// <summary>
        /// Transaktions-Klasse für die Datenbankzugriffe
        /// </summary>
        SqlTransaction Transaction { get; set; }

        /// <summary>
        /// Client, über den Service angefordert wurde.
        /// </summary>
        ClientInformation Client { get; set; }

        /// <summary>
        /// Like PleaseRollback, MaxTransactionRetries and ReadOnly, this is get-only, so the
        /// service itself fixes the value. Only Transaction, Client, LogOutput and Now can be set
        /// from outside.
        /// </summary>
        bool BatchTransaction { get; }

        /// <summary>
        /// Flag, um anzufordern, das alle Transaktionen des ausgeführten Services zurückgerollt werden sollen.
        /// Der Aufruf des Rollback der Transaktionen wird vom Framework durchgeführt.
        /// </summary>
        bool PleaseRollback { get; }

        /// <summary>
        /// Anzahl an erlaubten Wiederholungen der Ausführung eines Services im Fehlerfall
        /// </summary>
        int MaxTransactionRetries { get; }

        /// <summary>
        /// Flag, das angibt, ob der Service Ausgaben protokollieren soll.
        /// </summary>
        bool LogOutput
        {
            // Settable from outside, so the caller can switch output logging for each call.
            get;
            set;
        }

        /// <summary>
        /// Flag, das angibt, ob keine Transaktionen geschrieben werden sollen.
        /// </summary>
        bool ReadOnly { get; }


        /// <summary>
        /// Flag, das angibt, welche Zeit als zeitliche Referenz im Service verwendet werden sollte.
        /// </summary>
        DateTime Now { get; set; }


    }
}
