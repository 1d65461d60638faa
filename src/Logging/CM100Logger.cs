using log4net;
using log4net.Config;
using log4net.Core;
using System;
using System.IO;
using System.Reflection;

namespace Siemens.WELTADOR.Framework.Logging
{
    /// <summary>
    /// Klasse, die direkt von Logging verwendet wird. Kapselt log4net.ILog, um spaeter einfacher eine andere
    /// Logging-Komponente verwenden zu koennen. Darf nicht verwendet werden, wenn der der kaufmaennische Teil Service Layer 
    /// verwenden mit CM100-Code verwendet werden soll.
    /// </summary>
    public class CM100Logger
    {
        /// <summary>
        /// Set once in the constructor. Every logging call and level check goes through this
        /// log4net logger.
        /// </summary>
        private log4net.ILog internalLogger;

        /// <summary>
        /// Static, so it is shared by all instances. Only the first logger created reads the config
        /// file; later instances reuse that configuration.
        /// </summary>
        private static bool isLoggerInitialized;

        public log4net.Appender.IAppender[] LoggingAppender
        {
            // This cast holds for loggers that come from LogManager.GetLogger. It returns the
            // appenders of the whole repository, not only those attached to this logger.
            get { return ((ILoggerWrapper)internalLogger).Logger.Repository.GetAppenders(); }
        }


        /// <summary>
        /// CM100Logger-Konstruktor, relevant ist der Parameter strLoggerName, mit dessen Hilfe der entsprechende 
        /// Eintrag in der Datei loggingConfig.xml für die Konfiguration des Loggers gefunden werden kann
        /// </summary>
        /// <param name="strLoggerName">Im loggingConfig.xml gewählter Name des einzustellenden Loggers</param> 
        public CM100Logger(string strLoggerName)
        {
            // This is read on every construction but used only on the first.
            string strFilePath = ProductSettings.ApplicationDataDirectory;

            // Once the flag is set, the config file is no longer checked for existence.
            if (!isLoggerInitialized)
            {
                // The backslash is added without checking. A directory "D" gives
                // "D\loggingConfig.xml", and a trailing backslash in the setting gives a doubled
                // separator.
                string strLoggerXMLDatei = String.Format("{0}\\loggingConfig.xml", strFilePath);
                if (!File.Exists(strLoggerXMLDatei))
                {
                    // This throws before the flag is set, so the next constructor call tries
                    // again.
                    throw new Exception(String.Format("Die Logdatei {0} existiert nicht", strLoggerXMLDatei));
                }
                
                FileInfo logConfigFileInfo = new FileInfo(strLoggerXMLDatei);
                // Configure reads the file once. Edits made while the program runs are not picked
                // up.
                log4net.Config.XmlConfigurator.Configure(logConfigFileInfo);
                Console.WriteLine(Assembly.GetExecutingAssembly().FullName);
                // The flag is set only after configuration succeeded. If Configure throws, the
                // flag stays false.
                isLoggerInitialized = true;
            }
            // Instances with the same name share one log4net logger, whose level and appenders
            // come from the config entry of that name.
            this.internalLogger = log4net.LogManager.GetLogger(strLoggerName);
        }
        
        #region Client anziehen
        /// <summary>
        /// This client is attached to every entry created after it is set. Null is passed on as is.
        /// </summary>
        private ClientInformation clientInformation;
        /// <summary>
        /// Der aktuelle Client-Informationswert
        /// </summary>
        public ClientInformation Client
        {
            get { return this.clientInformation; }
            set { this.clientInformation = value; }
        }
        #endregion


        /// <summary>
        /// Einen Logeintrag erstellen bei log level DEBUG.
        /// </summary>
        /// <param name="message">Der Meldungstext.</param>
        public void Debug(object message)
        {
            // A null message throws NullReferenceException here. The entry is built even when
            // DEBUG is off, so check IsDebugEnabled before building costly messages.
            LoggingInformation newLogging = new LoggingInformation(this.clientInformation, message.ToString());
            this.internalLogger.Debug(newLogging);
        }

        /// <summary>
        /// Eine Formatierte Logeintrag erstellen bei log level DEBUG.
        /// </summary>
        /// <param name="format">Der Meldungstext Format.</param>
        /// <param name="args">Der Meldungstext.</param>
        public void DebugFormat(string format, params object[] args)
        {
            // The text is formatted even when the level is off. A format that does not match args
            // throws FormatException.
            string message = String.Format(format, args);
            LoggingInformation newLogging = new LoggingInformation(this.clientInformation, message);
            this.internalLogger.Debug(newLogging);
        }

        /// <summary>
        /// Einen Error Logeintrag und akuelle Exception erstellen.
        /// </summary>
        /// <param name="message">Der Meldungstext.</param>
        /// <param name="exception">Die Exception.</param>
        public void Error(object message, Exception exception)
        {
            // With an exception, only its Message text is appended, e.g. "Save failed : Timeout".
            // The exception object and its stack trace are not handed to log4net.
            if(exception != null)
            {
                LoggingInformation newLogging = new LoggingInformation(this.clientInformation, message.ToString() + " : " + exception.Message);
                this.internalLogger.Error(newLogging);
            }
            else
            {
                LoggingInformation newLogging = new LoggingInformation(this.clientInformation, message.ToString());
                // Reached only with a null exception, so the message alone is logged.
                this.internalLogger.Error(newLogging, exception);
            }
        }

        /// <summary>
        /// Einen Error Logeintrag erstellen.
        /// </summary>
        /// <param name="message">Der Meldungstext.</param>
        public void Error(object message)
        {
            LoggingInformation newLogging = new LoggingInformation(this.clientInformation, message.ToString());
            this.internalLogger.Error(newLogging);
        }

        /// <summary>
        /// Einen Formatierte Error Logeintrag erstellen.
        /// </summary>
        /// <param name="format">Der Meldungstext Format.</param>
        /// <param name="args">Der Meldungstext.</param>
        public void ErrorFormat(string format, params object[] args)
        {
            string message = String.Format(format, args);
            LoggingInformation newLogging = new LoggingInformation(this.clientInformation, message);
            this.internalLogger.Error(newLogging);
        }

        /// <summary>
        /// Einen Fatal Logeintrag und akuelle Exception erstellen.
        /// </summary>
        /// <param name="message">Der Meldungstext.</param>
        /// <param name="exception">Die Exception.</param>
        public void Fatal(object message, Exception exception)
        {
            LoggingInformation newLogging = new LoggingInformation(this.clientInformation, message.ToString());
            // Unlike Error(message, exception), the exception object itself is passed, so the
            // layout can render its stack trace.
            this.internalLogger.Fatal(newLogging, exception);
        }

        /// <summary>
        /// Einen Fatal Logeintrag erstellen.
        /// </summary>
        /// <param name="message">Der Meldungstext.</param>
        public void Fatal(object message)
        {
            LoggingInformation newLogging = new LoggingInformation(this.clientInformation, message.ToString());
            this.internalLogger.Fatal(newLogging);
        }

        /// <summary>
        /// Einen Formatierte Fatal Logeintrag erstellen.
        /// </summary>
        /// <param name="format">Der Meldungstext Format.</param>
        /// <param name="args">Der Meldungstext.</param>
        public void FatalFormat(string format, params object[] args)
        {
            string message = String.Format(format, args);
            LoggingInformation newLogging = new LoggingInformation(this.clientInformation, message);
            this.internalLogger.Fatal(newLogging);
        }

        /// <summary>
        /// Einen Info Logeintrag erstellen.
        /// </summary>
        /// <param name="message">Der Meldungstext.</param>
        public void Info(object message)
        {
            LoggingInformation newLogging = new LoggingInformation(this.clientInformation, message.ToString());
            this.internalLogger.Info(newLogging);
        }

        /// <summary>
        /// Einen Formatierte Info Logeintrag erstellen.
        /// </summary>
        /// <param name="format">Der Meldungstext Format.</param>
        /// <param name="args">Der Meldungstext.</param>
        public void InfoFormat(string format, params object[] args)
        {
            string message = String.Format(format, args);
            LoggingInformation newLogging = new LoggingInformation(this.clientInformation, message);
            this.internalLogger.Info(newLogging);
        }

        /// <summary>
        /// Prüfen ob das Logging Level Debug aktiv ist.
        /// </summary>
        public bool IsDebugEnabled
        {
            get { return this.internalLogger.IsDebugEnabled; }
        }

        /// <summary>
        /// Prüfen ob das Logging Level  Error aktiv ist.
        /// </summary>
        public bool IsErrorEnabled
        {
            get { return this.internalLogger.IsErrorEnabled; }
        }

        /// <summary>
        /// Prüfen ob das Logging Level Fatal aktiv ist.
        /// </summary>
        public bool IsFatalEnabled
        {
            get { return this.internalLogger.IsFatalEnabled; }
        }

        /// <summary>
        /// Prüfen ob das Logging Level Info aktiv ist.
        /// </summary>
        public bool IsInfoEnabled
        {
            get { return this.internalLogger.IsInfoEnabled; }
        }

        /// <summary>
        /// Prüfen ob das Logging Level Warn aktiv ist.
        /// </summary>
        public bool IsWarnEnabled
        {
            get { return this.internalLogger.IsWarnEnabled; }
        }

        /// <summary>
        /// Einen Warn Logeintrag und akuelle Exception erstellen.
        /// </summary>
        /// <param name="message">Der Meldungstext.</param>
        /// <param name="exception">Die Exception.</param>
        public void Warn(object message, Exception exception)
        {
            LoggingInformation newLogging = new LoggingInformation(this.clientInformation, message.ToString());
            // The exception object is passed as in Fatal, not flattened into the text as in Error.
            this.internalLogger.Warn(newLogging, exception);
        }

        /// <summary>
        /// Einen Warn Logeintrag erstellen.
        /// </summary>
        /// <param name="message">Der Meldungstext.</param>
        public void Warn(object message)
        {
            LoggingInformation newLogging = new LoggingInformation(this.clientInformation, message.ToString());
            this.internalLogger.Warn(newLogging);
        }

        /// <summary>
        /// Einen Formatierte Warn Logeintrag erstellen.
        /// </summary>
        /// <param name="format">Der Meldungstext Format.</param>
        /// <param name="args">Der Meldungstext.</param>
        public void WarnFormat(string format, params object[] args)
        {
            string message = String.Format(format, args);
            LoggingInformation newLogging = new LoggingInformation(this.clientInformation, message);
            this.internalLogger.Warn(newLogging);
        }
    }
}
