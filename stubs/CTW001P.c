/*
 * Stand-in for the wireless adapter's driver library CTW001P.dll, which belongs to a device that is
 * not here. Built by gcc into libCTW001P.so, it exports the calls that the plugin makes, with the
 * structs laid out as Mono marshals them (1-byte characters, 4-byte bools), and answers from the
 * air file named by the environment variable CTW001P_AIR, read afresh at every look (see README).
 * Strings passed by ref are ANSI BSTRs: what comes in is freed and a new one, allocated the way Mono
 * frees a BSTR (a malloc'ed block with a 4-byte length before the text), goes back.
 */
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int32_t BOOL;

typedef struct {
	BOOL bAssociated;
	char szProfileName[64], szESSID[65], szMandatoryBSSID[20], szPreferredBSSID[20];
	int32_t eOpMode;
	uint16_t usChannelID;
	int32_t eAuthMode;
	uint32_t dwCiscoFeatures;
	int32_t eAlgorithm;
	uint16_t usKeyID;
	char szEncryptedKey[27];
	BOOL bUseTSL;
	uint32_t dwProfileType;
	int32_t eDot1xCredMode, eDot1xChallengeType, eDot1xPasswordMode;
	BOOL bDot1xEnabled;
	int32_t sDot1xAlgorithm;
	char szDot1xUsername[60], szDot1xPassword[100];
	uint16_t usDot1xClientCert[100];
	uint32_t dwClientCertLen;
	uint16_t usDot1xCACert[100];
	uint32_t dwCACertLen;
	BOOL bDot1xIntermCertAllowed;
	char szDot1xServerName[64];
	BOOL bDot1xSubDomainAllowed;
	int32_t sDot1xTunAlgorithm;
	char szDot1xRoamingUsername[64];
	int32_t sPskUserAlgorithm;
	char szPsk[300], szPskPassphrase[300], szScPin[32];
	uint16_t usScCert[100];
	uint32_t dwScCertLen;
	char szScName[64], szPacAid[65], szPacIid[129];
	uint8_t btPacAid[64];
	uint32_t dwAidLen;
	BOOL bAutoProvision, bDhcpEnabled;
	char szStaticIp[15], szSubnetMask[16], szGatewayIp[16];
	BOOL bAutoDnsEnabled;
	char szPrimaryDns[16], szSecondaryDns[16];
	BOOL bUseVpn;
	char szVpnClient[64], szVpnProfile[64];
	uint32_t dwOptions;
	char szDescription[100], szPassword[100];
	BOOL bImportable, bStealth;
	int32_t eUserAlgorithm;
	char szWep1[27], szWep2[27], szWep3[27], szWep4[27];
	char szPassphrase1[64], szPassphrase2[64], szPassphrase3[64], szPassphrase4[64];
	BOOL bRateCtrlEnabled;
	int32_t iTxRate;
	char szChannelList[50], szDomain[20], szReservedField[30];
	uint32_t dwDot1xPasswordBytes, dwPasswordBytes, dwPskPassphraseBytes, dwPskBytes;
	uint32_t dwWep1Bytes, dwWep2Bytes, dwWep3Bytes, dwWep4Bytes;
	uint32_t dwPassphrase1Bytes, dwPassphrase2Bytes, dwPassphrase3Bytes, dwPassphrase4Bytes;
	uint32_t dwEncryptedKeyBytes;
} INTEL_WLAN_PROFILE;

typedef struct {
	char szSSID[65];
	uint8_t btBSSID[6];
	int32_t eBand, eOpMode;
	int16_t sRssi;
	BOOL bEncrypted;
	int32_t AuthLevel, UnicastEncryptionLevel, MulticastEncryptionLevel, CcxFeatures;
	uint16_t usChannelId;
	BOOL bStealth;
	char ucProtocolVersion, EOUConfigStatus;
} INTEL_SCAN_LIST_ENTRY;

typedef struct {
	int32_t Count;
	INTEL_SCAN_LIST_ENTRY *network;
} INTEL_SCAN_LIST;

typedef struct {
	int32_t hAdapter;
	char ucMacAddress[6], szAdapterName[64], szAdapterDescription[64], szAdapterClsguid[64];
	char szRegistryPath[512], szPnPId[512];
	BOOL bPROSetEnabled;
	int32_t eAdapterType;
} INTEL_ADAPTER_LIST_ENTRY;

typedef struct {
	int32_t Count;
	INTEL_ADAPTER_LIST_ENTRY *adapter;
} INTEL_ADAPTER_LIST;

typedef struct {
	int32_t dwTotalPackets, dwTotalBytes, dwDirectPackets, dwDirectPacketsRate[16];
	int32_t dwNonDirectPackets, dwNonDirectPacketsRate[16];
} INTEL_PACKET_STATS;

typedef struct {
	int32_t Rate[16];
	INTEL_PACKET_STATS TxStats, RxStats;
} INTEL_TX_RX_STATS;

typedef struct {
	int32_t eQuality, iValue, iMin, iMax;
	int32_t dwPercentMissedBeacons, dwPercentTxRetries, dwCrcErrors;
} INTEL_SIGNAL_PARAMETERS;

typedef struct {
	uint64_t ulSize;
	int32_t PowerLevelDbm[5];
} INTEL_TX_POWER_LEVEL;

typedef struct {
	uint8_t major, middle, minor;
} INTEL_CCX_VERSION_NUMBER;

_Static_assert(sizeof(INTEL_WLAN_PROFILE) == 3096, "profile layout");
_Static_assert(sizeof(INTEL_SCAN_LIST_ENTRY) == 116, "scan entry layout");
_Static_assert(sizeof(INTEL_ADAPTER_LIST_ENTRY) == 1236, "adapter entry layout");
_Static_assert(sizeof(INTEL_TX_RX_STATS) == 352, "statistics layout");

#define MAX_APS 64
#define MAX_PROFILES 32

struct ap {
	char ssid[65], key[300];
	uint8_t bssid[6];
	int channel, rssi, band, auth, cipher, hidden;
};

/* What the air file says, read afresh at every look. */
static struct {
	int adapter, power, current, nlevels, levels[5], ccx, version[3], switch_off, naps, nprofiles;
	char iface[64], mac[32], guid[64], driver[64], description[64];
	struct ap aps[MAX_APS];
	INTEL_WLAN_PROFILE profiles[MAX_PROFILES];
} air;

/* The driver's own state. */
static int radio = 1, associated, trace_on, registered, ms_client;
static uint8_t associated_bssid[6];
static INTEL_WLAN_PROFILE stored[MAX_PROFILES];
static int nstored;
static INTEL_SCAN_LIST scan_list;
static INTEL_ADAPTER_LIST adapter_list;

/* The profile fields that a `profile` line may set, by their names in INTEL_WLAN_PROFILE. */
#define FIELD(name) { #name, offsetof(INTEL_WLAN_PROFILE, name), sizeof(((INTEL_WLAN_PROFILE *)0)->name) }
static const struct { const char *name; size_t offset, size; } fields[] = {
	FIELD(szProfileName), FIELD(szESSID), FIELD(eOpMode), FIELD(eAuthMode), FIELD(dwCiscoFeatures),
	FIELD(eAlgorithm), FIELD(usKeyID), FIELD(eUserAlgorithm), FIELD(szPsk),
	FIELD(szWep1), FIELD(szWep2), FIELD(szWep3), FIELD(szWep4),
	FIELD(szPassphrase1), FIELD(szPassphrase2), FIELD(szPassphrase3), FIELD(szPassphrase4),
	FIELD(bDot1xEnabled), FIELD(sDot1xAlgorithm), FIELD(sDot1xTunAlgorithm), FIELD(eDot1xCredMode),
	FIELD(eDot1xChallengeType), FIELD(eDot1xPasswordMode), FIELD(szDot1xUsername), FIELD(szDot1xPassword),
	FIELD(szDomain), FIELD(szDot1xRoamingUsername), FIELD(szDot1xServerName),
	FIELD(bDot1xIntermCertAllowed), FIELD(bDot1xSubDomainAllowed), FIELD(bDhcpEnabled),
	FIELD(szStaticIp), FIELD(szSubnetMask), FIELD(szGatewayIp), FIELD(bAutoDnsEnabled),
	FIELD(szPrimaryDns), FIELD(szSecondaryDns),
};

static void copy(char *to, const char *from, size_t size)
{
	snprintf(to, size, "%s", from);
}

/* The driver's defaults for a new profile. */
static void init_profile(INTEL_WLAN_PROFILE *p)
{
	memset(p, 0, sizeof *p);
	p->eOpMode = 1;
	p->dwProfileType = 1;
	p->eUserAlgorithm = 1;
	p->bAutoProvision = p->bDhcpEnabled = p->bAutoDnsEnabled = 1;
}

static void set_field(INTEL_WLAN_PROFILE *p, const char *assignment)
{
	const char *value = strchr(assignment, '=');
	size_t i;

	if (!value)
		return;
	for (i = 0; i < sizeof fields / sizeof fields[0]; i++) {
		char *at = (char *)p + fields[i].offset;

		if (strlen(fields[i].name) != (size_t)(value - assignment) ||
		    strncmp(fields[i].name, assignment, value - assignment))
			continue;
		if (fields[i].name[0] == 's' && fields[i].name[1] == 'z')
			copy(at, value + 1, fields[i].size);
		else if (fields[i].size == 2)
			*(uint16_t *)at = (uint16_t)strtol(value + 1, NULL, 0);
		else
			*(int32_t *)at = (int32_t)strtol(value + 1, NULL, 0);
	}
}

static void read_ap(char **word, int n)
{
	struct ap *ap = &air.aps[air.naps];
	int i;

	if (n < 8 || air.naps == MAX_APS)
		return;
	memset(ap, 0, sizeof *ap);
	copy(ap->ssid, word[1], sizeof ap->ssid);
	sscanf(word[2], "%hhx:%hhx:%hhx:%hhx:%hhx:%hhx", &ap->bssid[0], &ap->bssid[1], &ap->bssid[2],
	       &ap->bssid[3], &ap->bssid[4], &ap->bssid[5]);
	ap->channel = atoi(word[3]);
	ap->rssi = atoi(word[4]);
	ap->band = word[5][0] == 'a' ? 1 : word[5][0] == 'b' ? 2 : 3;
	ap->auth = atoi(word[6]);
	ap->cipher = atoi(word[7]);
	for (i = 8; i < n; i++) {
		if (!strncmp(word[i], "key=", 4))
			copy(ap->key, word[i] + 4, sizeof ap->key);
		else if (!strcmp(word[i], "hidden"))
			ap->hidden = 1;
	}
	air.naps++;
}

static void read_line(char *line)
{
	char *word[64];
	int n = 0, i;

	line[strcspn(line, "#\r\n")] = 0;
	for (char *w = strtok(line, " \t"); w && n < 64; w = strtok(NULL, " \t"))
		word[n++] = w;
	if (n == 0)
		return;
	if (!strcmp(word[0], "adapter") && n >= 6) {
		air.adapter = 1;
		copy(air.iface, word[1], sizeof air.iface);
		copy(air.mac, word[2], sizeof air.mac);
		copy(air.guid, word[3], sizeof air.guid);
		copy(air.driver, word[4], sizeof air.driver);
		for (i = 5; i < n; i++) {
			size_t used = strlen(air.description);
			snprintf(air.description + used, sizeof air.description - used, "%s%s", i > 5 ? " " : "", word[i]);
		}
	} else if (!strcmp(word[0], "power") && n >= 2) {
		air.power = 1;
		air.current = atoi(word[1]);
		for (i = 2; i < n && air.nlevels < 5; i++)
			air.levels[air.nlevels++] = atoi(word[i]);
	} else if (!strcmp(word[0], "ccx") && n >= 2) {
		air.ccx = 1;
		sscanf(word[1], "%d.%d.%d", &air.version[0], &air.version[1], &air.version[2]);
	} else if (!strcmp(word[0], "switch") && n >= 2) {
		air.switch_off = !strcmp(word[1], "off");
	} else if (!strcmp(word[0], "ap")) {
		read_ap(word, n);
	} else if (!strcmp(word[0], "profile") && air.nprofiles < MAX_PROFILES) {
		init_profile(&air.profiles[air.nprofiles]);
		for (i = 1; i < n; i++)
			set_field(&air.profiles[air.nprofiles], word[i]);
		air.nprofiles++;
	}
}

static void read_air(void)
{
	const char *path = getenv("CTW001P_AIR");
	FILE *file = path ? fopen(path, "r") : NULL;
	char line[4096];

	memset(&air, 0, sizeof air);
	if (!file)
		return;
	while (fgets(line, sizeof line, file))
		read_line(line);
	fclose(file);
}

static int radio_on(void)
{
	return air.adapter && radio && !air.switch_off;
}

/* The AP that the adapter is associated with; the association ends when the AP leaves the air or
 * the radio goes off. */
static struct ap *associated_ap(void)
{
	int i;

	read_air();
	for (i = 0; associated && radio_on() && i < air.naps; i++)
		if (!memcmp(air.aps[i].bssid, associated_bssid, 6))
			return &air.aps[i];
	associated = 0;
	return NULL;
}

/* Associates by the air that the caller has just read. */
static int associate(const char *ssid, int auth, const char *secret)
{
	int i;

	for (i = 0; radio_on() && i < air.naps; i++) {
		struct ap *ap = &air.aps[i];

		if (strcmp(ap->ssid, ssid) || (auth && ap->auth != auth) || (ap->key[0] && strcmp(ap->key, secret)))
			continue;
		memcpy(associated_bssid, ap->bssid, 6);
		return associated = 1;
	}
	return 0;
}

/* The secret that a profile gives: the 802.1X password, the WEP key that usKeyID selects, or the
 * pre-shared key. */
static const char *secret_of(const INTEL_WLAN_PROFILE *p)
{
	const char *hex[] = { p->szWep1, p->szWep2, p->szWep3, p->szWep4 };
	const char *passphrase[] = { p->szPassphrase1, p->szPassphrase2, p->szPassphrase3, p->szPassphrase4 };

	if (p->bDot1xEnabled)
		return p->szDot1xPassword;
	if (p->eAlgorithm >= 2 && p->eAlgorithm <= 5)
		return p->usKeyID < 1 || p->usKeyID > 4 ? "" :
		       p->eUserAlgorithm == 0 ? hex[p->usKeyID - 1] : passphrase[p->usKeyID - 1];
	return p->szPsk;
}

/* The air's profiles, then those given by SetProfile; the same name replaces. */
static INTEL_WLAN_PROFILE merged[2 * MAX_PROFILES];

static int user_profiles(void)
{
	int n = air.nprofiles, i, j;

	memcpy(merged, air.profiles, n * sizeof *merged);
	for (i = 0; i < nstored; i++) {
		for (j = 0; j < n && strcmp(merged[j].szProfileName, stored[i].szProfileName); j++)
			;
		merged[j] = stored[i];
		if (j == n)
			n++;
	}
	return n;
}

static void set_bstr(char **bstr, const char *text)
{
	size_t n = strlen(text);
	char *block = malloc(4 + n + 2);

	if (*bstr)
		free(*bstr - 4);
	*(uint32_t *)block = (uint32_t)n;
	memcpy(block + 4, text, n + 1);
	block[5 + n] = 0;
	*bstr = block + 4;
}

static void format_bssid(char *to, size_t size, const uint8_t *b)
{
	snprintf(to, size, "%02X:%02X:%02X:%02X:%02X:%02X", b[0], b[1], b[2], b[3], b[4], b[5]);
}

BOOL EnumerateDevices(INTEL_ADAPTER_LIST **list)
{
	static INTEL_ADAPTER_LIST_ENTRY entry;

	read_air();
	memset(&entry, 0, sizeof entry);
	copy(entry.szAdapterName, air.iface, sizeof entry.szAdapterName);
	copy(entry.szAdapterDescription, air.description, sizeof entry.szAdapterDescription);
	copy(entry.szAdapterClsguid, air.guid, sizeof entry.szAdapterClsguid);
	entry.bPROSetEnabled = 1;
	adapter_list.Count = air.adapter;
	adapter_list.adapter = &entry;
	*list = &adapter_list;
	return 1;
}

BOOL WLANGetMacAddr(char **mac)
{
	read_air();
	if (!air.adapter)
		return 0;
	set_bstr(mac, air.mac);
	return 1;
}

BOOL GetVersionNumber(const char *description, char **version, char **vendor)
{
	(void)vendor;
	read_air();
	if (!air.adapter || !description || strcmp(description, air.description))
		return 0;
	set_bstr(version, air.driver);
	return 1;
}

BOOL GetCCX(int32_t *current, INTEL_TX_POWER_LEVEL *levels, INTEL_CCX_VERSION_NUMBER *version)
{
	int i;

	read_air();
	if (!air.adapter || !air.power)
		return 0;
	*current = air.current;
	levels->ulSize = air.nlevels;
	for (i = 0; i < air.nlevels; i++)
		levels->PowerLevelDbm[i] = air.levels[i];
	version->major = (uint8_t)air.version[0];
	version->middle = (uint8_t)air.version[1];
	version->minor = (uint8_t)air.version[2];
	return 1;
}

BOOL GetPowerMode(void)
{
	read_air();
	return radio_on();
}

BOOL SetPowerMode(int32_t mode)
{
	radio = mode != 0;
	associated &= radio;
	return 1;
}

BOOL WLANDisassociate(void)
{
	associated = 0;
	return 1;
}

static BOOL get_ap_list(INTEL_SCAN_LIST **list)
{
	static INTEL_SCAN_LIST_ENTRY entries[MAX_APS];
	int i;

	read_air();
	scan_list.Count = radio_on() ? air.naps : 0;
	scan_list.network = entries;
	for (i = 0; i < scan_list.Count; i++) {
		struct ap *ap = &air.aps[i];
		INTEL_SCAN_LIST_ENTRY *e = &entries[i];

		memset(e, 0, sizeof *e);
		copy(e->szSSID, ap->hidden ? "" : ap->ssid, sizeof e->szSSID);
		memcpy(e->btBSSID, ap->bssid, 6);
		e->eBand = ap->band;
		e->eOpMode = 1;
		e->sRssi = (int16_t)ap->rssi;
		e->bEncrypted = (ap->cipher & ~1) != 0;
		e->AuthLevel = ap->auth;
		e->UnicastEncryptionLevel = e->MulticastEncryptionLevel = ap->cipher;
		e->usChannelId = (uint16_t)ap->channel;
		e->bStealth = ap->hidden;
	}
	*list = &scan_list;
	return 1;
}

BOOL GetAPList(INTEL_SCAN_LIST **list)
{
	return get_ap_list(list);
}

BOOL GetAPList2(INTEL_SCAN_LIST **list)
{
	return get_ap_list(list);
}

BOOL InitializeWlanProfile(INTEL_WLAN_PROFILE *profile)
{
	init_profile(profile);
	return 1;
}

BOOL SetProfile(const INTEL_WLAN_PROFILE *profile)
{
	int i;

	if (!profile->szESSID[0])
		return 0;
	for (i = 0; i < nstored && strcmp(stored[i].szProfileName, profile->szProfileName); i++)
		;
	if (i == MAX_PROFILES)
		return 0;
	stored[i] = *profile;
	if (i == nstored)
		nstored++;
	return 1;
}

BOOL SetAssociatedAP(const char *name)
{
	int n, i;

	read_air();
	n = user_profiles();
	for (i = 0; i < n; i++)
		if (!strcmp(merged[i].szProfileName, name))
			return associate(merged[i].szESSID, merged[i].eAuthMode, secret_of(&merged[i]));
	return 0;
}

BOOL IsConnected(void)
{
	return associated_ap() != NULL;
}

BOOL GetAssociatedAP(char **bssid)
{
	struct ap *ap = associated_ap();
	char text[32];

	if (!ap)
		return 0;
	format_bssid(text, sizeof text, ap->bssid);
	set_bstr(bssid, text);
	return 1;
}

BOOL GetSignalStrength(INTEL_SIGNAL_PARAMETERS *signal)
{
	static const int floor[] = { -50, -60, -70, -80, -90 };
	struct ap *ap = associated_ap();
	int i;

	if (!ap)
		return 0;
	signal->iValue = ap->rssi;
	for (i = 0; i < 5 && ap->rssi < floor[i]; i++)
		;
	signal->eQuality = 6 - i; /* excellent (6) down to out of range (1) */
	return 1;
}

static int32_t counter(const char *name)
{
	char path[256];
	long long value = 0;
	FILE *file;

	snprintf(path, sizeof path, "/sys/class/net/%s/statistics/%s", air.iface, name);
	file = fopen(path, "r");
	if (file) {
		if (fscanf(file, "%lld", &value) != 1)
			value = 0;
		fclose(file);
	}
	return (int32_t)value;
}

BOOL GetPackets(INTEL_TX_RX_STATS *stats)
{
	read_air();
	if (!air.adapter)
		return 0;
	stats->TxStats.dwTotalPackets = counter("tx_packets");
	stats->RxStats.dwTotalPackets = counter("rx_packets");
	return 1;
}

/* Fills the caller's array, or gives only the count when there is none. */
BOOL GetMurocUserProfiles(INTEL_WLAN_PROFILE *profiles, int32_t *total)
{
	int n;

	read_air();
	n = user_profiles();
	if (profiles) {
		if (n > *total)
			n = *total;
		memcpy(profiles, merged, n * sizeof *merged);
	}
	*total = n;
	return 1;
}

/* Nothing of the 802.1X configuration program runs here, so there is nothing to release. */
void ReleaseConfigExe(void)
{
}

BOOL EnableMicrosoftClient(BOOL enabled)
{
	ms_client = enabled;
	return 1;
}

BOOL InitializeTraceEvent(void)
{
	return trace_on = 1;
}

BOOL StartTraceEvent(void)
{
	return trace_on;
}

BOOL UnInitializeTraceEvent(void)
{
	trace_on = 0;
	return 1;
}

BOOL RegisterMuroc(void)
{
	return registered = 1;
}

int32_t GetRegisterStatusMuroc(void)
{
	return registered;
}

/* For the host SDK's replacement (ZMUtilities): whether the adapter of that class GUID is here, and
 * the BSSID of the AP it is associated with ("" when none). */
BOOL StandInAdapterBssid(const char *guid, char *bssid, int32_t size)
{
	struct ap *ap = associated_ap();

	bssid[0] = 0;
	if (!air.adapter || strcmp(guid, air.guid))
		return 0;
	if (ap)
		format_bssid(bssid, size, ap->bssid);
	return 1;
}

/* For the zero-config service's stand-in: association by SSID and secret. */
BOOL StandInAssociate(const char *ssid, const char *secret)
{
	read_air();
	return associate(ssid, 0, secret);
}
