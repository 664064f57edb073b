/*
 * Runs MurocPlugin against the CTW001P driver, which reads a text file of adapter, access point,
 * switch and stored-profile lines. Each test writes that file, opens the device, calls the plugin
 * as a host would, and checks return values, properties and the events that the constructor's
 * handlers record. Events also come from the plugin's background polling, so checks on them wait
 * through WaitFor instead of looking once. Rewriting the file mid-test is how a test changes what
 * the poller sees next. xUnit makes a new instance for every test, so each gets its own file and
 * plugin, closed and deleted in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CyreZo;
using Xunit;
using ZMInterface;

// The driver's stand-in keeps its state in the process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives MurocPlugin as the host does, over the driver's stand-in and an air file of each test's own.
/// </summary>
public class MurocPluginTests : IDisposable
{
	/// <summary>
	/// One adapter line plus its power and CCX lines. OpenDeviceReadsTheAdapter pins down the field
	/// each part becomes, such as the name lo and the driver 9.0.4.39.
	/// </summary>
	const string Adapter = "adapter lo 00:0C:F1:AA:BB:CC {4D36E972-E325} 9.0.4.39 Test Wireless 2200BG\npower 15 0 5 10 15 20\nccx 1.2.3\n";
	/// <summary>
	/// An access point line holds the SSID, MAC, channel, signal and band, then two numbers the
	/// plugin maps to authentication and cipher, then an optional key and an optional hidden flag.
	/// The scan test ties these down: -45 gives ReallyStrong, Home's "4 4" gives WPAPSK with TKIP,
	/// and Office's hidden flag leaves its SSID empty.
	/// </summary>
	const string Cafe = "ap Cafe 00:11:22:33:44:01 6 -45 g 1 1\n";
	const string Home = "ap Home 00:11:22:33:44:02 11 -65 b 4 4 key=secret123\n";
	const string Office = "ap Office 00:11:22:33:44:03 36 -85 a 6 16 key=officekey hidden\n";
	/// <summary>
	/// Twenty-six hex digits make 13 bytes, or 104 bits, which matches the Size104bit that
	/// WepProfile sets.
	/// </summary>
	const string WepKey = "0A1B2C3D4E5F60718293A4B5C6";
	const string Lab = "ap Lab 00:11:22:33:44:04 1 -55 g 2 32 key=" + WepKey + "\n";
	const string Corp = "ap Corp 00:11:22:33:44:05 149 -75 a 3 4 key=p4ss\n";

	/// <summary>
	/// One recorded event. Value holds whatever each handler chose to keep, such as the state, the
	/// scanned array or the radio flag.
	/// </summary>
	class Seen
	{
		public string Name;
		public int Code;
		public object Value;
	}

	/// <summary>
	/// Each instance gets a fresh empty temporary file, so no test sees another's air.
	/// </summary>
	readonly string air = Path.GetTempFileName();
	readonly List<Seen> seen = new List<Seen>();
	readonly MurocPlugin plugin = new MurocPlugin();

	public MurocPluginTests()
	{
		// The driver finds this test's air file through this variable. Being process-wide, the
		// variable points at whichever instance was built last.
		Environment.SetEnvironmentVariable("CTW001P_AIR", air);
		plugin.DeviceInitialized += (t, code, m) => Record("DeviceInitialized", code, m);
		plugin.ConnectionStateChanged += (t, code, m) => Record("ConnectionStateChanged", code, m);
		// NetworkStateChanged keeps the state rather than the message. NetworksAutoScanned keeps
		// the array, which may be null. TrafficOccurred keeps only the sum of both counts, since
		// tests only check that it arrived.
		plugin.NetworkStateChanged += (t, code, m, state) => Record("NetworkStateChanged", code, state);
		plugin.NetworksAutoScanned += (t, networks, code, m) => Record("NetworksAutoScanned", code, networks);
		plugin.SignalStrengthChanged += (t, strength) => Record("SignalStrengthChanged", 0, strength);
		plugin.TrafficOccurred += (t, sent, received) => Record("TrafficOccurred", 0, sent + received);
		plugin.RadioStatusChanged += (t, on) => Record("RadioStatusChanged", 0, on);
	}

	public void Dispose()
	{
		plugin.CloseDevice();
		File.Delete(air);
	}

	void Record(string name, int code, object value)
	{
		// Handlers may run on the plugin's polling thread while the test thread reads, so every
		// access to the list takes this lock.
		lock (seen)
			seen.Add(new Seen { Name = name, Code = code, Value = value });
	}

	/// <summary>
	/// Waits for an event of that name and code whose value matches, and gives its place in the
	/// order of events.
	/// </summary>
	int WaitFor(string name, int code, Func<object, bool> match = null, int seconds = 25)
	{
		// Polls every 100 ms until the deadline, 25 s by default, then throws TimeoutException to
		// fail the test. The search always starts from the first event, so an event seen earlier
		// still matches; tests therefore clear the list before waiting for a repeat. The returned
		// index lets a test compare which of two events came first.
		for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(100))
			lock (seen)
			{
				int at = seen.FindIndex(s => s.Name == name && s.Code == code && (match == null || match(s.Value)));
				if (at >= 0)
					return at;
			}
		throw new TimeoutException(name + " " + code);
	}

	/// <summary>
	/// Looks only at what has already arrived, without waiting, so a negative check says nothing
	/// about events still to come.
	/// </summary>
	bool Saw(string name, int code)
	{
		lock (seen)
			return seen.Any(s => s.Name == name && s.Code == code);
	}

	void Air(string text)
	{
		// Replacing the whole file changes what the driver reports from then on, and the poller
		// picks it up on its next round.
		File.WriteAllText(air, text);
	}

	void Open(string aps)
	{
		Air(Adapter + aps);
		Assert.True(plugin.OpenDevice());
	}

	/// <summary>
	/// Builds an open or pre-shared-key profile named after its SSID, with key type ASCII, since
	/// the key= values on the ap lines are plain text.
	/// </summary>
	static WLANProfile Profile(string ssid, WLANAuthMode authentication, WLANDataEncr encryption, string key)
	{
		WLANProfile profile = new WLANProfile { Name = ssid };
		profile.GeneralInformation.SSID = ssid;
		profile.SecurityInformation.NetworkAuthentication = authentication;
		profile.SecurityInformation.DataEncryption = encryption;
		profile.EncryptionInformation.Key = key;
		profile.EncryptionInformation.KeyType = WLANKeyType.ASCII;
		return profile;
	}

	/// <summary>
	/// Shared WEP with the hex key as a 104-bit binary key in slot 2, to match the Lab access
	/// point.
	/// </summary>
	static WLANProfile WepProfile()
	{
		WLANProfile profile = Profile("Lab", WLANAuthMode.Shared, WLANDataEncr.WEP, WepKey);
		profile.EncryptionInformation.KeyType = WLANKeyType.Binary;
		profile.EncryptionInformation.KeySize = WLANKeySize.Size104bit;
		profile.EncryptionInformation.KeyIndex = WLANKeyIndex.KeyIndex2;
		return profile;
	}

	/// <summary>
	/// An 802.1X profile for Corp: WPA with TKIP, no pre-shared key, user alice. Corp's line
	/// carries key=p4ss, so password p4ss connects and "wrong" is refused.
	/// </summary>
	static WLANProfile Dot1xProfile(WLANAuthType type, WLANAuthentication details, string password)
	{
		WLANProfile profile = Profile("Corp", WLANAuthMode.WPA, WLANDataEncr.TKIP, "");
		profile.SecurityInformation.Is8021xEnabled = true;
		profile.SecurityInformation.AuthenticationType = type;
		profile.SecurityInformation.AuthenticationDetails = details;
		details.UserCredentials.UserName = "alice";
		details.UserCredentials.Password = password;
		return profile;
	}

	[Fact]
	public void FormatMACAddressPutsAColonBetweenPairs()
	{
		Assert.Equal("00:0C:F1:AA:BB:CC", plugin.formatMACAddress("000cf1aabbcc"));
	}

	[Fact]
	public void SelectNetworkThrowsWithCode10401()
	{
		// Runs on a plugin that was never opened, and selection is still refused with code 10401.
		Assert.Equal(10401, Assert.Throws<NetworkSelectionException>(() => plugin.SelectNetwork(new WLANNetwork())).Code);
	}

	[Fact]
	public void OpenDeviceReadsTheAdapter()
	{
		Open(Cafe);
		// Waiting for 10004 first makes sure initialization has reported. Without an adapter this
		// event never comes, as the next test checks.
		WaitFor("DeviceInitialized", 10004);
		CCXNetworkAdapter device = (CCXNetworkAdapter)plugin.Device;
		Assert.Equal("lo", device.Name);
		Assert.Equal("Test Wireless 2200BG", device.DescriptiveName);
		Assert.Equal("00:0C:F1:AA:BB:CC", device.MACAddress);
		Assert.Equal("{4D36E972-E325}", device.ClassGUID);
		Assert.Equal("9.0.4.39", device.Driver);
		Assert.Equal("31.6", device.CurrentPower);
		Assert.Equal("1, 3.1, 10, 31.6, 100", device.AvailablePowerLevels);
		Assert.Equal("1.2.3", device.CCXVersion);
		Assert.True(device.SupportedNetworks.isSupported(NetworkType.WiFi));
		Assert.True(plugin.Enabled);
	}

	[Fact]
	public void OpenDeviceWithoutAnAdapterReports10002()
	{
		// The air has an access point but no adapter line, so opening fails.
		Air(Cafe);
		Assert.False(plugin.OpenDevice());
		WaitFor("DeviceInitialized", 10002);
		// Checked once 10002 has arrived, this shows the failed open has not also reported
		// success.
		Assert.False(Saw("DeviceInitialized", 10004));
	}

	[Fact]
	public void ScanMapsEveryFieldAndTheCipherRules()
	{
		// Six access points. Results come back in file order, so indexes 0 to 5 follow the lines
		// as written.
		Open(Cafe + Home + Office + "ap Mixed 00:11:22:33:44:06 3 -77 b 2 3\nap Ckip 00:11:22:33:44:07 4 -95 b 1 64\nap Wrap 00:11:22:33:44:08 5 -52 g 5 8\n");
		WLANNetwork[] networks = plugin.ScanForNetworks().Cast<WLANNetwork>().ToArray();
		Assert.Equal(6, networks.Length);

		WLANNetwork cafe = networks[0], home = networks[1], office = networks[2];
		Assert.Equal(new object[] { "Cafe", "00:11:22:33:44:01", 6, SignalStrengthType.ReallyStrong, WLANAuthMode.Open, WLANDataEncr.Disable, false },
			new object[] { cafe.SSID, cafe.MACAddress, cafe.Channel, cafe.SignalStrength, cafe.AuthenticationMode, cafe.DataEncryption, cafe.IsSecured });
		Assert.True(cafe.SupportedNetworks.isSupported(WLANNetworkType.g));
		Assert.Equal(new object[] { "Home", 11, SignalStrengthType.Moderate, WLANAuthMode.WPAPSK, WLANDataEncr.TKIP, true },
			new object[] { home.SSID, home.Channel, home.SignalStrength, home.AuthenticationMode, home.DataEncryption, home.IsSecured });
		Assert.True(home.SupportedNetworks.isSupported(WLANNetworkType.b));
		Assert.Equal(new object[] { "", "00:11:22:33:44:03", SignalStrengthType.ReallyWeak, WLANAuthMode.RSNA_PSK, WLANDataEncr.CCMP, true },
			new object[] { office.SSID, office.MACAddress, office.SignalStrength, office.AuthenticationMode, office.DataEncryption, office.IsSecured });
		Assert.True(office.SupportedNetworks.isSupported(WLANNetworkType.a));
		// Every scanned network is Available and in access-point mode.
		Assert.All(networks, n => Assert.Equal(NetworkStateType.Available, n.State));
		Assert.All(networks, n => Assert.Equal(WLANOpMode.AccessPoint, n.OperatingMode));

		// Encrypted, but bit 1 of the unicast level set: not secured; WEP comes before "none".
		Assert.Equal(new object[] { WLANAuthMode.Shared, WLANDataEncr.WEP, false, SignalStrengthType.Weak },
			new object[] { networks[3].AuthenticationMode, networks[3].DataEncryption, networks[3].IsSecured, networks[3].SignalStrength });
		Assert.Equal(new object[] { WLANDataEncr.WEP_COMP, true, SignalStrengthType.NoSignal },
			new object[] { networks[4].DataEncryption, networks[4].IsSecured, networks[4].SignalStrength });
		Assert.Equal(new object[] { WLANAuthMode.RSNA, WLANDataEncr.CCMP, SignalStrengthType.Strong },
			new object[] { networks[5].AuthenticationMode, networks[5].DataEncryption, networks[5].SignalStrength });
	}

	[Fact]
	public void PollerAutoscansWhileNotConnected()
	{
		Open(Cafe + Home);
		// One autoscan, 11002, carries no list, and an 11003 carries both networks.
		WaitFor("NetworksAutoScanned", 11002, n => n == null);
		WaitFor("NetworksAutoScanned", 11003, n => n != null && ((Network[])n).Length == 2);
	}

	[Fact]
	public void CloseDisconnectsAndAReopenedDevicePollsAgain()
	{
		Open(Cafe);
		Assert.True(plugin.Connect(Profile("Cafe", WLANAuthMode.Open, WLANDataEncr.Disable, "")));
		// Closing while connected reports a disconnect, 10204, and an 11003 autoscan with no list.
		Assert.True(plugin.CloseDevice());
		WaitFor("ConnectionStateChanged", 10204);
		WaitFor("NetworksAutoScanned", 11003, n => n == null);

		// Cleared so the waits below can only match events from after the reopen, because WaitFor
		// always searches from the start.
		lock (seen)
			seen.Clear();
		Assert.True(plugin.OpenDevice());
		WaitFor("DeviceInitialized", 10004);
		WaitFor("NetworksAutoScanned", 11003, n => n != null && ((WLANNetwork)((Network[])n)[0]).SSID == "Cafe");
	}

	[Fact]
	public void ConnectWithAPreSharedKeyThenThePollerAuthenticates()
	{
		Open(Home);
		Assert.True(plugin.Connect(Profile("Home", WLANAuthMode.WPAPSK, WLANDataEncr.TKIP, "secret123")));
		// The connect itself reports 10209 and then network state 10602, and sets Selected. The
		// 10202, the IP and Authenticated follow from polling.
		WaitFor("ConnectionStateChanged", 10209);
		WaitFor("NetworkStateChanged", 10602);
		WLANNetwork selected = (WLANNetwork)plugin.Selected;
		Assert.Equal("Home", selected.SSID);
		Assert.Equal("00:11:22:33:44:02", selected.MACAddress);

		WaitFor("ConnectionStateChanged", 10202);
		// The adapter's name in the air file is lo, and the address expected is the loopback one.
		Assert.Equal("127.0.0.1", plugin.ConnectInfo.IPAddress);
		Assert.Equal(NetworkStateType.Authenticated, plugin.ActiveState);
		// Moderate is what Home's -65 maps to in the scan test.
		WaitFor("SignalStrengthChanged", 0, s => (SignalStrengthType)s == SignalStrengthType.Moderate);
		WaitFor("TrafficOccurred", 0);
	}

	[Fact]
	public void ConnectWithAWrongKeyFails()
	{
		Open(Home);
		Assert.False(plugin.Connect(Profile("Home", WLANAuthMode.WPAPSK, WLANDataEncr.TKIP, "guess")));
		WaitFor("ConnectionStateChanged", 10204);
		// A refused connect leaves no selected network.
		Assert.Null(plugin.Selected);
	}

	[Fact]
	public void ConnectMapsEachSecurityKindToTheDriverProfile()
	{
		// The connects follow one another on the same plugin, each replacing the last. Every
		// 802.1X kind, TLS included, is accepted with Corp's key as the password.
		Open(Lab + Corp);
		Assert.True(plugin.Connect(WepProfile()));
		Assert.Equal("Lab", ((WLANNetwork)plugin.Selected).SSID);

		Assert.True(plugin.Connect(Dot1xProfile(WLANAuthType.LEAP, new WLANAuthenticationLEAP(), "p4ss")));
		Assert.False(plugin.Connect(Dot1xProfile(WLANAuthType.LEAP, new WLANAuthenticationLEAP(), "wrong")));
		WLANAuthenticationPEAP peap = new WLANAuthenticationPEAP { TunnelAuthentication = Dot1xTunnelProtocol.MsChapV2Tunnel };
		Assert.True(plugin.Connect(Dot1xProfile(WLANAuthType.PEAP, peap, "p4ss")));
		Assert.True(plugin.Connect(Dot1xProfile(WLANAuthType.TTLS, new WLANAuthenticationTTLS(), "p4ss")));
		Assert.True(plugin.Connect(Dot1xProfile(WLANAuthType.TLS, new WLANAuthenticationTLS(), "p4ss")));
		Assert.Equal("Corp", ((WLANNetwork)plugin.Selected).SSID);

		// The driver refuses a profile without an SSID.
		Assert.False(plugin.Connect(Profile("", WLANAuthMode.Open, WLANDataEncr.Disable, "")));
	}

	[Fact]
	public void ConnectThroughZeroConfigWithWindowsAuthentication()
	{
		Open(Home);
		WLANProfile profile = Profile("Home", WLANAuthMode.WPAPSK, WLANDataEncr.TKIP, "secret123");
		// Asking for Windows authentication still connects to Home with the same 10209 and 10202
		// events.
		profile.Extension = new ProfileExtension1 { IsWindowsAuthEnabled = true };
		Assert.True(plugin.Connect(profile));
		WaitFor("ConnectionStateChanged", 10209);
		Assert.Equal("Home", ((WLANNetwork)plugin.Selected).SSID);
		WaitFor("ConnectionStateChanged", 10202);
	}

	[Fact]
	public void ConnectToTheFirstOfSeveralProfilesThatWorks()
	{
		Open(Home + Office);
		Profile connected;
		// The first profile has the wrong key, so the plugin goes on to the second. Assert.Same
		// checks that the out value is that very instance.
		Profile[] profiles = { Profile("Home", WLANAuthMode.WPAPSK, WLANDataEncr.TKIP, "guess"), Profile("Office", WLANAuthMode.RSNA_PSK, WLANDataEncr.CCMP, "officekey") };
		Assert.True(plugin.Connect(profiles, out connected));
		Assert.Same(profiles[1], connected);
		Assert.Equal("Office", ((WLANNetwork)plugin.Selected).SSID);
	}

	[Fact]
	public void ThePollerDisconnectsWhenTheAccessPointLeaves()
	{
		Open(Cafe + Home);
		Assert.True(plugin.Connect(Profile("Cafe", WLANAuthMode.Open, WLANDataEncr.Disable, "")));
		// Rewriting the air without Cafe makes the poller report a disconnect and network state
		// 10603 on its own.
		Air(Adapter + Home);
		WaitFor("ConnectionStateChanged", 10204);
		WaitFor("NetworkStateChanged", 10603);
		Assert.Null(plugin.Selected);
	}

	[Fact]
	public void DisconnectAndAbortClearTheState()
	{
		Open(Cafe);
		// The same sequence runs for Disconnect and then for AbortConnection. Clearing the list on
		// each pass keeps the second pass from matching the first pass's events.
		foreach (Func<bool> end in new Func<bool>[] { plugin.Disconnect, plugin.AbortConnection })
		{
			lock (seen)
				seen.Clear();
			Assert.True(plugin.Connect(Profile("Cafe", WLANAuthMode.Open, WLANDataEncr.Disable, "")));
			Assert.True(end());
			WaitFor("ConnectionStateChanged", 10204);
			WaitFor("NetworkStateChanged", 10603, s => (NetworkStateType)s == NetworkStateType.Unavailable);
			Assert.Null(plugin.Selected);
			Assert.Equal(NetworkStateType.Unavailable, plugin.ActiveState);
		}
	}

	[Fact]
	public void RadioOffAndOnThroughEnabled()
	{
		Open(Cafe);
		// The finally turns the radio back on even when an assertion fails.
		try
		{
			plugin.Enabled = false;
			Assert.False(plugin.Enabled);
			Assert.Null(plugin.ScanForNetworks());
			Profile connected;
			// With the radio off, connect is refused without raising a disconnect event.
			Assert.False(plugin.Connect(new Profile[] { Profile("Cafe", WLANAuthMode.Open, WLANDataEncr.Disable, "") }, out connected));
			Assert.False(Saw("ConnectionStateChanged", 10204));
		}
		finally
		{
			plugin.Enabled = true;
		}
		Assert.True(plugin.Enabled);
		// Once the radio is back on, the scan finds the one access point again.
		Assert.Single(plugin.ScanForNetworks());
	}

	[Fact]
	public void ThePollerSeesTheHardwareSwitch()
	{
		Open(Cafe);
		// A switch line turns the radio off in the air without going through Enabled.
		Air(Adapter + Cafe + "switch off\n");
		int off = WaitFor("RadioStatusChanged", 0, on => !(bool)on);
		Air(Adapter + Cafe);
		// WaitFor gives the first match, so a larger index for on than for off also shows that no
		// on event was recorded before the switch went off.
		Assert.True(WaitFor("RadioStatusChanged", 0, on => (bool)on) > off);
	}

	[Fact]
	public void ImportProfilesMapsTheStoredProfiles()
	{
		// Stored profiles use the driver's field names. The plugin maps their numeric values, and
		// the assertions below pin that mapping; for example, sDot1xAlgorithm=5 with
		// sDot1xTunAlgorithm=4 gives PEAP details tunnelling MsChapV2.
		Open("profile szProfileName=LabProfile szESSID=Lab eAuthMode=2 eAlgorithm=3 usKeyID=3 eUserAlgorithm=0 szWep3=" + WepKey + "\n" +
			"profile szProfileName=CorpProfile szESSID=Corp eOpMode=2 eAuthMode=3 eAlgorithm=6 dwCiscoFeatures=768 bDot1xEnabled=1 sDot1xAlgorithm=5 sDot1xTunAlgorithm=4" +
			" szDot1xUsername=alice szDot1xPassword=p4ss szDomain=CORP szDot1xServerName=radius.corp szDot1xRoamingUsername=anon bDot1xSubDomainAllowed=1" +
			" bDhcpEnabled=0 szStaticIp=10.1.2.3 szSubnetMask=255.255.255.0 szGatewayIp=10.1.2.1 bAutoDnsEnabled=0 szPrimaryDns=10.1.2.53 szSecondaryDns=10.1.2.54\n");
		WLANProfile[] profiles = plugin.ImportProfiles().Cast<WLANProfile>().ToArray();

		WLANProfile lab = profiles.Single(p => p.Name == "LabProfile");
		Assert.Equal(new object[] { "Lab", WLANAuthMode.Shared, WLANDataEncr.WEP, WLANKeySize.Size128bit, WLANKeyType.Binary, WLANKeyIndex.KeyIndex2, WepKey, false },
			new object[] { lab.GeneralInformation.SSID, lab.SecurityInformation.NetworkAuthentication, lab.SecurityInformation.DataEncryption,
				lab.EncryptionInformation.KeySize, lab.EncryptionInformation.KeyType, lab.EncryptionInformation.KeyIndex, lab.EncryptionInformation.Key,
				lab.SecurityInformation.Is8021xEnabled });
		// LabProfile sets no DHCP field and still imports with DHCP on.
		Assert.True(lab.GeneralInformation.TCPIPInformation.IPInformation.DHCPEnabled);

		WLANProfile corp = profiles.Single(p => p.Name == "CorpProfile");
		WLANAuthenticationPEAP peap = (WLANAuthenticationPEAP)corp.SecurityInformation.AuthenticationDetails;
		Assert.Equal(new object[] { "Corp", WLANOpMode.Ad_hocMode, WLANAuthMode.WPA, WLANDataEncr.TKIP, true, true, true, WLANAuthType.PEAP },
			new object[] { corp.GeneralInformation.SSID, corp.GeneralInformation.OperatingMode, corp.SecurityInformation.NetworkAuthentication,
				corp.SecurityInformation.DataEncryption, corp.SecurityInformation.CiscoExtensionsEnabled, corp.SecurityInformation.CiscoRadioSupport,
				corp.SecurityInformation.CiscoMixedCells, corp.SecurityInformation.AuthenticationType });
		// Credentials mode comes out as credStore and intermediate certificates as not allowed,
		// though the line sets neither.
		Assert.Equal(new object[] { Dot1xTunnelProtocol.MsChapV2Tunnel, Dot1XCredMode.credStore, "alice", "p4ss", "CORP", "radius.corp", "anon", true, false },
			new object[] { peap.TunnelAuthentication, peap.CredentialsMode, peap.UserCredentials.UserName, peap.UserCredentials.Password,
				peap.UserCredentials.Domain, peap.Dot1xServerName, peap.RoamingUser, peap.SubDomainAllowed, peap.IntermediateCertsAllowed });
		TCPIPInformation tcpip = corp.GeneralInformation.TCPIPInformation;
		Assert.Equal(new object[] { false, "10.1.2.3", "255.255.255.0", "10.1.2.1", false, "10.1.2.53", "10.1.2.54" },
			new object[] { tcpip.IPInformation.DHCPEnabled, tcpip.IPInformation.IPAddress, tcpip.IPInformation.SubnetMask, tcpip.IPInformation.DefaultGateway,
				tcpip.DNSInformation.AutoDNSEnabled, tcpip.DNSInformation.PrimaryDNSServer, tcpip.DNSInformation.SecondaryDNSServer });
	}

	[Fact]
	public void ImportAfterConnectGivesBackThePluginsOwnProfile()
	{
		Open(Lab);
		Assert.True(plugin.Connect(WepProfile()));
		// After a connect, the import also holds the plugin's own profile, named ZMWLANProf,
		// carrying the settings of the profile it connected with.
		WLANProfile own = plugin.ImportProfiles().Cast<WLANProfile>().Single(p => p.Name == "ZMWLANProf");
		Assert.Equal(new object[] { "Lab", WLANAuthMode.Shared, WLANDataEncr.WEP, WLANKeyIndex.KeyIndex2, WepKey },
			new object[] { own.GeneralInformation.SSID, own.SecurityInformation.NetworkAuthentication, own.SecurityInformation.DataEncryption,
				own.EncryptionInformation.KeyIndex, own.EncryptionInformation.Key });
	}

	[Fact]
	public void HibernationResetsTheConnection()
	{
		Open(Cafe);
		Assert.True(plugin.Connect(Profile("Cafe", WLANAuthMode.Open, WLANDataEncr.Disable, "")));
		// Waiting for 10202 makes sure the connection is authenticated before the hibernation flag
		// is set.
		WaitFor("ConnectionStateChanged", 10202);

		// A signal lost while the flag is set consumes it without a disconnect, and polling goes on.
		plugin.IsCallFromHibernate = true;
		Air(Adapter + Cafe.Replace("-45", "-95"));
		// Waits up to 25 s, the same as WaitFor, for polling to clear the flag.
		for (int i = 0; plugin.IsCallFromHibernate && i < 250; i++)
			Thread.Sleep(100);
		Assert.False(plugin.IsCallFromHibernate);
		Assert.False(Saw("NetworkStateChanged", 10603));
		lock (seen)
			seen.Clear();
		// Once the signal is back, polling has gone on and reports 10602 again.
		Air(Adapter + Cafe);
		WaitFor("NetworkStateChanged", 10602);

		plugin.IsCallFromHibernate = true;
		// With the flag set again, this call clears the selection and the active state.
		Assert.True(plugin.SetHibernateStandByVariables());
		Assert.Null(plugin.Selected);
		Assert.Equal(NetworkStateType.Unavailable, plugin.ActiveState);
	}
}
