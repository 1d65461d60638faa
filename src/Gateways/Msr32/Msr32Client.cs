/*
 * Gateway that exchanges text telegrams with another local window, found by its class name,
 * through WM_COPYDATA messages. Open looks up that window, sets the connection state and fills a
 * table of message names and ids from the stream2Xml configuration. Send maps a message name to
 * its id and copies the text to the target window in one synchronous call. Incoming data comes
 * through a hidden form: the client counts it, logs it, parses it to XML and raises
 * MessageReceived. Open must run before Send or GetMessageNames, because both walk the table that
 * Open builds.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using Siemens.WELTADOR.Framework.Logging;

namespace Siemens.WELTADOR.Framework.Gateways.Msr32
{
	public class Msr32Client : AbstractGateway, IDisposable
	{
		/// <summary>
		/// One entry per MsrConfigData node in the configuration; Send looks entries up by bsName.
		/// </summary>
		struct AkzMember
		{
			public int bsid;
			public string bsName;
			public UInt16 Akz;
			public string CPUName;
		}

		/// <summary>
		/// Fields follow the Win32 COPYDATASTRUCT order, because the struct is passed by reference
		/// as the lParam of WM_COPYDATA and is read back by pointer in the hidden window.
		/// </summary>
		internal struct CopyData
		{
			public int dwData;
			public int cbData;
			public IntPtr lpData;
		}

		private static readonly log4net.ILog infoLog = log4net.LogManager.GetLogger("MsrLogger");
		
		private IntPtr hTargetWnd;
		private IntPtr hMainWnd;
		private Msr32ClientHiddenWindow hiddenWindow;
		private AkzMember[] akzMemberList;
		private const string strTargetWndClassName = "S7_1413_WINDOW";

		private const uint WM_USER     = 0x00000400;
		private const uint WM_SEND     = WM_USER+103;
		private const uint WM_COPYDATA = 0x004a; 
		private CM100Logger logger;

		public Msr32Client(XmlDocument xdGatewayConfig, XmlDocument xdStream2XmlConfig) : 
			base(xdGatewayConfig, xdStream2XmlConfig)
		{
			hiddenWindow = new Msr32ClientHiddenWindow();
			hiddenWindow.MessageReceived += new Msr32ClientHiddenWindow.HiddenWindowMessageReceivedEventHandler(hiddenWindow_MessageReceived);
			// Reading Handle makes WinForms create the window, so it can receive messages before
			// Open is called; it is also sent as wParam so the target knows the sender.
			hMainWnd = hiddenWindow.Handle;
			logger = new CM100Logger("Msr32Client");
		}

		private void hiddenWindow_MessageReceived(object sender, Msr32ClientHiddenWindow.HiddenWindowMessageReceivedEventArgs args)
		{
			if (args.Message == null || args.Message == String.Empty)
				return;
			// The counters go up before logging and parsing, so messages that are later dropped
			// still count.
			iReceivedMessages++;
			iReceivedBytes += stream2Xml.String2ByteArray(args.Message).Length;
			
			try
			{
				logger.Info(args.Message);
			}
			catch
			{
				// If logging throws, the message is dropped and no event is raised.
				return;
			}

			MessageEventArgs eventArgs;
			try
			{
				XmlDocument document = stream2Xml.ParseMessage(strSystemName, args.Message);
				// A parse result with no child elements under its root is discarded, while a parse
				// exception still raises the event, with only the raw text in its arguments.
				if (document.DocumentElement.ChildNodes.Count == 0)
					return;
				eventArgs = new MessageEventArgs(strSystemName, args.Message, document);
			}
			catch 
			{
				eventArgs = new MessageEventArgs(strSystemName, args.Message);
			}
			if (MessageReceived != null)
				MessageReceived(this, eventArgs);
		}

		public override event MessageReceivedEventHandler MessageReceived;
		public override event ConnectionStateChangedEventHandler ConnectionStateChanged;

		#region Overrides

		public override void Open()
		{
			// A zero handle means no window of that class exists yet; send then does nothing.
			hTargetWnd = UnManagedMsrMethods.FindWindow(strTargetWndClassName, null);
			if (hTargetWnd.Equals(IntPtr.Zero))
				this.isConnectionOpen = false;
			else
				this.isConnectionOpen = true;

			// The table is loaded whether or not the target window was found.
			readAkzMembers();

			if (ConnectionStateChanged != null)
				ConnectionStateChanged(this, new ConnectionStateChangedEventArgs(isConnectionOpen));
		}

		public override void Dispose()
		{
			hiddenWindow.Dispose();
		}

		public StringCollection GetMessageNames()
		{
			StringCollection sc = new StringCollection();
			foreach (AkzMember akzMember in akzMemberList)
			{
				sc.Add(akzMember.bsName);
			}
			return sc;
		}

		private void readAkzMembers()
		{
			string xPath = "MessageList/Message/MsrConfigData";
			XmlElement rootElement = stream2Xml.ConfigData.DocumentElement;
			XmlNodeList nodes = rootElement.SelectNodes(xPath);

			// The array is sized to the node count; a node's entry keeps default values for any
			// child element it lacks. Convert throws on non-numeric BsId or AkzName text.
			akzMemberList = new AkzMember[nodes.Count];
			int i = 0;

			string strValue;
			foreach (XmlNode node in nodes)
			{
				foreach (XmlNode childNode in node.ChildNodes)
				{
					strValue = childNode.InnerText;
						switch (childNode.Name)
						{
							case "BsId": 
								akzMemberList[i].bsid = Convert.ToInt32(strValue);
								break;
							case "BsName": 
								// The literal text "NULL" stands for a message with no name, which
								// is stored as an empty string.
								if (strValue == "NULL")
									akzMemberList[i].bsName = String.Empty;
								else
									akzMemberList[i].bsName = strValue;
								break;
							case "AkzName":
								akzMemberList[i].Akz = Convert.ToUInt16(strValue);
								break;
							case "CpuName":
								akzMemberList[i].CPUName = strValue;
								break;
						}
				}
				++i;
			}
		}

		public override void Send(string strMessageName, string strMessage)
		{
			int nAKZ = 0;

			// There is no break, so the last matching entry wins. With no match, bsid 0 is sent.
			// The value sent is bsid, not the Akz field.
			foreach (AkzMember akzMember in akzMemberList)
			{
				if (akzMember.bsName == strMessageName)
				{
					nAKZ = akzMember.bsid;
				}
			}

			logger.Info(String.Format("Zum MSR System gesendet: {0}", strMessage));
			send(nAKZ, strMessage);
		}
		#endregion

		private void send(int bsID, string Teledaten)
		{
			if (!hTargetWnd.Equals(IntPtr.Zero))
			{
				CopyData copyData = new CopyData();
				copyData.dwData = bsID;
				string strData = Teledaten;
				// The byte count covers the string plus one terminator character, e.g. "ABC" with
				// 2-byte characters gives (3+1)*2 = 8.
				copyData.cbData = (strData.Length + 1)*Marshal.SystemDefaultCharSize;
				// These extra zero characters are allocated but not counted in cbData.
				strData += "\0\0\0\0";
				copyData.lpData = Marshal.StringToHGlobalAuto(strData);

				try
				{
					// SendMessage returns only after the target has handled the message, so
					// freeing the buffer afterwards in finally is in the right order.
					UInt32 res = UnManagedMsrMethods.SendMessage(
						hTargetWnd,
						WM_COPYDATA,
						this.hMainWnd,
						ref copyData);
					logger.Info (res);
					iSentMessages++;
					iSentBytes += stream2Xml.String2ByteArray(Teledaten).Length;
				}
				finally
				{
					Marshal.FreeHGlobal(copyData.lpData);
				}
			}
		}

	}


}
