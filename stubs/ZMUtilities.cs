// Replacement of the host SDK's utilities (namespace ZMUtilities): logging, this machine's network
// settings, and a stand-in for the Windows zero-config service that works through the driver's
// stand-in (CTW001P.c). Not the maker's code.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using ZMInterface;

namespace ZMUtilities
{
	public enum LogInfoLevel { Debug, Info }

	/// <summary>
	/// Writes each entry with its time, level and source to standard error.
	/// </summary>
	public class BugsHandler
	{
		public static readonly BugsHandler Instance = new BugsHandler();

		private BugsHandler() { }

		public void Log(Exception exception) { Log(exception, ""); }

		public void Log(Exception exception, string source) { Write("Error", exception.ToString(), source); }

		public void Log(LogInfoLevel level, string message) { Log(level, message, ""); }

		public void Log(LogInfoLevel level, string message, string source) { Write(level.ToString(), message, source); }

		public void TraceMessage(string message) { Write("Trace", message, ""); }

		private static void Write(string level, string message, string source)
		{
			Console.Error.WriteLine("{0:HH:mm:ss.fff} {1} [{2}] {3}", DateTime.Now, level, source, message);
		}
	}

	public static class DevicesUtil
	{
		/// <summary>
		/// The driver's stand-in answers whether it has an adapter of that class GUID, and gives
		/// the BSSID of the access point that the adapter is associated with ("" when none).
		/// </summary>
		[DllImport("CTW001P.dll")]
		internal static extern bool StandInAdapterBssid(string classGuid, StringBuilder bssid, int size);

		/// <summary>
		/// True when an interface other than loopback is up and has a gateway.
		/// </summary>
		public static bool isInternetConnected()
		{
			return NetworkInterface.GetAllNetworkInterfaces().Any(n =>
				n.OperationalStatus == OperationalStatus.Up &&
				n.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
				n.GetIPProperties().GatewayAddresses.Count > 0);
		}

		/// <summary>
		/// The first IPv4 address, the gateway and the DHCP flag of the interface of that name;
		/// "" and false when there is no such interface.
		/// </summary>
		public static void getDHCPData(string adapterName, out bool dhcpEnabled, out string gateway, out string ipAddress)
		{
			dhcpEnabled = false;
			gateway = ipAddress = "";
			NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n => n.Name == adapterName);
			if (nic == null)
				return;
			IPInterfaceProperties properties = nic.GetIPProperties();
			ipAddress = properties.UnicastAddresses.Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
				.Select(a => a.Address.ToString()).FirstOrDefault() ?? "";
			gateway = properties.GatewayAddresses.Select(g => g.Address.ToString()).FirstOrDefault() ?? "";
			try
			{
				dhcpEnabled = properties.GetIPv4Properties().IsDhcpEnabled;
			}
			catch (NetworkInformationException)
			{
			}
		}

		public static string getAPMacAddress(string classGuid)
		{
			StringBuilder bssid = new StringBuilder(32);
			StandInAdapterBssid(classGuid, bssid, bssid.Capacity);
			return bssid.ToString();
		}
	}

	/// <summary>
	/// Stands in for the Windows zero-config service: it keeps one profile for the adapter and,
	/// once started, associates the adapter by the profile's SSID and key.
	/// </summary>
	public static class ZeroConfigSettings
	{
		private static string ssid;
		private static string key;

		[DllImport("CTW001P.dll")]
		private static extern bool StandInAssociate(string ssid, string secret);

		public static bool CreateZCProfile(string classGuid, string ssid, WLANAuthMode authentication, WLANDataEncr encryption,
			string key, int keyIndex, bool is8021xEnabled, int mode, int eapType)
		{
			if (string.IsNullOrEmpty(ssid) || !DevicesUtil.StandInAdapterBssid(classGuid, new StringBuilder(32), 32))
				return false;
			ZeroConfigSettings.ssid = ssid;
			ZeroConfigSettings.key = key;
			return true;
		}

		public static bool StartService(string serviceName)
		{
			return ssid != null && StandInAssociate(ssid, key);
		}

		public static bool StopService(string serviceName)
		{
			return true;
		}
	}
}
