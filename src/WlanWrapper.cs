/*
 * Declares the native interop layer for a wireless adapter: a sequentially laid out profile struct
 * with fixed-size inline string and array fields, bit-flag constants, and P/Invoke entry points
 * into two native libraries. A caller resets a profile with InitValues, or the native
 * InitializeWlanProfile, before passing it by reference to SetProfile or the profile queries, so
 * managed strings and arrays are copied into and out of one flat native block. Most native calls
 * return a success flag, and Win32 error codes can be read afterwards because they set
 * SetLastError. GetConnectedAPAddress wraps init, open, query and close of the second library into
 * one call that reports failure by its return value instead of throwing.
 */
using System;
using System.Runtime.InteropServices;

namespace CyreZo
{
    #region Intel Parameters Structure

    /// <summary>
    /// Field order and the SizeConst values define the native layout, since a C# struct marshals
    /// sequentially by default; inserting, removing or resizing a field shifts every later offset
    /// the native library reads. With no StructLayout attribute the charset defaults to ANSI, so
    /// each ByValTStr field is an inline character array of SizeConst bytes including the
    /// terminator, and a longer string is cut to SizeConst minus one characters. Each bool occupies
    /// four bytes as a Win32 BOOL.
    /// </summary>
    struct INTEL_WLAN_PROFILE
    {
        //General Parameters
        public bool bAssociated;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szProfileName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 65)]
        public string szESSID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string szMandatoryBSSID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string szPreferredBSSID;
        public INTEL_OPMODE eOpMode;
        public UInt16 usChannelID;
        public INTEL_AUTHMODE eAuthMode;
        public UInt32 dwCiscoFeatures;
        public INTEL_ALGORITHM eAlgorithm;
        public UInt16 usKeyID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 27)]
        public string szEncryptedKey;
        public bool bUseTSL;
        public UInt32 dwProfileType;
        public INTEL_DOT1X_CREDENTIAL_MODE eDot1xCredMode;
        public INTEL_DOT1X_CHALLENGE_TYPE eDot1xChallengeType;
        public INTEL_DOT1X_PASSWORD_MODE eDot1xPasswordMode;
        public bool bDot1xEnabled;

        //Parameters for authentication mode 1. If authentication mode is not '1' then no need 
        //to set these parameters
        public INTEL_AUTH_ALG sDot1xAlgorithm;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 60)]
        public string szDot1xUsername;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string szDot1xPassword;
        /// <summary>
        /// ByValArray reserves 100 UInt16 slots inline in the native block whatever the managed
        /// array holds; InitValues sets this array to null and its length field to 0 together.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
        public UInt16[] usDot1xClientCert;
        public UInt32 dwClientCertLen;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
        public UInt16[] usDot1xCACert;
        public UInt32 dwCACertLen;
        public bool bDot1xIntermCertAllowed;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szDot1xServerName;
        public bool bDot1xSubDomainAllowed;
        public INTEL_AUTH_TUN_ALG sDot1xTunAlgorithm;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szDot1xRoamingUsername;
        public INTEL_USER_ALGORITHM sPskUserAlgorithm;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 300)]
        public string szPsk;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 300)]
        public string szPskPassphrase;

        //// parameters for smart card authentication
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szScPin;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
        public UInt16[] usScCert;
        public UInt32 dwScCertLen;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szScName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 65)]
        public string szPacAid;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)]
        public string szPacIid;
        /// <summary>
        /// Inline block of 64 bytes, kept beside dwAidLen, which InitValues zeroes together with
        /// it.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] btPacAid;
        public uint dwAidLen;
        public bool bAutoProvision;
        public bool bDhcpEnabled;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
        public string szStaticIp;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string szSubnetMask;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string szGatewayIp;
        public bool bAutoDnsEnabled;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string szPrimaryDns;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string szSecondaryDns;
        public bool bUseVpn;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szVpnClient;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szVpnProfile;
        public uint dwOptions;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string szDescription;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string szPassword;
        public bool bImportable;
        public bool bStealth;

        //Security Settings
        public INTEL_USER_ALGORITHM eUserAlgorithm;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 27)]
        public string szWep1;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 27)]
        public string szWep2;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 27)]
        public string szWep3;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 27)]
        public string szWep4;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szPassphrase1;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szPassphrase2;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szPassphrase3;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szPassphrase4;

        //Rate Control
        public bool bRateCtrlEnabled;
        public int iTxRate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string szChannelList;

        //Dynamically retrived fields
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string szDomain;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
        public string szReservedField;

        //Dot1X Password Mode = eStatic 
        public uint dwDot1xPasswordBytes;

        //Password Bytes =  Network Access Password
        public uint dwPasswordBytes;

        //Static Wep (WPA) passsword
        public uint dwPskPassphraseBytes;

        //hexadecimal Psk key
        public uint dwPskBytes;
        public uint dwWep1Bytes;
        public uint dwWep2Bytes;
        public uint dwWep3Bytes;
        public uint dwWep4Bytes;
        public uint dwPassphrase1Bytes;
        public uint dwPassphrase2Bytes;
        public uint dwPassphrase3Bytes;
        public uint dwPassphrase4Bytes;
        public uint dwEncryptedKeyBytes;

        /// <summary>
        /// Resets the profile through a ref parameter so the caller's own struct changes; a struct
        /// passed by value would be reset as a copy and the reset discarded. Every string it sets
        /// becomes empty rather than null, and the four inline arrays become null. DHCP, automatic
        /// DNS and auto-provisioning default to true; the user algorithm defaults to passphrase,
        /// the 802.1X credential mode to save and its password mode to static, while the other
        /// flags, counts and the channel default to false or zero.
        /// </summary>
        public static void InitValues(ref INTEL_WLAN_PROFILE objInst)
        {
            objInst.bAssociated = false;
            objInst.szProfileName = "";
            objInst.szESSID = "";
            objInst.szMandatoryBSSID = "";
            objInst.szPreferredBSSID = "";
            objInst.eOpMode = INTEL_OPMODE.eUnknownMode;
            objInst.usChannelID = 0;
            objInst.eAuthMode = INTEL_AUTHMODE.eUnknownAuth;
            objInst.dwCiscoFeatures = 0;
            objInst.eAlgorithm = INTEL_ALGORITHM.eUnknownAlg;
            objInst.szEncryptedKey = "";
            objInst.bUseTSL = false;
            objInst.dwProfileType = 0;

            objInst.eUserAlgorithm = INTEL_USER_ALGORITHM.ePassphrase;

            //Security Settings
            objInst.eUserAlgorithm = INTEL_USER_ALGORITHM.ePassphrase;
            objInst.szPsk = "";
            objInst.usKeyID = 0;
            objInst.szWep1 = "";
            objInst.dwWep1Bytes = 0;
            objInst.szPassphrase1 = "";
            objInst.dwPassphrase1Bytes = 0;

            objInst.szWep2 = "";
            objInst.dwWep2Bytes = 0;
            objInst.szPassphrase2 = "";
            objInst.dwPassphrase2Bytes = 0;

            objInst.szWep3 = "";
            objInst.dwWep3Bytes = 0;
            objInst.szPassphrase3 = "";
            objInst.dwPassphrase3Bytes = 0;

            objInst.szWep4 = "";
            objInst.dwWep4Bytes = 0;
            objInst.szPassphrase4 = "";
            objInst.dwPassphrase4Bytes = 0;

            //Dot1x
            objInst.bDot1xEnabled = false;
            // These three enum defaults are written even though bDot1xEnabled is false just above,
            // so a profile that later enables 802.1X starts from save, no-challenge and
            // static-password settings.
            objInst.eDot1xCredMode = INTEL_DOT1X_CREDENTIAL_MODE.eCredSave;
            objInst.eDot1xChallengeType = INTEL_DOT1X_CHALLENGE_TYPE.eChallengeNone;
            objInst.eDot1xPasswordMode = INTEL_DOT1X_PASSWORD_MODE.ePasswordStatic;

            objInst.sDot1xAlgorithm = INTEL_AUTH_ALG.eNoAuth;
            objInst.szDot1xUsername = "";
            objInst.szDot1xPassword = "";

            objInst.sDot1xTunAlgorithm = INTEL_AUTH_TUN_ALG.eNoTun;
            objInst.szDot1xRoamingUsername = "";

            objInst.usDot1xClientCert = null;
            objInst.dwClientCertLen = 0;

            objInst.usDot1xCACert = null;
            objInst.dwCACertLen = 0;

            objInst.bDot1xIntermCertAllowed = false;
            objInst.szDot1xServerName = "";
            objInst.bDot1xSubDomainAllowed = false;

            objInst.sDot1xTunAlgorithm = INTEL_AUTH_TUN_ALG.eNoTun;

            objInst.szDot1xRoamingUsername = "";

            //sc-start
            // parameters for smart card authentication
            objInst.szScPin = "";
            objInst.usScCert = null;
            objInst.dwScCertLen = 0;
            objInst.szScName = "";
            objInst.szPacAid = "";
            objInst.szPacIid = "";
            objInst.btPacAid = null;
            objInst.dwAidLen = 0;
            // Auto-provisioning starts true, unlike the other flags in this block, which start
            // false or empty.
            objInst.bAutoProvision = true;
            objInst.szPsk = "";
            objInst.szPskPassphrase = "";
            //sc-end

            objInst.bDhcpEnabled = true;
            objInst.szStaticIp = "";
            objInst.szSubnetMask = "";
            objInst.szGatewayIp = "";
            objInst.bAutoDnsEnabled = true;
            objInst.szPrimaryDns = "";
            objInst.szSecondaryDns = "";
            objInst.bUseVpn = false;
            objInst.szVpnClient = "";
            objInst.szVpnProfile = "";
            objInst.dwOptions = 0;
            objInst.szDescription = "";
            objInst.szPassword = "";
            objInst.bImportable = false;
            objInst.bStealth = false;

            //Rate Control
            objInst.bRateCtrlEnabled = false;
            objInst.iTxRate = 0;
            objInst.szChannelList = "";

            //Dynamically retrived fields
            objInst.szDomain = "";
            objInst.szReservedField = "";

            objInst.dwDot1xPasswordBytes = 0;

            objInst.dwPassphrase1Bytes = 0;
            //Static Wep (WPA) passsword
            objInst.dwPskPassphraseBytes = 0;
            //hexadecimal Psk key
            objInst.dwPskBytes = 0;

            objInst.dwEncryptedKeyBytes = 0;

        }

    }

    #endregion Intel Parameters Structure

    #region Intel Constant Defination

    /// <summary>
    /// Bit-flag values meant to be combined with bitwise OR into the profile's uint fields; each
    /// named feature or cipher owns one distinct bit.
    /// </summary>
    class INTEL_CONSTANTS
    {
        //user profile or persistent profile
        public const int PROFILE_TYPE_USERPROFILE = 0x00000001;
        /// <summary>
        /// The profile-type values are plain ints, while the other groups below are uint; combining
        /// them with a uint field such as dwProfileType needs a cast.
        /// </summary>
        public const int PROFILE_TYPE_PERSISTENT = 0x00000002;

        public const int PROFILE_TYPE_PRELOGON = 0x00000001;
        public const int PROFILE_TYPE_POSTLOGON = 0x00000001;

        public const int PROFILE_TYPE_ITPROFILE = 0x00000001;

        ////Cisco Features
        public const uint INTEL_CISCO_EAP_PACKET_STATUS = 0x00000001;
        public const uint INTEL_CISCO_MIN_MAX = 0x00000002;
        public const uint INTEL_CISCO_ROGUE_AP = 0x00000004;
        public const uint INTEL_CISCO_TPC = 0x00000008;
        public const uint INTEL_CISCO_AP_ASSISTED_ROAM = 0x00000010;
        public const uint INTEL_CISCO_QOS = 0x00000020;
        public const uint INTEL_CISCO_CCX_VERSION = 0x00000040;
        public const uint INTEL_CISCO_CCKM = 0x00000080;
        public const uint INTEL_CISCO_RADIO_MEASUREMENT = 0x00000100;
        public const uint INTEL_CISCO_MIXED_CELL = 0x00000200;
        /// <summary>
        /// 0x7F is bits 0x01 through 0x40 OR-ed together, so the defaults include the first seven
        /// feature flags and leave out 0x100 and 0x200.
        /// </summary>
        public const uint INTEL_CISCO_DEFAULTS = 0x0000007F;

        /// <summary>
        /// All 32 bits set, which also turns on every bit that has no named constant.
        /// </summary>
        public const uint INTEL_CISCO_ENABLE_ALL = 0xFFFFFFFF;
        public const uint INTEL_CISCO_DISABLE_ALL = 0x00000000;

        ////Valid bits for cipher defined for RSN.
        public const uint INTEL_NO_CIPHER = 0x00000001;
        public const uint INTEL_WEP40_CIPHER = 0x00000002;
        public const uint INTEL_TKIP_CIPHER = 0x00000004;
        public const uint INTEL_WRAP_CIPHER = 0x00000008;
        public const uint INTEL_CCMP_CIPHER = 0x00000010;
        public const uint INTEL_WEP104_CIPHER = 0x00000020;
        public const uint INTEL_CKIP_CIPHER = 0x00000040;

        public const uint INTEL_MAX_TX_POWER_LEVEL = 5;

    }

    #endregion Intel Constant Defination

    #region PInvoke Functions

    /// <summary>
    /// Each import resolves its library by file name on first call, so a missing DLL or export
    /// surfaces as DllNotFoundException or EntryPointNotFoundException from that call rather than
    /// at startup. SetLastError lets a caller read the Win32 error with Marshal.GetLastWin32Error
    /// right after a false result. Bool results are marshaled as four-byte BOOL values, with any
    /// nonzero value read as true.
    /// </summary>
    class INTEL_CALEXICO
    {
        public const string STR_WLAN_DLL_NAME = "CTW001P.dll";
        public const string STR_WLAN_DLL_NAME_AP_INFO = "CTW001P_1.dll";

        #region function to collect data for Tx /Rx
        [DllImport(STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool InitializeTraceEvent();

        [DllImport(STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool UnInitializeTraceEvent();

        [DllImport(STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool StartTraceEvent();

        /// <summary>
        /// The out pointer refers to native memory laid out by the library; managed code must read
        /// it through Marshal methods, and the IntPtr alone carries no size.
        /// </summary>
        [DllImport(STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool EnumerateDevices(out System.IntPtr ppDeviceList);

        //IntelWrapper
        [DllImport(STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool GetAPList(out System.IntPtr pScanList);

        [DllImport(STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool GetAPList2(out System.IntPtr pScanList);

        /// <summary>
        /// The struct goes by reference, so the marshaler builds a native copy from the caller's
        /// fields for the call and copies the native copy back into the managed fields afterwards.
        /// </summary>
        [DllImport(STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool SetProfile(ref INTEL_WLAN_PROFILE IntelWlanProfile);

        [DllImport(STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool InitializeWlanProfile(ref INTEL_WLAN_PROFILE IntelWlanProfile);

        [DllImport(STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool GetSignalStrength(ref INTEL_SIGNAL_PARAMETERS sigParameters);

        [DllImport(STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool GetPackets(ref INTEL_TX_RX_STATS PacketStatistics);

        /// <summary>
        /// A string return is copied from the native pointer, which the runtime then frees with
        /// CoTaskMemFree, so the native side has to allocate the result with CoTaskMemAlloc.
        /// </summary>
        [DllImport(STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern string GetWlanProfiles();

        /// <summary>
        /// AnsiBStrMarshaler passes an ANSI BSTR in and back out by ref, so the native side may
        /// replace the string with the access point MAC.
        /// </summary>
        [DllImport(STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool GetAssociatedAP([MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(AnsiBStrMarshaler))] ref string strAPMAC);

        /// <summary>
        /// LPStr forces a null-terminated ANSI string for this one argument even though the
        /// import's charset is Auto.
        /// </summary>
        [DllImport(STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool SetAssociatedAP([MarshalAs(UnmanagedType.LPStr)]string ProfileNameToActivate);

        [DllImport(STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool SetPowerMode(int PowerMode);

        [DllImport(STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool IsConnected();

        [DllImport(STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool IsMurocSupported();

        [DllImport(STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool RegisterMuroc();

        [DllImport(STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern int GetRegisterStatusMuroc();

        /// <summary>
        /// Declared with CharSet.Ansi while the other calls use Auto; AnsiBStrMarshaler sets the
        /// marshaling of the MAC string either way.
        /// </summary>
        [DllImport(STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool WLANGetMacAddr([MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(AnsiBStrMarshaler))] ref string strMAC);

        [DllImport(STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool GetPowerMode();

        /// <summary>
        /// Passed by reference, so the native call can write a value back into the caller's
        /// variable.
        /// </summary>
        [DllImport(STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool SetAdapterMode(ref Int32 AdapterMode);

        [DllImport(STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool GetAdapterMode();

        /// <summary>
        /// The caller's buffer goes in and back out, so the profile name the native side writes
        /// into it reaches currentProfile.
        /// </summary>
        [DllImport(INTEL_CALEXICO.STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool GetAssociatedProfile([MarshalAs(UnmanagedType.LPTStr)]System.Text.StringBuilder currentProfile);

        /// <summary>
        /// Like GetWlanProfiles, the returned string is copied and its native buffer released with
        /// CoTaskMemFree; ProfileName goes in using the Auto charset.
        /// </summary>
        [DllImport(INTEL_CALEXICO.STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern string GetProfileInformation(string ProfileName);

        /// <summary>
        /// lpDesc is passed by value and only goes in, while the version and vendor strings are
        /// passed by reference and are replaced by whatever BSTR the native side hands back.
        /// </summary>
        [DllImport(INTEL_CALEXICO.STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool GetVersionNumber([MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(AnsiBStrMarshaler))] string lpDesc, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(AnsiBStrMarshaler))] ref string lpVersionNumber, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(AnsiBStrMarshaler))] ref string szVendor);

        [DllImport(INTEL_CALEXICO.STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool WLANDisassociate();

        [DllImport(INTEL_CALEXICO.STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool IsMicrosoftClientEnabled();

        [DllImport(INTEL_CALEXICO.STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool EnableMicrosoftClient(bool bXpEnabled);

        /// <summary>
        /// With CharSet.Auto this binds to the wide-character export of the Windows API, and it
        /// changes the variable only in the current process's environment block, which child
        /// processes started afterwards inherit.
        /// </summary>
        [DllImport("Kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool SetEnvironmentVariable(string strName, string strValue);

        /// <summary>
        /// Shares the export name with the string-returning overload above; this form fills
        /// objProfile through its reference and sends the profile name as a null-terminated string
        /// in the Auto charset.
        /// </summary>
        [DllImport(INTEL_CALEXICO.STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool GetProfileInformation(ref INTEL_WLAN_PROFILE objProfile, [MarshalAs(UnmanagedType.LPTStr)]string strProfName);

        /// <summary>
        /// All three arguments are by reference, so the native side can write each one back to the
        /// caller after the call.
        /// </summary>
        [DllImport(INTEL_CALEXICO.STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool GetCCX(ref int curPower, ref INTEL_TX_POWER_LEVEL availPower, ref INTEL_CCX_VERSION_NUMBER ccxVer);

        /// <summary>
        /// [In, Out] makes the marshaler copy each profile element into native memory and back
        /// after the call, so the caller sizes the array up front; totalProfiles is by reference so
        /// the native side can write a count into it.
        /// </summary>
        [DllImport(INTEL_CALEXICO.STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool GetMurocUserProfiles([In, Out] INTEL_WLAN_PROFILE[] profiles, ref int totalProfiles);

        [DllImport(INTEL_CALEXICO.STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern void ReleaseConfigExe();

        /// <summary>
        /// Out means nothing is marshaled in; the struct is only filled from native memory after
        /// the call returns.
        /// </summary>
        [DllImport(INTEL_CALEXICO.STR_WLAN_DLL_NAME, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool GetAdapterAssociationInfo(out INTEL_ASSOCIATION_INFO objAssociationInfo);

        #endregion function to collect data for Tx /Rx

        #region Helper Functions
        /// <summary>
        /// Builds the text one byte at a time as two lowercase hex digits and a colon, then drops
        /// the trailing colon; for example {0x00, 0x1B, 0xA4} gives "00:1b:a4". An empty array
        /// returns an empty string, and a null array throws.
        /// </summary>
        public static string ParseMACAddress(Byte[] arrData)
        {
            string strVal = "";
            for (int i = 0; i < arrData.Length; i++)
                strVal = strVal + Convert.ToString(arrData[i], 16).PadLeft(2, '0') + ":";
            // Each byte adds three characters, so any length above 1 means at least one group was
            // added, and removing the last character strips only the final colon.
            if (strVal.Length > 1)
                strVal = strVal.Substring(0, strVal.Length - 1);
            return strVal;
        }
        #endregion Helper Functions
    }

    #endregion PInvoke Functions

    #region NDIS Function

    /// <summary>
    /// Imports from a second native library used to query the associated access point for a named
    /// device; WLANInit and WLANCloseDevHandle take no strings, while the device name is sent
    /// explicitly as UTF-16.
    /// </summary>
    class NDIS_API
    {
        #region Method
        /// <summary>
        /// AnsiBStr by reference sends the caller's string as an ANSI BSTR and converts whatever
        /// BSTR comes back into strMac_Addr.
        /// </summary>
        [DllImport("CTW006P.dll", EntryPoint = "WLANGetAssociatedAP", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern int WLANGetAssociatedAP([MarshalAs(UnmanagedType.AnsiBStr)] ref string strMac_Addr);

        [DllImport("CTW006P.dll", EntryPoint = "WLANOpenNdisDevice", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern int WLANOpenNdisDevice([MarshalAs(UnmanagedType.LPWStr)] string ptstrDeviceName);

        [DllImport("CTW006P.dll", EntryPoint = "WLANInit")]
        internal static extern int WLANInit();

        [DllImport("CTW006P.dll", EntryPoint = "WLANCloseDevHandle")]
        internal static extern int WLANCloseDevHandle();



        /// <summary>
        /// Calls init, open and query in that order; the close takes no argument, so the open
        /// device state lives inside the native library between these calls. The returned flag only
        /// shows whether a call threw: a nonzero open result skips the query but leaves success
        /// true and strMacAddress as it came in, and the query's integer result is not checked.
        /// </summary>
        internal static bool GetConnectedAPAddress(string device_id, ref string strMacAddress)
        {
            bool success = true;
            int ret = 0;

            try
            {
                // The init result is overwritten at once by the open, so only the open's code
                // decides whether the query runs.
                ret = WLANInit();
                ret = WLANOpenNdisDevice(device_id);
                // Zero from the open is treated as success; any other value skips the query.
                if (ret == 0)
                    ret = WLANGetAssociatedAP(ref strMacAddress);
            }
            catch (Exception)
            {
                // Any exception, including the load and entry-point errors raised when the library
                // or an export is absent, makes the result false and clears the MAC.
                success = false;
                strMacAddress = "";
            }
            finally
            {
                // Runs on every path, including after an open that failed, so WLANCloseDevHandle
                // must tolerate being called with no device open. Where the library is missing
                // the close throws too; that is ignored, so false still comes back.
                try
                {
                    WLANCloseDevHandle();
                }
                catch (Exception)
                {
                }
            }

            return success;
        }

        #endregion Method
    }

    #endregion  NDIS Function

}
