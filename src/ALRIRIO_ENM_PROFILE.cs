/*
 * Lays out one network profile as nested value types whose strings are fixed char buffers and
 * whose lists are inline arrays. The whole profile is one contiguous unmanaged block that can be
 * zeroed with default, filled in place and passed by address. Sizes come from the constants on
 * ALRIRIO_ENM_PROFILE. Strings are null-terminated UTF-16, except the two proxy addresses, which
 * are single-byte. Lists never grow: nAP, nSharedFolderCount and nLaunchProgramCount are set
 * alongside however many of the fixed slots are filled.
 */
using System.Runtime.CompilerServices;

namespace eNet
{
    // one network profile, as a native caller hands it in by pointer: one fixed-size block
    public unsafe struct ALRIRIO_ENM_PROFILE
    {
        public const int MAX_PATH = 260;            // paths and names
        public const int MAX_SSID = 33;             // 32 characters and the terminating null
        /// <summary>
        /// Slot counts for the three inline arrays; the count fields must stay within these bounds,
        /// because the arrays are fixed in size.
        /// </summary>
        public const int MAX_AP = 16;
        public const int MAX_SHARED_FOLDER = 16;
        public const int MAX_LAUNCH_PROGRAM = 16;

        /// <summary>
        /// 260 chars, that is 520 bytes inline, so a name keeps at most 259 characters before its
        /// null.
        /// </summary>
        public fixed char szName[MAX_PATH];
        public ENM_LAN_SETTING LANSetting;
        public ENM_WLAN_SETTING WLANSetting;
        /// <summary>
        /// Each b flag is a separate field from the block after it, so clearing a flag leaves that
        /// block's contents in place.
        /// </summary>
        public bool bPPPoE;
        public ENM_PPPOE_SETTING PPPoESetting;
        public bool bFirewallSetting;
        public bool bProxy;
        public ENM_PROXY_SETTING ProxySetting;
        public bool bSharedFolder;
        /// <summary>
        /// Number of SharedFolder slots in use, at most MAX_SHARED_FOLDER.
        /// </summary>
        public int nSharedFolderCount;
        public ENM_SHARED_FOLDER_ARRAY SharedFolder;
        public bool bPrinter;
        public fixed char szDefaultPrinter[MAX_PATH];
        public bool bLaunchProgram;
        public int nLaunchProgramCount;
        public ENM_LAUNCH_PROGRAM_ARRAY LaunchProgram;
        public bool b3G_GPRS_Setting;
        public ENM_GPRS3G_SETTING GPRS3GSetting;
    }

    public struct ENM_IPADDRESS
    {
        public byte field0;
        public byte field1;
        public byte field2;
        public byte field3;
    }

    public struct ENM_MACADDRESS
    {
        public byte field0;
        public byte field1;
        public byte field2;
        public byte field3;
        public byte field4;
        public byte field5;
    }

    public struct ENM_TCPIP_SETTING
    {
        public ENM_IPADDRESS IPAddress;
        public ENM_IPADDRESS SubnetMask;
        public ENM_IPADDRESS DefaultGateway;
        public ENM_MACADDRESS GatewayMACAddr;
        public ENM_IPADDRESS GatewayIPAddr;
        public ENM_IPADDRESS PriDNSAddress;
        public ENM_IPADDRESS SecDNSAddress;
    }

    public struct ENM_LAN_SETTING
    {
        public bool bDHCP;
        public bool bAutoDNS;
        public ENM_TCPIP_SETTING TCPIPSetting;
    }

    public unsafe struct ENM_AP
    {
        public fixed char szSSID[ALRIRIO_ENM_PROFILE.MAX_SSID];
        public bool bOpen;
        public bool bManual;
    }

    /// <summary>
    /// Makes the struct 16 consecutive ENM_AP values indexed as ap[0] to ap[15]; the indexer checks
    /// the range and throws past it.
    /// </summary>
    [InlineArray(ALRIRIO_ENM_PROFILE.MAX_AP)]
    public struct ENM_AP_ARRAY
    {
        /// <summary>
        /// This sole field is element 0; an inline array struct must declare exactly one field.
        /// </summary>
        private ENM_AP m_ap;
    }

    public struct ENM_WLAN_SETTING
    {
        public int nAP;
        public ENM_AP_ARRAY ap;
        public bool bDHCP;
        public bool bAutoDNS;
        public ENM_TCPIP_SETTING TCPIPSetting;
    }

    public unsafe struct ENM_PPPOE_SETTING
    {
        public bool bUseCustomizeProgram;
        public fixed char szCustomProgramPath[ALRIRIO_ENM_PROFILE.MAX_PATH];
        public fixed char szConnName[ALRIRIO_ENM_PROFILE.MAX_PATH];
    }

    public unsafe struct ENM_PROXY_SETTING
    {
        public bool bAutoDetect;
        public bool bUseAutoConfigScript;
        /// <summary>
        /// Each element is one byte, so only characters below 128 keep their value when copied in.
        /// </summary>
        public fixed sbyte szAutoConfigScriptAddress[ALRIRIO_ENM_PROFILE.MAX_PATH];    // ANSI
        public bool bUseProxyServer;
        public fixed sbyte szProxyServerAddress[ALRIRIO_ENM_PROFILE.MAX_PATH];         // ANSI
        /// <summary>
        /// Port number, such as 8080 in the tests.
        /// </summary>
        public int nServerport;
    }

    public unsafe struct ENM_SHARED_FOLDER
    {
        public fixed char szSharedName[ALRIRIO_ENM_PROFILE.MAX_PATH];
        public fixed char szSharedFolder[ALRIRIO_ENM_PROFILE.MAX_PATH];
    }

    [InlineArray(ALRIRIO_ENM_PROFILE.MAX_SHARED_FOLDER)]
    public struct ENM_SHARED_FOLDER_ARRAY
    {
        private ENM_SHARED_FOLDER m_folder;
    }

    public unsafe struct ENM_LAUNCH_PROGRAM
    {
        public fixed char szProgram[ALRIRIO_ENM_PROFILE.MAX_PATH];
    }

    [InlineArray(ALRIRIO_ENM_PROFILE.MAX_LAUNCH_PROGRAM)]
    public struct ENM_LAUNCH_PROGRAM_ARRAY
    {
        private ENM_LAUNCH_PROGRAM m_program;
    }

    public unsafe struct ENM_GPRS3G_SETTING
    {
        /// <summary>
        /// Holds an eCode.ConnTypeSetting value as a plain int, so values outside the enum are
        /// accepted here.
        /// </summary>
        public int nConnTypeSetting;
        public fixed char szConnName[ALRIRIO_ENM_PROFILE.MAX_PATH];
        public fixed char szModemName[ALRIRIO_ENM_PROFILE.MAX_PATH];
        public fixed char szUserName[ALRIRIO_ENM_PROFILE.MAX_PATH];
        /// <summary>
        /// Kept as plain text in the struct; only the dump output hides it.
        /// </summary>
        public fixed char szPassword[ALRIRIO_ENM_PROFILE.MAX_PATH];
        public fixed char szPhoneNumber[ALRIRIO_ENM_PROFILE.MAX_PATH];
        public fixed char szAPN[ALRIRIO_ENM_PROFILE.MAX_PATH];
        public bool bDHCP;
        public bool bAutoDNS;
        public ENM_TCPIP_SETTING TCPIPSetting;
    }
}
