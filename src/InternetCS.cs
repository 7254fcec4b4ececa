/*
 * Asks the Windows WinINet API whether the machine has an internet connection, discarding the
 * description flags.
 */
using System.Runtime.InteropServices;

namespace IxneFen.Classes {
	public class InternetCS {
		[DllImport("wininet.dll")]
		private static extern bool InternetGetConnectedState(out int Description, int ReservedValue);

		public static bool IsConnectedToInternet() {
			int Desc;
			return InternetGetConnectedState(out Desc, 0);
		}
	}

}
