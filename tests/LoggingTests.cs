/*
 * Tests CM100Logger, which takes its log4net setup from loggingConfig.xml in the application data
 * directory. The first test checks that the shipped setup enables every level and writes 'LEVEL
 * name - message' lines to a console appender. It also checks that the logged message object
 * carries the logger's Client. The second test forces a fresh initialization against an empty
 * folder and checks that the exception names the missing file.
 */
using System;
using System.IO;
using System.Reflection;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using Siemens.WELTADOR.Framework;
using Siemens.WELTADOR.Framework.Logging;
using Xunit;

namespace GatewayLibrary.Tests
{
    public class LoggingTests
    {
        [Fact]
        public void EntriesReachTheConsoleAppenderOfTheShippedConfig()
        {
            ProductSettings.ApplicationDataDirectory = TestConfig.ConfigDirectory;
            CM100Logger logger = new CM100Logger("LoggingTests");
            ClientInformation client = new ClientInformation("host", "user", ClientType.MSR);
            logger.Client = client;
            MemoryAppender entries = new MemoryAppender();
            ((Logger)log4net.LogManager.GetLogger("LoggingTests").Logger).AddAppender(entries);
            Assert.Contains(logger.LoggingAppender, a => a is log4net.Appender.ConsoleAppender);
            Assert.True(logger.IsDebugEnabled && logger.IsInfoEnabled && logger.IsWarnEnabled && logger.IsErrorEnabled && logger.IsFatalEnabled);

            string text = TestConfig.ConsoleOutput(() =>
            {
                logger.Debug("eins");
                logger.InfoFormat("Telegramm {0} von {1}", 7, "MSR");
                logger.WarnFormat("Warnung {0}", 8);
                // The exception's message is appended after ' : ', as the expected line 'Senden :
                // Timeout' shows.
                logger.Error("Senden", new Exception("Timeout"));
                logger.FatalFormat("Abbruch {0}", 9);
            });
            Assert.Contains("DEBUG LoggingTests - eins", text);
            Assert.Contains("INFO  LoggingTests - Telegramm 7 von MSR", text);
            Assert.Contains("WARN  LoggingTests - Warnung 8", text);
            Assert.Contains("ERROR LoggingTests - Senden : Timeout", text);
            Assert.Contains("FATAL LoggingTests - Abbruch 9", text);
            object entry = entries.GetEvents()[0].MessageObject;
            Assert.Same(client, entry.GetType().GetProperty("Client").GetValue(entry));
        }

        [Fact]
        public void MissingConfigFileIsNamed()
        {
            // isLoggerInitialized is reset to false so that the constructor reads the
            // configuration again instead of skipping setup.
            FieldInfo initialized = typeof(CM100Logger).GetField("isLoggerInitialized", BindingFlags.NonPublic | BindingFlags.Static);
            string empty = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            initialized.SetValue(null, false);
            ProductSettings.ApplicationDataDirectory = empty;
            try
            {
                Exception e = Assert.Throws<Exception>(() => new CM100Logger("LoggingTests"));
                Assert.Contains(empty + "\\loggingConfig.xml", e.Message);
            }
            finally
            {
                ProductSettings.ApplicationDataDirectory = TestConfig.ConfigDirectory;
                // Restores the directory and builds a logger once more, so initialization succeeds
                // again for the other tests.
                new CM100Logger("LoggingTests");
            }
        }
    }
}
