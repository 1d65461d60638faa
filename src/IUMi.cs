namespace Siemens.WELTADOR.Framework
{
	/// <summary>
	/// Interface der MI-Gateways (MiAbstract); es umfasst genau die Member von IGateway.
	/// </summary>
	public interface IUMi : IGateway
	{
	}
}
