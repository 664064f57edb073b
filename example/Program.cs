// The start: a short console host that does the connection manager's part. It loads the plugin,
// prints every event as it comes, opens the device and runs one typed command a line (see README).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CyreZo;
using ZMInterface;

static class Program
{
	/// <summary>
	/// Shared by Main, Run and Status. One plugin serves the whole session, so the close and open
	/// commands reuse the same instance and its handlers.
	/// </summary>
	static readonly MurocPlugin plugin = new MurocPlugin();
	/// <summary>
	/// Holds the profiles built by the profile command, keyed by name, and a second definition
	/// under the same name replaces the first. The connect command only looks names up here, so a
	/// name must be defined first; otherwise the lookup throws and Main prints "cannot".
	/// </summary>
	static readonly Dictionary<string, WLANProfile> profiles = new Dictionary<string, WLANProfile>();

	static void Main()
	{
		// The handlers are attached before OpenDevice, so anything the plugin raises while opening
		// is printed as well. Each prints through Print as name, code, message and one value.
		plugin.DeviceInitialized += (type, code, message) => Print("DeviceInitialized", code, message, "");
		plugin.ConnectionStateChanged += (type, code, message) => Print("ConnectionStateChanged", code, message, "");
		plugin.NetworkStateChanged += (type, code, message, state) => Print("NetworkStateChanged", code, message, state);
		plugin.NetworkSelected += (type, code, message) => Print("NetworkSelected", code, message, "");
		// An autoscan can carry no list (null), which prints as "no list". Otherwise each network
		// shows as SSID and MAC, separated by commas.
		plugin.NetworksAutoScanned += (type, networks, code, message) =>
			Print("NetworksAutoScanned", code, message, networks == null ? "no list" : string.Join(", ", networks.Cast<WLANNetwork>().Select(n => n.SSID + " " + n.MACAddress)));
		// Events without a code or message pass 0 and "", so every line keeps the same four
		// fields.
		plugin.SignalStrengthChanged += (type, strength) => Print("SignalStrengthChanged", 0, "", strength);
		plugin.TrafficOccurred += (type, sent, received) => Print("TrafficOccurred", 0, "", "sent " + sent + ", received " + received);
		plugin.RadioStatusChanged += (type, on) => Print("RadioStatusChanged", 0, "", on ? "on" : "off");

		plugin.OpenDevice();
		// Reading stops at end of input or at a line that is "quit" after trimming. In both cases
		// the device is closed afterwards.
		for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit"; )
		{
			// Splitting on spaces and tabs with empty entries removed means a blank line gives no
			// words and is skipped. Extra spacing between arguments does not shift their positions
			// either.
			string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			// A failing command is caught here, so the session goes on. The selection exception is
			// caught ahead of the general one, which would otherwise take it, so its code gets
			// printed. Anything else prints "cannot": a missing argument, an unknown profile name,
			// or a word that is not an enum member.
			try
			{
				if (words.Length > 0)
					Run(words);
			}
			catch (NetworkSelectionException e)
			{
				Console.WriteLine("refused: " + e.Code + " " + e.Message);
			}
			catch (Exception e)
			{
				Console.WriteLine("cannot: " + e.Message);
			}
		}
		plugin.CloseDevice();
	}

	static void Print(string name, int code, string message, object value)
	{
		Console.WriteLine("event {0} {1} {2} {3}", name, code, message, value);
	}

	static void Run(string[] words)
	{
		// Commands are matched exactly and case-sensitively on the first word. The remaining words
		// are arguments read by position.
		switch (words[0])
		{
			case "scan":
				// A null scan result, as with the radio off, becomes an empty array, so nothing is
				// printed.
				foreach (Network network in plugin.ScanForNetworks() ?? new Network[0])
					Console.WriteLine(Describe(network));
				break;
			case "status":
				Status();
				break;
			case "profile":
				Define(words);
				break;
			case "connect":
				// Each word after "connect" is a profile name. Exactly one name goes to the
				// single-profile Connect. None or several go to the array overload, which also
				// reports which profile succeeded; connected.Name is read only when that call
				// returned true.
				WLANProfile[] chosen = words.Skip(1).Select(name => profiles[name]).ToArray();
				if (chosen.Length == 1)
					Console.WriteLine("connected: " + plugin.Connect(chosen[0]));
				else
				{
					Profile connected;
					bool done = plugin.Connect(chosen, out connected);
					Console.WriteLine("connected: " + done + (done ? " with " + connected.Name : ""));
				}
				break;
			case "disconnect":
				Console.WriteLine("disconnected: " + plugin.Disconnect());
				break;
			case "abort":
				Console.WriteLine("aborted: " + plugin.AbortConnection());
				break;
			case "radio":
				// Any word other than "on" switches the radio off. The state is then read back, so
				// the line shows what the plugin reports, not what was asked.
				plugin.Enabled = words[1] == "on";
				Console.WriteLine("radio: " + (plugin.Enabled ? "on" : "off"));
				break;
			case "import":
				// A null import becomes an empty list. Each profile prints its name, SSID,
				// authentication, cipher, key index and key, and the 802.1X flag and type. It ends
				// with either "DHCP" or the static address.
				foreach (WLANProfile p in plugin.ImportProfiles() ?? new Profile[0])
					Console.WriteLine("{0}: {1} {2} {3} key {4} {5} 802.1X {6} {7}, ip {8}", p.Name, p.GeneralInformation.SSID,
						p.SecurityInformation.NetworkAuthentication, p.SecurityInformation.DataEncryption, p.EncryptionInformation.KeyIndex,
						p.EncryptionInformation.Key, p.SecurityInformation.Is8021xEnabled, p.SecurityInformation.AuthenticationType,
						p.GeneralInformation.TCPIPInformation.IPInformation.DHCPEnabled ? "DHCP" : p.GeneralInformation.TCPIPInformation.IPInformation.IPAddress);
				break;
			case "hibernate":
				// The flag is set first because SetHibernateStandByVariables acts on it. With the
				// flag set, the plugin drops the selected network and the active state goes to
				// Unavailable.
				plugin.IsCallFromHibernate = true;
				Console.WriteLine("hibernation variables set: " + plugin.SetHibernateStandByVariables());
				break;
			case "select":
				// Asks the plugin to select the network it already has. A refusal arrives as
				// NetworkSelectionException and Main prints it with its code.
				plugin.SelectNetwork(plugin.Selected);
				break;
			case "format":
				// For example, "000cf1aabbcc" prints as "00:0C:F1:AA:BB:CC".
				Console.WriteLine(plugin.formatMACAddress(words[1]));
				break;
			case "wait":
				// Blocks input for the given seconds, fractions allowed, so events the plugin
				// raises meanwhile are printed with no command in between.
				Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[1])));
				break;
			case "close":
				Console.WriteLine("closed: " + plugin.CloseDevice());
				break;
			case "open":
				Console.WriteLine("opened: " + plugin.OpenDevice());
				break;
			default:
				Console.WriteLine("unknown command: " + words[0]);
				break;
		}
	}

	static string Describe(Network network)
	{
		WLANNetwork n = (WLANNetwork)network;
		// Keeps each band the network reports as supported and joins their names, so a network
		// supporting b and g prints "802.11bg".
		string bands = string.Concat(Enum.GetValues(typeof(WLANNetworkType)).Cast<WLANNetworkType>().Where(n.SupportedNetworks.isSupported));
		return string.Format("'{0}' {1} channel {2} {3} 802.11{4} {5} {6} secured {7} {8}", n.SSID, n.MACAddress, n.Channel,
			n.SignalStrength, bands, n.AuthenticationMode, n.DataEncryption, n.IsSecured, n.State);
	}

	static void Status()
	{
		// Device is null until an adapter is found, and "as" also turns any other device type into
		// null, so both cases print "no adapter".
		CCXNetworkAdapter device = plugin.Device as CCXNetworkAdapter;
		if (device == null)
			Console.WriteLine("no adapter");
		else
			Console.WriteLine("adapter {0} '{1}' MAC {2} driver {3} power {4} mW of {5} CCX {6}", device.Name, device.DescriptiveName,
				device.MACAddress, device.Driver, device.CurrentPower, device.AvailablePowerLevels, device.CCXVersion);
		Console.WriteLine("selected: " + (plugin.Selected == null ? "none" : Describe(plugin.Selected)));
		Console.WriteLine("state {0}, IP '{1}', radio {2}, selection {3}, LAN operational {4}", plugin.ActiveState,
			plugin.ConnectInfo.IPAddress, plugin.Enabled ? "on" : "off", plugin.ModeOfSelection, plugin.LANOperational);
	}

	static T Parse<T>(string name)
	{
		// Enum.Parse is case-sensitive and throws on an unknown name, so arguments must match
		// member names exactly, for example "WPAPSK" or "MsChapV2Tunnel".
		return (T)Enum.Parse(typeof(T), name);
	}

	// profile <name> <ssid> <WLANAuthMode> <WLANDataEncr> [key=K] [index=0-3] [keytype=..] [size=..]
	//         [eap=WLANAuthType user=U password=P domain=D tunnel=Dot1xTunnelProtocol roaming=R] [windows]
	static void Define(string[] words)
	{
		// The first five words are required: command, name, SSID, authentication and cipher. With
		// fewer, indexing throws and Main prints "cannot".
		WLANProfile profile = new WLANProfile { Name = words[1] };
		profile.GeneralInformation.SSID = words[2];
		profile.SecurityInformation.NetworkAuthentication = Parse<WLANAuthMode>(words[3]);
		profile.SecurityInformation.DataEncryption = Parse<WLANDataEncr>(words[4]);
		// Only words containing "=" count as options. The option name is what comes before the
		// first "=" and the value is everything after it, so "key=a=b" gives the key "a=b". A
		// repeated option makes ToDictionary throw, and then the profile is not stored.
		Dictionary<string, string> options = words.Skip(5).Where(w => w.Contains('=')).ToDictionary(w => w.Split('=')[0], w => w.Substring(w.IndexOf('=') + 1));
		string value;
		WLANEncryptionInformation encryption = profile.EncryptionInformation;
		// ASCII is the key type unless keytype= overrides it.
		encryption.KeyType = WLANKeyType.ASCII;
		if (options.TryGetValue("key", out value))
			encryption.Key = value;
		if (options.TryGetValue("index", out value))
			encryption.KeyIndex = (WLANKeyIndex)int.Parse(value);
		if (options.TryGetValue("keytype", out value))
			encryption.KeyType = Parse<WLANKeyType>(value);
		if (options.TryGetValue("size", out value))
			encryption.KeySize = Parse<WLANKeySize>(value);
		if (options.TryGetValue("eap", out value))
		{
			WLANAuthType type = Parse<WLANAuthType>(value);
			// Each known type gets its own details class. Manual, or any other type, gets the
			// plain base class, which still carries the user credentials.
			WLANAuthentication details = type == WLANAuthType.MD5 ? new WLANAuthenticationMD5() : type == WLANAuthType.LEAP ? new WLANAuthenticationLEAP()
				: type == WLANAuthType.TLS ? new WLANAuthenticationTLS() : type == WLANAuthType.TTLS ? new WLANAuthenticationTTLS()
				: type == WLANAuthType.PEAP ? new WLANAuthenticationPEAP() : type == WLANAuthType.EAPSIM ? new WLANAuthenticationEAPSIM()
				: type == WLANAuthType.EAPFAST ? new WLANAuthenticationEAPFAST() : new WLANAuthentication();
			profile.SecurityInformation.Is8021xEnabled = true;
			profile.SecurityInformation.AuthenticationType = type;
			profile.SecurityInformation.AuthenticationDetails = details;
			if (options.TryGetValue("user", out value))
				details.UserCredentials.UserName = value;
			if (options.TryGetValue("password", out value))
				details.UserCredentials.Password = value;
			if (options.TryGetValue("domain", out value))
				details.UserCredentials.Domain = value;
			// For EAP-SIM, the user= value also becomes the user identity.
			if (details is WLANAuthenticationEAPSIM && options.TryGetValue("user", out value))
				((WLANAuthenticationEAPSIM)details).UserIdentity = value;
			if (details is WLANAuthenticationTTLS && options.TryGetValue("tunnel", out value))
				((WLANAuthenticationTTLS)details).TunnelAuthentication = Parse<Dot1xTunnelProtocol>(value);
			if (details is WLANAuthenticationTTLS && options.TryGetValue("roaming", out value))
				((WLANAuthenticationTTLS)details).RoamingUser = value;
		}
		// The bare word "windows" anywhere on the line attaches a ProfileExtension1 that asks for
		// Windows authentication.
		if (words.Contains("windows"))
			profile.Extension = new ProfileExtension1 { IsWindowsAuthEnabled = true };
		// A profile stored here is used only by a later connect command.
		profiles[profile.Name] = profile;
		Console.WriteLine("profile " + profile.Name + " defined");
	}
}
