namespace Siemens.WELTADOR.Framework
{
	/// <summary>
	/// Zusammenfassung für IGateway.
	/// </summary>
	public partial interface IGateway
	{
		/// <summary>
		/// Provide the capability to write program status to external system.
		/// </summary>
		/// <remarks>
		/// Could be used to exchange externally defined states (e. g. OFF, STARTUP, RUN, FAULT) or
		/// status information specific to installations like barcode readers. 
		/// Status values; MiAbstract starts both at 1, and AbstractGateway always reports 0.
		/// </remarks>
		int StatusExtern
		{
			get;
			set;
		}

		/// <summary>
		/// Get program status from external system
		/// </summary>
		/// <remarks>
		/// Could be used to exchange externally defined states (e. g. OFF, STARTUP, RUN, FAULT) or
		/// status information specific to installations like barcode readers.
		/// </remarks>
		int StatusPartner
		{
			get;
			set;
		}

		/// <summary>
		/// Close the connection between gateway and external system.
		/// </summary>
		void Close ();
	}
}
