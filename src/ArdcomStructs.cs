using System;
using System.Runtime.InteropServices;

namespace CyreZo
{
#pragma warning disable 1591

    #region Intel's structs

    /// <summary>
    /// The numbering of these enums follows the native values. Inserting or reordering a member
    /// changes every value after it.
    /// </summary>
    internal enum INTEL_DOT1X_PASSWORD_MODE
    {
        ePasswordStatic = 0,
        ePasswordOTP,
        ePasswordPin,
        ePasswordSmartCard,
        ePasswordSim,
        ePasswordGsm
    };

    internal enum INTEL_DOT1X_CREDENTIAL_MODE
    {
        eCredSave = 0,
        eCredPrompt,
        eCredSSO
    };

    internal enum INTEL_DOT1X_CHALLENGE_TYPE
    {
        eChallengeNone = 0,
        eChallengeReenter,
        eChallengeImport
    };

    internal enum INTEL_AUTHMODE
    {
        eUnknownAuth = 0,
        eOpen = 1,
        eShared = 2,
        eWpa = 3,
        eWpa_Psk = 4,
        eRsn = 5,
        eRsn_Psk = 6,
        eCcx = 7  
    };

    internal enum INTEL_ALGORITHM
    {
        eUnknownAlg = 0,
        eNoWep = 1,
        eWep40bit = 2,
        eWep104bit = 3,
        eCkip40bit = 4,
        eCkip104bit = 5,
        eTkip = 6,
        eCcmp = 7
    };

    internal enum INTEL_USER_ALGORITHM
    {
        eHexKey = 0,
        ePassphrase = 1
    };

    internal enum INTEL_BAND
    {
        eUnknownBand = 0,
        e802_11a = 1,
        e802_11b = 2,
        e802_11g = 3
    };

    internal enum INTEL_OPMODE
    {
        eUnknownMode = 0,
        eBss = 1,
        eIbss = 2
    };

    internal enum INTEL_SIG_QUALITY
    {
        eUnknownQuality = 0,
        eOutOfRange = 1,
        ePoor = 2,
        eFair = 3,
        eGood = 4,
        eVeryGood = 5,
        eExcellent = 6
    };

    internal enum INTEL_AUTH_ALG
    {
        eNoAuth = 0,
        eMd5,
        eLeap,
        eTls,
        eTtls,
        ePeap,
        eEapSim,
        eEapFast
    };

    internal enum INTEL_AUTH_TUN_ALG
    {
        eNoTun = 0,
        eChapTun,
        eMd5Tun,
        eMsChapTun,
        eMsChapV2Tun,
        ePapTun,
        eGtcTun,
        eTlsTun
    };

    internal struct INTEL_CCX_VERSION_NUMBER
    {
        public byte major;
        public byte middle;
        public byte minor;
    };

    internal struct INTEL_RSSI
    {
        public int iValue;
        public int iMin;
        public int iMax;
    };

    internal enum INTEL_ADAPTER_TYPE
    {
        eUnknownType = 0,
        eCalexico1, // OEM CB43 or Calexico 1 - 802.11a only
        eCx2bg,     // Calexico 2 - 802.11/b/g
        eCx2abg,    // Garland - dual band 802.11a/b/g
        eShasta     // Shasta
    };

    internal struct INTEL_ASSOCIATION_INFO
    {
        /// <summary>
        /// Every bool here marshals as a 4-byte Win32 BOOL by default. Declaring these fields as
        /// one byte would move every field that follows.
        /// </summary>
        public bool bAssociated;                    // True if adapter is associated, false if not

        /// <summary>
        /// ByValTStr with SizeConst counts characters and keeps one of them for the terminator. A
        /// 64-character buffer therefore holds a name of at most 63 characters.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=64)]
        public string szProfile;                    // Associated profile name, NULL terminated

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=65)]
        public string szSsid;                       // Associated SSID, NULL terminated

        [MarshalAs(UnmanagedType.ByValArray, SizeConst=6)]
        public byte[] btApBssid;                         // AP BSSID

        public INTEL_BAND eBand;                    // Physical layer of AP bss

        /// <summary>
        /// The rate is in units of 100 kbps, so a value of 540 means 54 Mbps.
        /// </summary>
        public int dwRate;                           // Most recent rate in 100kbps

        public INTEL_OPMODE eOpMode;                // bss or ibss

        public bool bDot1xEnabled;                  // True if profile's dot1x state is enabled

        public INTEL_AUTH_ALG sDot1xAlgorithm;      // Dot1x algorithm in use: if bDot1xEnabled is TRUE

        public INTEL_ALGORITHM eAlgorithm;          // Encryption algorithm in use

        public INTEL_AUTHMODE eAuthMode;            // Authentication mode in use

        public INTEL_AUTH_TUN_ALG sDot1xTunAlgorithm;// Dot1x Tunnel algorithm in use if bDot1xEnabled is TRUE.

        /// <summary>
        /// This field is an int here, while the scan entry keeps its channel as a ushort. The two
        /// structs do not share one layout for the channel.
        /// </summary>
        public int usChannelId;
    };

    internal struct INTEL_ADAPTER_LIST_ENTRY
    {		
		/// <summary>
		/// The handle is held as a 32-bit int, so its width does not follow IntPtr on a 64-bit
		/// process.
		/// </summary>
		public int hAdapter;																// Adapter handle to use in APIs
		
        /// <summary>
        /// The MAC address is marshalled as its six raw bytes, zero bytes included.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=6)]
        public byte[] ucMacAddress;										// MAC address of adapter, this is a value parameter

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=64)]
        public string szAdapterName;										// Name of miniport adapter, NULL terminated
		
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=64)]
        public string szAdapterDescription;								// Description of miniport adapter, NULL terminated
		
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=64)]
        public string szAdapterClsguid;									// Class guid of miniport adapter, NULL terminated
		
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=512)]
        public string szRegistryPath;									// FQ registry path to key, NULL terminated
		
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=512)]
        public string szPnPId;											// PnP Device Instance Id for adapter, NULL terminated

        public bool bPROSetEnabled;		                        // True if adapter supports PROSet
	
        public INTEL_ADAPTER_TYPE eAdapterType;                 // Miniport adapter type
    };

    /// <summary>
    /// Count gives how many INTEL_ADAPTER_LIST_ENTRY records sit at adapter. The list holds only a
    /// pointer, so the entries must be copied out before the native buffer is released.
    /// </summary>
    internal struct INTEL_ADAPTER_LIST
    {
        public Int32 Count;
        public IntPtr adapter;
    }

    internal struct INTEL_SCAN_LIST_ENTRY
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=65)]
		public string szSSID;								// network name, NULL terminated
		
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=6)]
        public byte[] btBSSID;								// MAC address of base station, stream of bytes

        public INTEL_BAND eBand;                        // Physical layer of network
		
        public INTEL_OPMODE eOpMode;                // Operating mode of network (BSS/IBSS)

        /// <summary>
        /// A short holds values from -32768 to 32767, which is ample for readings in dBm. Values
        /// are normally negative, for example -65.
        /// </summary>
        public short sRssi;                      		// Spectrum power (RSSI), in dBm

        public bool bEncrypted;								// True or false indicating whether this network is using WEP or not

		// these attributes describe the network's Security of SSID
		// These already defined by NDIS
        public int AuthLevel;		// using values defined in NDIS 802.11.H
        public int UnicastEncryptionLevel;		// using values defined in NDIS 802.11.H
        public int MulticastEncryptionLevel;		// using values defined in NDIS 802.11.H
		
		// CCX supported features
		public int CcxFeatures;

		// Set to non-zero if channel id reported with this scan entry
		public ushort usChannelId;

		// True if this is a stealth or hidden SSID
		public bool bStealth;

		// EOU properties - only present when CCX KP(version 4.0) is enabled 
		public INTEL_EOU iEou;
    };

    /// <summary>
    /// Count is the number of INTEL_SCAN_LIST_ENTRY records that network points to. Those records
    /// are read one by one at the marshalled size of the entry, so any size change shifts every
    /// record after the first.
    /// </summary>
    internal struct INTEL_SCAN_LIST
    {
        public Int32 Count;
        public IntPtr network;
    }

    internal struct INTEL_PACKET_STATS
    {
        public int dwTotalPackets;
        public int dwTotalBytes;
        public int dwDirectPackets;
        /// <summary>
        /// There is one counter for each of the 16 rates in INTEL_TX_RX_STATS.Rate, and index i of
        /// this array matches Rate[i].
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=16)]
		public int[] dwDirectPacketsRate;	//Per Rate
        public int dwNonDirectPackets;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=16)]
		public int[] dwNonDirectPacketsRate;	//Per Rate
    };

    internal struct INTEL_TX_RX_STATS
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=16)]
        public int[] Rate;
		public INTEL_PACKET_STATS TxStats;
		public INTEL_PACKET_STATS RxStats;
    };

    internal struct INTEL_SIGNAL_PARAMETERS
    {
        public INTEL_SIG_QUALITY eQuality;		// signal quality
		public INTEL_RSSI rssi;   // dbm
        /// <summary>
        /// The value covers only the last 30 seconds, so it changes between reads even when the
        /// link stays the same.
        /// </summary>
        public int dwPercentMissedBeacons;		// last 30 seconds based missed beacons per period expressed as a percentage
        public int dwPercentTxRetries;		// last 30 seconds based tx retries per period expressed as a percentage
		/// <summary>
		/// This count is cumulative and does not reset over a 30-second window like the two
		/// percentages above.
		/// </summary>
		public int dwCrcErrors;		// Cumulative Crc Errors ( For Cc&C Diagnostics )
    };

    internal struct INTEL_TX_POWER_LEVEL
    {
        /// <summary>
        /// This field holds the structure's own size. It is 8 bytes wide, so alignment may add
        /// padding before PowerLevelDbm.
        /// </summary>
        public UInt64 ulSize;    // size of this structure
        /// <summary>
        /// Exactly 5 levels are marshalled, and any further levels returned are not read.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=5)]
		public int[] PowerLevelDbm;
    };

    /// <summary>
    /// Sequential layout is stated explicitly here, but C# structs already default to sequential
    /// layout, so the other structs share it. Each char field marshals as one or two bytes
    /// depending on the charset, and that changes the size of every scan entry.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct INTEL_EOU
    {	
	    char ucProtocolVersion;		// CKIP Protocol Version (0, A)
	    char EOUConfigStatus;		// Indicates whether WiFi EOU (Extensible Opportunistic Upload) Data 
            // is present in Beacon/Probe Response
    };

#pragma warning restore 1591
    #endregion Intel's structs
}
