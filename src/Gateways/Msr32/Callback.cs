/*
 * Declares three delegate types for protocol, error and receive callbacks; two of them take a byte
 * buffer with a 16-bit length.
 */
using System;

namespace Siemens.WELTADOR.Framework.Gateways.Msr32
{
	public delegate int MsrProtocollCallBack(string dateiPfad, byte[] daten, UInt16 datenLen);
	public delegate int MsrErrorCallBack (int ErrNum, string szCpuName);
	public delegate int MsrReceiveCallBack(byte[] teledaten, UInt16 teledatenLen, string fromCpu);
}
