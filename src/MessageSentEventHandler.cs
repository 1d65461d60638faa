/*
 * Handler signature for message-sent events, using the same MessageEventArgs type.
 */
namespace Siemens.WELTADOR.Framework
{
	public delegate void MessageSentEventHandler(object sender, MessageEventArgs args);
}
