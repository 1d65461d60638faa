// Stand-in for the plant control program's window, which only runs on the plant's Windows machines. It
// registers itself with the user32 stand-in (user32.c) under the class name the MSR gateway looks for, keeps
// every telegram the gateway sends it, and sends telegrams back to the gateway's window by WM_COPYDATA.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PlantStubs
{
    public class PlantWindow : IDisposable
    {
        public const string ClassName = "S7_1413_WINDOW";
        const int WM_COPYDATA = 0x004a;

        struct CopyData
        {
            public int dwData;
            public int cbData;
            public IntPtr lpData;
        }

        delegate uint WindowProcedure(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        static extern void RegisterWindow(string className, IntPtr handle, WindowProcedure procedure);

        // Kept in a field so the delegate lives as long as the registration.
        readonly WindowProcedure procedure;
        IntPtr gatewayWindow;

        public readonly IntPtr Handle = new IntPtr(0x1413);

        /// <summary>Each telegram received: its BsId (dwData) and its text.</summary>
        public readonly List<KeyValuePair<int, string>> Received = new List<KeyValuePair<int, string>>();

        public PlantWindow()
        {
            procedure = WindowProc;
            RegisterWindow(ClassName, Handle, procedure);
        }

        uint WindowProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
        {
            if (msg != WM_COPYDATA)
                return 0;
            CopyData data = (CopyData)Marshal.PtrToStructure(lParam, typeof(CopyData));
            gatewayWindow = wParam;
            Received.Add(new KeyValuePair<int, string>(data.dwData, Marshal.PtrToStringAuto(data.lpData)));
            return 1;
        }

        /// <summary>Sends a telegram to the window the gateway named as wParam when it last sent one.</summary>
        public void SendTelegram(string telegram)
        {
            CopyData data = new CopyData();
            data.cbData = telegram.Length + 1;
            data.lpData = Marshal.StringToHGlobalAnsi(telegram);
            IntPtr lParam = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CopyData)));
            try
            {
                Marshal.StructureToPtr(data, lParam, false);
                Message message = Message.Create(gatewayWindow, WM_COPYDATA, Handle, lParam);
                Control.FromHandle(gatewayWindow).WindowTarget.OnMessage(ref message);
            }
            finally
            {
                Marshal.FreeHGlobal(lParam);
                Marshal.FreeHGlobal(data.lpData);
            }
        }

        public void Dispose()
        {
            RegisterWindow(ClassName, IntPtr.Zero, null);
        }
    }
}
