using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Siemens.WELTADOR.Framework.Gateways.Msr32
{
	/// <summary>
	/// Form whose window handle is the receiving endpoint for WM_COPYDATA. WndProc catches that
	/// message, copies the COPYDATASTRUCT from lParam, reads lpData as a null-terminated ANSI
	/// string and raises MessageReceived with it. Msr32Client subscribes to this event and turns
	/// the text into gateway events. The data behind lParam is only valid while the message is
	/// being handled, so the string is copied out right away.
	/// </summary>
	public class Msr32ClientHiddenWindow : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;

		public Msr32ClientHiddenWindow()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// Msr32ClientHiddenWindow
			// 
			this.ClientSize = new System.Drawing.Size(284, 261);
			this.Name = "Msr32ClientHiddenWindow";
			this.Text = "Msr32ClientHiddenWindow";
			this.TopMost = true;
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Carries the received text to subscribers; it cannot be changed after construction.
		/// </summary>
		public class HiddenWindowMessageReceivedEventArgs : EventArgs
		{
			string strMessage;

			public HiddenWindowMessageReceivedEventArgs(string strMessage)
			{
				this.strMessage = strMessage;
			}

			public string Message
			{
				get { return this.strMessage; }
			}
		}

		public delegate void HiddenWindowMessageReceivedEventHandler(object sender, HiddenWindowMessageReceivedEventArgs args);
		public event HiddenWindowMessageReceivedEventHandler MessageReceived;

		/// <summary>
		/// Dereferencing the pointer copies the struct by value, so the result does not depend on
		/// the sender's memory once this returns.
		/// </summary>
		private unsafe Msr32Client.CopyData GetCopyData(IntPtr lParam)
		{
			Msr32Client.CopyData* copyData = (Msr32Client.CopyData*)lParam.ToPointer();
			return *copyData;
		}

		/// <summary>
		/// Only WM_COPYDATA is handled here and it is not passed on; all other messages go to the
		/// form's own processing.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			const int WM_COPYDATA = 0x004a;
			Msr32Client.CopyData copyData;

			switch (m.Msg)
			{
				case (WM_COPYDATA):
					copyData = GetCopyData(m.LParam);
					// Reading stops at the first zero byte, so the text ends there even when
					// cbData is larger.
					string message = Marshal.PtrToStringAnsi(copyData.lpData);
					MessageReceived(this, new HiddenWindowMessageReceivedEventArgs(message));
					break;
				default:
					base.WndProc(ref m);
					break;
			}
		}

	}
}
