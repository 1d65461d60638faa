/*
 * Identifies a client by machine name, user name and client kind, and is marked serializable. The
 * constructors chain, so the parameterless forms take the current process's machine and user name
 * from Environment. A kind that is not passed stays at the enum's default value. Equals and
 * GetHashCode both use all three fields, so equal instances hash alike.
 */
using System;

namespace Siemens.WELTADOR.Framework
{
	/// <summary>
	/// Zusammenfassung für ClientInformation.
	/// </summary>
	[Serializable]
	public class ClientInformation
	{
		private string strMachineName;
		private string strUserName;
		private ClientType clientKind;

		public ClientInformation ()
			:
			this (Environment.MachineName, Environment.UserName)
		{}

		public ClientInformation (string machineName, string userName)
		{
			this.strMachineName = machineName;
			this.strUserName    = userName;
		}

		public ClientInformation (string machineName, string userName, ClientType clientKind)
			:
			this (machineName, userName)
		{
			this.clientKind = clientKind;
		}

		public ClientInformation (ClientType clientKind)
			:
			this ()
		{
			this.clientKind = clientKind;
		}

		#region <properties>


		public string MachineName
		{
			get
			{
				return this.strMachineName;
			}
		}

	
		public string UserName
		{
			get
			{
				return this.strUserName;
			}
		}

		/// <summary>
		/// This is the only mutable value, so changing it on an instance held in a hash-based
		/// collection changes that instance's hash code.
		/// </summary>
		public ClientType CllentKind
		{
			get
			{
				return this.clientKind;
			}

			set
			{
				this.clientKind = value;
			}
		}
		#endregion

		#region <methods>

		public override bool Equals(object obj)
		{
			ClientInformation   ci = obj as ClientInformation;

			if (ci != null)
			{
				return 
					ci.strMachineName == this.MachineName &&
					ci.strUserName    == this.strUserName &&
					ci.clientKind     == this.clientKind;
			}
			else
				return false;
		}

		public override int GetHashCode()
		{
			return 
				this.strMachineName.GetHashCode () ^
				this.strUserName.GetHashCode ()    ^
				this.clientKind.GetHashCode ();
		}
		#endregion

	}
}
