/*
 * Bundles a log message with its client; CM100Logger passes this object to log4net, and the
 * rendered text comes from the message alone.
 */
using System;
using System.Text;

namespace Siemens.WELTADOR.Framework.Logging
{
    internal class LoggingInformation
    {
        #region ctor
        /// <summary>
        /// Stores both values as given, without null checks.
        /// </summary>
        public LoggingInformation(ClientInformation client, object message)
        {
            this.oMessage = message;
            this.clientInformation = client;
        }
        #endregion

        private ClientInformation clientInformation;

        public ClientInformation Client
        {
            get { return this.clientInformation; }
            set { this.clientInformation = value; }
        }

        private System.Object oMessage;

        public System.Object Message
        {
            get { return this.oMessage; }
            set { this.oMessage = value; }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // A null message throws here; AppendLine ends the text with a newline.
            sb.AppendLine(this.oMessage.ToString());
            return sb.ToString();
        }
    }
}
