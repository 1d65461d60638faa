using System;
using System.Runtime.InteropServices;

namespace Siemens.WELTADOR.Framework.Gateways.Msr32
{
	/// <summary>
	/// Wraps the user32 calls used to find the plant control window and pass telegrams to it.
	/// </summary>
	public class UnManagedMsrMethods
	{
		private const int BSDatFlusNameLen_c = 64;
		private const int CPUNameLen_c = 40;

		// MS-Windows.
		[DllImport("user32.dll", EntryPoint = "SendMessage")]
		internal static extern uint SendMessage(
			IntPtr hWnd,      // handle of destination window
			uint msg,			// message to send
			IntPtr wParam,    // first message parameter
			ref Msr32Client.CopyData copyData   // second message parameter
			);

		// MS-Windows.
		[DllImport("user32.dll", EntryPoint = "SendMessage")]
		internal static extern uint SendMessage(
			IntPtr hWnd,      // handle of destination window
			uint msg,			// message to send
			IntPtr wParam,    // first message parameter
			IntPtr lParam		 // second message parameter
			);

		/// <summary>
		/// Passing null as the window name matches on the class name alone.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "FindWindow")]
		internal static extern IntPtr FindWindow(string strClassName, string strWindowName);

	}
}
