namespace Siemens.WELTADOR.Framework
{
	/// <summary>
	/// Zusammenfassung für IGateway.
	/// </summary>
	public partial interface IGateway
	{
		/// <summary>
		/// Status values; MiAbstract starts both at 1, and AbstractGateway always reports 0.
		/// </summary>
		int StatusExtern
		{
			get;
			set;
		}

		int StatusPartner
		{
			get;
			set;
		}

		void Close ();
	}
}
