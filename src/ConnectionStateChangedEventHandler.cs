/*
 * Defines the handler signature receiving a sender and connection-state arguments.
 */
namespace Siemens.WELTADOR.Framework
{
	public delegate void ConnectionStateChangedEventHandler(object sender, ConnectionStateChangedEventArgs args);
}
