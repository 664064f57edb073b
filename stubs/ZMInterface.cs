// Replacement of the connection manager's host SDK (namespace ZMInterface): the types and members
// that the plugin uses, written from its calls. Not the maker's SDK.
using System;
using System.Collections.Generic;

namespace ZMInterface
{
	public enum NetworkType { WiFi }
	public enum NetworkStateType { Unknown, Unavailable, Available, Associated, Authenticated }
	public enum NetworkSelectionMode { Manual, Automatic }
	public enum SignalStrengthType { NoSignal, ReallyWeak, Weak, Moderate, Strong, ReallyStrong }
	public enum VPNConnectionType { None }
	public enum WLANNetworkType { a, b, g }
	public enum WLANAuthMode { Open, Shared, WPA, WPAPSK, RSNA, RSNA_PSK }
	public enum WLANOpMode { AccessPoint, Ad_hocMode }
	public enum WLANDataEncr { Disable, WEP, TKIP, CCMP, WEP_COMP }
	public enum WLANKeySize { Size5bit, Size40bit, Size104bit, Size128bit }
	public enum WLANKeyType { Binary, ASCII }
	public enum WLANKeyIndex { KeyIndex0 = 0, KeyIndex1 = 1, KeyIndex2 = 2, KeyIndex3 = 3 }
	public enum WLANAuthType { Manual, MD5, LEAP, TLS, TTLS, PEAP, EAPSIM, EAPFAST }
	public enum Dot1XCredMode { credStore, credPrompt, credSSO }
	public enum Dot1XChallengeType { chlNone, chlReenter, chlImport }
	public enum Dot1XPasswdMode { pwdStatic, pwdOTP, pwdPIN, pwdSmartCard, pwdSIM, pwdGSM }
	public enum Dot1xTunnelProtocol { UnKnown, ChapTunnel, GTCTunnel, MD5Tunnel, MsChapTunnel, MsChapV2Tunnel, PapTunnel, TLSTunnel }
	public enum CertificateSystemStore { CertSystemStoreCurrentUser }

	public delegate void StateChangedDelegate(NetworkType type, int code, string message);
	public delegate void SignalStrengthDelegate(NetworkType type, SignalStrengthType strength);
	public delegate void TrafficOccurredDelegate(NetworkType type, int sent, int received);
	public delegate void NetworkStateChangedDelegate(NetworkType type, int code, string message, NetworkStateType state);
	public delegate void NetworksAutoScannedDelegate(NetworkType type, Network[] networks, int code, string message);
	public delegate void RadioStatusDelegate(NetworkType type, bool enabled);

	/// <summary>
	/// Records which kinds of network a device or a network supports.
	/// </summary>
	public class SupportList<T>
	{
		private readonly Dictionary<T, bool> support = new Dictionary<T, bool>();

		public void setSupport(T kind, bool supported) { support[kind] = supported; }

		public bool isSupported(T kind) { bool value; return support.TryGetValue(kind, out value) && value; }
	}

	public class HardwareDevice
	{
		public string Name = "";
		public string DescriptiveName = "";
		public string Driver = "";
		public string Firmware = "";
		public string Manufacturer = "";
		public bool IsPresent;
		public SupportList<NetworkType> SupportedNetworks = new SupportList<NetworkType>();
	}

	public class NetworkAdapter : HardwareDevice
	{
		public string ClassGUID = "";
		public string MACAddress = "";
		public string PlugNPlayID = "";
	}

	public class CCXNetworkAdapter : NetworkAdapter
	{
		public string CurrentPower = "";
		public string AvailablePowerLevels = "";
		public string CCXVersion = "";
	}

	public class Network
	{
		public NetworkStateType State;
		public NetworkType TypeOfNetwork;
		public string VolumeUnit = "";
	}

	public class WLANNetwork : Network
	{
		public string SSID = "";
		public string MACAddress = "";
		public int Channel;
		public bool IsSecured;
		public SignalStrengthType SignalStrength;
		public WLANAuthMode AuthenticationMode;
		public WLANOpMode OperatingMode;
		public WLANDataEncr DataEncryption;
		public SupportList<WLANNetworkType> SupportedNetworks = new SupportList<WLANNetworkType>();
	}

	public class Profile
	{
		public string Name = "";
		public object Extension;
		public VPNConnectionType TypeOfVPN;
	}

	public class ProfileExtension1
	{
		public bool IsWindowsAuthEnabled;
		public int Priority;
	}

	public class IPInformation
	{
		public bool DHCPEnabled;
		public string IPAddress = "";
		public string SubnetMask = "";
		public string DefaultGateway = "";
	}

	public class DNSInformation
	{
		public bool AutoDNSEnabled;
		public string PrimaryDNSServer = "";
		public string SecondaryDNSServer = "";
	}

	public class TCPIPInformation
	{
		public IPInformation IPInformation = new IPInformation();
		public DNSInformation DNSInformation = new DNSInformation();
	}

	public class WLANGeneralInformation
	{
		public string SSID = "";
		public WLANOpMode OperatingMode;
		public bool OpenLandingPage;
		public TCPIPInformation TCPIPInformation = new TCPIPInformation();
	}

	public class UserCredentials
	{
		public string UserName = "";
		public string Password = "";
		public string Domain = "";
	}

	/// <summary>
	/// The 802.1X details that every authentication method shares.
	/// </summary>
	public class WLANAuthentication
	{
		public Dot1XCredMode CredentialsMode;
		public Dot1XChallengeType ChallengeType;
		public Dot1XPasswdMode PasswordMode;
		public UserCredentials UserCredentials = new UserCredentials();
	}

	public class WLANAuthenticationMD5 : WLANAuthentication
	{
	}

	public class WLANAuthenticationLEAP : WLANAuthentication
	{
		public bool AllowCCKM;
	}

	public class WLANAuthenticationEAPSIM : WLANAuthentication
	{
		public string UserIdentity = "";
	}

	public class WLANAuthenticationEAPFAST : WLANAuthentication
	{
	}

	public class WLANAuthenticationTLS : WLANAuthentication
	{
		public CertificateSystemStore CertificateStore;
		public ushort[] ClientCertificate;
		public int ClientCertificateLength;
		public ushort[] CACertificate;
		public int CACertificateLength;
		public bool IntermediateCertsAllowed;
		public bool SubDomainAllowed;
		public string Dot1xServerName = "";
	}

	public class WLANAuthenticationTTLS : WLANAuthenticationTLS
	{
		public Dot1xTunnelProtocol TunnelAuthentication;
		public string RoamingUser = "";
	}

	public class WLANAuthenticationPEAP : WLANAuthenticationTTLS
	{
	}

	public class WLANSecurityInformation
	{
		public WLANAuthMode NetworkAuthentication;
		public WLANDataEncr DataEncryption;
		public bool Is8021xEnabled;
		public WLANAuthType AuthenticationType;
		public WLANAuthentication AuthenticationDetails = new WLANAuthentication();
		public bool CiscoExtensionsEnabled;
		public bool CiscoRadioSupport;
		public bool CiscoMixedCells;
	}

	public class WLANEncryptionInformation
	{
		public string Key = "";
		public WLANKeyIndex KeyIndex;
		public WLANKeySize KeySize;
		public WLANKeyType KeyType;
	}

	public class WLANProfile : Profile
	{
		public WLANGeneralInformation GeneralInformation = new WLANGeneralInformation();
		public WLANSecurityInformation SecurityInformation = new WLANSecurityInformation();
		public WLANEncryptionInformation EncryptionInformation = new WLANEncryptionInformation();
	}

	public class CurrentConnectionInfo
	{
		public string IPAddress = "";
	}

	public class NetworkSelectionException : Exception
	{
		public readonly int Code;

		public NetworkSelectionException(int code, string message) : base(message) { Code = code; }
	}

	/// <summary>
	/// The base of every device plugin that the host loads.
	/// </summary>
	public abstract class DevicePlugin
	{
		protected HardwareDevice device;
		protected string pluginId;
		protected bool enabled;
		protected bool isReady;
		protected bool isCriticalActRunning;
		protected string profileName;
		protected Profile zmProfile;

		public abstract event StateChangedDelegate DeviceInitialized;

		/// <summary>
		/// The opened adapter, for the host to show its details; null before an adapter is found.
		/// </summary>
		public HardwareDevice Device { get { return device; } }

		public abstract bool OpenDevice();
		public abstract bool CloseDevice();
		public abstract bool PauseProcess();
		public abstract bool ResumeProcess();
		public abstract void RefreshDeviceData();
	}

	public interface IConnection
	{
		event StateChangedDelegate ConnectionStateChanged;
		bool Connect(Profile profile);
		bool Connect(Profile[] profiles, out Profile connectedProfile);
		bool Disconnect();
		bool AbortConnection();
	}

	public interface INetworkState
	{
		event NetworkStateChangedDelegate NetworkStateChanged;
		event TrafficOccurredDelegate TrafficOccurred;
		NetworkStateType ActiveState { get; set; }
	}

	public interface IWirelessNetworkState
	{
		event SignalStrengthDelegate SignalStrengthChanged;
		Network Selected { get; }
	}

	public interface INetworkSelection
	{
		event StateChangedDelegate NetworkSelected;
		NetworkSelectionMode ModeOfSelection { get; set; }
		bool SelectNetwork(Network newNetwork);
	}

	public interface IAutoscanNetworks
	{
		event NetworksAutoScannedDelegate NetworksAutoScanned;
		Network[] ScanForNetworks();
	}

	public interface IProfiles
	{
		Profile[] ImportProfiles();
	}

	public interface IRadio
	{
		event RadioStatusDelegate RadioStatusChanged;
		bool Enabled { get; set; }
	}

	public interface IRadio2
	{
		bool LANOperational { get; set; }
	}

	public interface IConnectionExtension
	{
		CurrentConnectionInfo ConnectInfo { get; }
	}

	public interface IHibernationStandBy
	{
		bool IsCallFromHibernate { get; set; }
		bool SetHibernateStandByVariables();
	}
}
