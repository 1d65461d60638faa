/*
 * Handler signature for message-received events: a sender plus message arguments.
 */
namespace Siemens.WELTADOR.Framework
{
	public delegate void MessageReceivedEventHandler(object sender, MessageEventArgs args);
}
