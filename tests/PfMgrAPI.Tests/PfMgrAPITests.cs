/*
 * Exercises PfMgrAPI end to end on real files. The constructor writes a plain XML list with a
 * version and one 3G connection and encodes it into the database each test uses; Dispose removes
 * the folder. Helpers build profiles in zeroed fixed-size structs and pin paths and names into
 * char pointers for each call. The tests pin down return codes as well as data: 0 for success, 87
 * for a missing file or an empty or null argument, 3 for an unknown name, 1 for a file that isn't
 * an encoded database, 11 and 122 for short buffers, and 2 when Encode's plain file is missing.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

namespace eNet.Tests
{
    // each test has its own database in a temporary folder
    public unsafe class PfMgrAPITests : IDisposable
    {
        /// <summary>
        /// Holds no profiles at first; the 3G connection entry and the version give get3GAPN and
        /// readVersion something to read.
        /// </summary>
        private const string szPlainXml = "<ALRIRIO_ENM_PROFILES><Version>0026</Version>"
            + "<GPRS3GConn><Name>Orange</Name><APN>orange.fr</APN></GPRS3GConn></ALRIRIO_ENM_PROFILES>";
        /// <summary>
        /// The SSID name here is the key that APExists and getAPSetting look up.
        /// </summary>
        private const string szWLANProfile = "<WLANProfile xmlns=\"http://www.microsoft.com/networking/WLAN/profile/v1\">"
            + "<name>Home Net</name><SSIDConfig><SSID><name>Home Net</name></SSID></SSIDConfig></WLANProfile>";

        private readonly string m_szFolder;
        private readonly string m_szPlain;
        private readonly string m_szDatabase;
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own API object as well as
        /// its own database.
        /// </summary>
        private readonly PfMgrAPI m_pApi = new PfMgrAPI();

        /// <summary>
        /// Changes the process's native environment through libc, so this class expects a platform
        /// where libc resolves.
        /// </summary>
        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        [DllImport("libc")]
        private static extern int unsetenv(string name);

        public PfMgrAPITests()
        {
            // The prefix only names the folder; each call makes a new unique one.
            m_szFolder = Directory.CreateTempSubdirectory("pfmgr").FullName;
            m_szPlain = Path.Combine(m_szFolder, "plain.txt");
            m_szDatabase = Path.Combine(m_szFolder, "profile.dat");
            File.WriteAllText(m_szPlain, szPlainXml);
            // Encode must succeed here, since every test starts from this database.
            Assert.Equal(0, m_pApi.Encode(m_szPlain, m_szDatabase));
        }

        public void Dispose()
        {
            // The API is disposed before the folder is removed, and the recursive delete also
            // takes the subfolders tests make.
            m_pApi.Dispose();
            Directory.Delete(m_szFolder, true);
        }

        /// <summary>
        /// Needs room for Length + 1 chars, since the null goes after the last character.
        /// </summary>
        private static void Copy(char* pDest, string szValue)
        {
            for (int i = 0; i < szValue.Length; i++)
            {
                pDest[i] = szValue[i];
            }
            pDest[szValue.Length] = '\0';
        }

        /// <summary>
        /// The cast keeps only each char's low byte, so 'é' (0xE9) becomes -23; text for the
        /// single-byte proxy fields has to stay below 128.
        /// </summary>
        private static void CopyAnsi(sbyte* pDest, string szValue)
        {
            for (int i = 0; i < szValue.Length; i++)
            {
                pDest[i] = (sbyte)szValue[i];
            }
            pDest[szValue.Length] = 0;
        }

        private static ENM_IPADDRESS Ip(byte b0, byte b1, byte b2, byte b3)
        {
            return new ENM_IPADDRESS { field0 = b0, field1 = b1, field2 = b2, field3 = b3 };
        }

        /// <summary>
        /// A zeroed profile with a name and one access point, so every other field reads back as
        /// empty or false.
        /// </summary>
        private static ALRIRIO_ENM_PROFILE NewProfile(string szName, string szSSID)
        {
            ALRIRIO_ENM_PROFILE profile = default;
            Copy(profile.szName, szName);
            profile.WLANSetting.nAP = 1;
            Copy(profile.WLANSetting.ap[0].szSSID, szSSID);
            return profile;
        }

        // every section set
        private static ALRIRIO_ENM_PROFILE FullProfile(string szName)
        {
            // Starting from NewProfile keeps the shared SSID in ap[0], which lets the find-by-SSID
            // test match this profile alongside Home.
            ALRIRIO_ENM_PROFILE profile = NewProfile(szName, "Joe's AP");
            profile.LANSetting.TCPIPSetting.IPAddress = Ip(192, 168, 1, 20);
            profile.LANSetting.TCPIPSetting.SubnetMask = Ip(255, 255, 255, 0);
            profile.LANSetting.TCPIPSetting.DefaultGateway = Ip(192, 168, 1, 1);
            profile.LANSetting.TCPIPSetting.GatewayMACAddr = new ENM_MACADDRESS { field0 = 0x00, field1 = 0x1A, field2 = 0x2B, field3 = 0x3C, field4 = 0x4D, field5 = 0x5E };
            profile.LANSetting.TCPIPSetting.PriDNSAddress = Ip(8, 8, 8, 8);
            profile.LANSetting.TCPIPSetting.SecDNSAddress = Ip(8, 8, 4, 4);
            // Raised to 2 so the second access point filled below is counted.
            profile.WLANSetting.nAP = 2;
            Copy(profile.WLANSetting.ap[1].szSSID, "Office AP");
            profile.WLANSetting.ap[1].bOpen = true;
            profile.WLANSetting.ap[1].bManual = true;
            profile.WLANSetting.bDHCP = true;
            profile.WLANSetting.bAutoDNS = true;
            profile.WLANSetting.TCPIPSetting.SubnetMask = Ip(255, 255, 0, 0);
            profile.bPPPoE = true;
            profile.PPPoESetting.bUseCustomizeProgram = true;
            Copy(profile.PPPoESetting.szCustomProgramPath, "C:\\dialer.exe");
            Copy(profile.PPPoESetting.szConnName, "DSL");
            profile.bFirewallSetting = true;
            profile.bProxy = true;
            profile.ProxySetting.bAutoDetect = true;
            profile.ProxySetting.bUseAutoConfigScript = true;
            // The proxy addresses are single-byte buffers, so they take CopyAnsi.
            CopyAnsi(profile.ProxySetting.szAutoConfigScriptAddress, "http://wpad.local/proxy.pac");
            profile.ProxySetting.bUseProxyServer = true;
            CopyAnsi(profile.ProxySetting.szProxyServerAddress, "proxy.local");
            profile.ProxySetting.nServerport = 8080;
            profile.bSharedFolder = true;
            profile.nSharedFolderCount = 2;
            Copy(profile.SharedFolder[0].szSharedName, "docs");
            Copy(profile.SharedFolder[0].szSharedFolder, "C:\\docs");
            Copy(profile.SharedFolder[1].szSharedName, "music");
            Copy(profile.SharedFolder[1].szSharedFolder, "D:\\music");
            profile.bPrinter = true;
            Copy(profile.szDefaultPrinter, "LaserJet");
            profile.bLaunchProgram = true;
            profile.nLaunchProgramCount = 2;
            Copy(profile.LaunchProgram[0].szProgram, "mail.exe");
            Copy(profile.LaunchProgram[1].szProgram, "chat.exe");
            profile.b3G_GPRS_Setting = true;
            // The ISP type keeps the APN; APNIsKeptOnlyForTheISPConnectionType shifts this by one
            // to see the APN dropped.
            profile.GPRS3GSetting.nConnTypeSetting = (int)eCode.ConnTypeSetting.CStringArray_UseISP;
            Copy(profile.GPRS3GSetting.szConnName, "Orange");
            Copy(profile.GPRS3GSetting.szModemName, "USB Modem");
            Copy(profile.GPRS3GSetting.szUserName, "user");
            // DumpProfileMasksThePassword checks that this value never shows up in the dump.
            Copy(profile.GPRS3GSetting.szPassword, "s3cret");
            Copy(profile.GPRS3GSetting.szPhoneNumber, "*99#");
            Copy(profile.GPRS3GSetting.szAPN, "orange.fr");
            profile.GPRS3GSetting.bDHCP = true;
            profile.GPRS3GSetting.TCPIPSetting.PriDNSAddress = Ip(1, 1, 1, 1);
            return profile;
        }

        /// <summary>
        /// The profile arrives by value, so the API gets the address of this copy and the caller's
        /// struct never changes.
        /// </summary>
        private int Add(ALRIRIO_ENM_PROFILE profile)
        {
            fixed (char* pDb = m_szDatabase)
            {
                return m_pApi.addProfileData(pDb, &profile);
            }
        }

        private int Query(string szName, ALRIRIO_ENM_PROFILE* pProfile)
        {
            fixed (char* pDb = m_szDatabase, pName = szName)
            {
                return m_pApi.queryProfileData(pDb, pName, pProfile);
            }
        }

        /// <summary>
        /// Asserts success so tests can compare the returned list directly.
        /// </summary>
        private Collection<string> Names()
        {
            Collection<string> szNames = new Collection<string>();
            fixed (char* pDb = m_szDatabase)
            {
                Assert.Equal(0, m_pApi.getAllProfileNames(pDb, szNames));
            }
            return szNames;
        }

        [Fact]
        public void EncodeMakesADatabaseAndDecodeReadsItBack()
        {
            // Decode must give back the exact text Encode read, and the raw file must not show the
            // root tag, so the text is not stored as plain text.
            Assert.Equal(szPlainXml, m_pApi.Decode(m_szDatabase));
            Assert.DoesNotContain("ALRIRIO_ENM_PROFILES", File.ReadAllText(m_szDatabase));
        }

        [Fact]
        public void AddProfileReplacesAProfileOfTheSameName()
        {
            // Names match without regard to case: adding OFFICE replaces Office instead of adding
            // a second entry, the stored name takes the new spelling, and the lowercase query
            // finds the new SSID and printer.
            Assert.Equal(0, Add(NewProfile("Office", "Corp")));
            ALRIRIO_ENM_PROFILE replaced = NewProfile("OFFICE", "Guest");
            replaced.bPrinter = true;
            Copy(replaced.szDefaultPrinter, "LaserJet");
            Assert.Equal(0, Add(replaced));

            Assert.Equal(new[] { "OFFICE" }, Names());
            ALRIRIO_ENM_PROFILE read = default;
            Assert.Equal(0, Query("office", &read));
            Assert.Equal("Guest", new string(read.WLANSetting.ap[0].szSSID));
            Assert.Equal("LaserJet", new string(read.szDefaultPrinter));
        }

        [Fact]
        public void ModifyProfileRenamesIt()
        {
            Add(NewProfile("Office", "Corp"));
            Add(NewProfile("Home", "HomeNet"));
            ALRIRIO_ENM_PROFILE renamed = NewProfile("Work", "Corp2");
            // The old name is given in lowercase; the expected order puts the renamed profile
            // after Home, at the end of the list.
            fixed (char* pDb = m_szDatabase, pOld = "office")
            {
                Assert.Equal(0, m_pApi.modifyProfileData(pDb, pOld, &renamed));
            }
            Assert.Equal(new[] { "Home", "Work" }, Names());
        }

        [Fact]
        public void DeleteProfileRemovesOnlyThatProfile()
        {
            Add(NewProfile("Office", "Corp"));
            Add(NewProfile("Home", "HomeNet"));
            // Deleting by the uppercase name still finds Office and leaves Home.
            fixed (char* pDb = m_szDatabase, pName = "OFFICE")
            {
                Assert.Equal(0, m_pApi.deleteProfileData(pDb, pName));
            }
            Assert.Equal(new[] { "Home" }, Names());
        }

        [Fact]
        public void QueryProfileReadsBackEverySection()
        {
            ALRIRIO_ENM_PROFILE profile = FullProfile("Office");
            Assert.Equal(0, Add(profile));

            ALRIRIO_ENM_PROFILE read = default;
            Assert.Equal(0, Query("Office", &read));
            // Comparing the two dumps checks every printed field at once; the lines after
            // spot-check a single-byte field and the second shared folder slot.
            Assert.Equal(m_pApi.dumpProfile(&profile), m_pApi.dumpProfile(&read));
            Assert.Equal("proxy.local", new string(read.ProxySetting.szProxyServerAddress));
            Assert.Equal("music", new string(read.SharedFolder[1].szSharedName));
        }

        [Fact]
        public void ProfileNamesGoIntoACollectionOrACharBuffer()
        {
            Add(NewProfile("Office", "Corp"));
            Add(NewProfile("Home", "HomeNet"));
            // Names come back in the order the profiles were added.
            Assert.Equal(new[] { "Office", "Home" }, Names());

            // The buffer form writes each name followed by a null: Office (6) + 1 + Home (4) + 1
            // gives 12, which nSize carries back out.
            char* pBuffer = stackalloc char[32];
            int nSize = 32;
            fixed (char* pDb = m_szDatabase)
            {
                Assert.Equal(0, m_pApi.getAllProfileNames(pDb, pBuffer, &nSize));
            }
            Assert.Equal(12, nSize);
            Assert.Equal("Office\0Home\0", new string(pBuffer, 0, nSize));
        }

        [Fact]
        public void ProfileExistsWhateverTheCaseOfItsName()
        {
            Add(NewProfile("Office", "Corp"));
            fixed (char* pDb = m_szDatabase, pUpper = "OFFICE", pOther = "Home")
            {
                Assert.True(m_pApi.isProfileExist(pDb, pUpper));
                Assert.False(m_pApi.isProfileExist(pDb, pOther));
            }
        }

        [Fact]
        public void FindProfilesByAPFillsEachProfileOfTheSSID()
        {
            // Office, built by FullProfile, and Home share the SSID while the third profile
            // doesn't, so two of the three slots fill, in the order added, each with the whole
            // stored profile.
            Add(FullProfile("Office"));
            Add(NewProfile("Cafe", "Free WiFi"));
            Add(NewProfile("Home", "Joe's AP"));

            // A managed array works once pinned; nItem goes in as its length, 3.
            ALRIRIO_ENM_PROFILE[] found = new ALRIRIO_ENM_PROFILE[3];
            int nItem = found.Length;
            fixed (char* pDb = m_szDatabase, pSSID = "Joe's AP")
            fixed (ALRIRIO_ENM_PROFILE* pFound = found)
            {
                Assert.Equal(0, m_pApi.FindProfilesByAP(pDb, pSSID, pFound, &nItem));
                Assert.Equal(2, nItem);
                Assert.Equal("Office", new string(pFound[0].szName));
                Assert.Equal("LaserJet", new string(pFound[0].szDefaultPrinter));
                Assert.Equal("Home", new string(pFound[1].szName));
                Assert.Equal("Joe's AP", new string(pFound[1].WLANSetting.ap[0].szSSID));
                Assert.False(pFound[1].bPrinter);
            }
        }

        [Fact]
        public void ExportWritesThePlainXmlBesideTheDatabase()
        {
            // A copy in its own subfolder keeps the export's output apart; the export is expected
            // to write profile.xml next to profile.dat.
            string szFolder = Directory.CreateDirectory(Path.Combine(m_szFolder, "enm.d")).FullName;
            string szDatabase = Path.Combine(szFolder, "profile.dat");
            File.Copy(m_szDatabase, szDatabase);
            fixed (char* pDb = szDatabase)
            {
                Assert.Equal(0, m_pApi.exportProfile2Txt(pDb));
            }
            // Contains rather than Equal, so the exported file may hold more than the plain text.
            Assert.Contains(szPlainXml, File.ReadAllText(Path.Combine(szFolder, "profile.xml")));

            // a database with no extension keeps its encoded file and gets the .xml beside it
            File.Move(szDatabase, Path.Combine(szFolder, "profile"));
            // The outer temp folder must still lack enm.xml afterwards, checked below along with
            // Decode.
            fixed (char* pDb = Path.Combine(szFolder, "profile"))
            {
                Assert.Equal(0, m_pApi.exportProfile2Txt(pDb));
            }
            Assert.Equal(szPlainXml, m_pApi.Decode(Path.Combine(szFolder, "profile")));
            Assert.False(File.Exists(Path.Combine(m_szFolder, "enm.xml")));
        }

        [Fact]
        public void ReadVersionGivesTheDatabaseVersion()
        {
            // Sixteen chars leave room for the four-digit version and its null.
            char* pVersion = stackalloc char[16];
            fixed (char* pDb = m_szDatabase)
            {
                Assert.Equal(0, m_pApi.readVersion(pDb, pVersion));
            }
            Assert.Equal("0026", new string(pVersion));
        }

        [Fact]
        public void OnlyAnEncodedFileIsAProfileDatabase()
        {
            // The .none path is never created.
            fixed (char* pDb = m_szDatabase, pPlain = m_szPlain, pMissing = m_szDatabase + ".none")
            {
                Assert.True(m_pApi.isProfileDatabaseExisted(pDb));
                Assert.False(m_pApi.isProfileDatabaseExisted(pMissing));
                // The plain text file exists but isn't accepted as a database, so existence and
                // format are separate checks.
                Assert.True(m_pApi.iseNMProfileDatabase(pDb));
                Assert.False(m_pApi.iseNMProfileDatabase(pPlain));
                Assert.False(m_pApi.iseNMProfileDatabase(pMissing));
            }
        }

        [Fact]
        public void CheckSumIsAppendedReadAndStripped()
        {
            uint nCheckSum = 0;
            fixed (char* pDb = m_szDatabase)
            {
                // A written checksum makes the file fail the database check; writing 0 is expected
                // to take it off again, as Decode then returns the original text.
                Assert.Equal(0, m_pApi.WriteCheckSum(pDb, 0xCAFE1234));
                Assert.Equal(0, m_pApi.ReadCheckSum(pDb, &nCheckSum));
                Assert.Equal(0xCAFE1234, nCheckSum);
                Assert.False(m_pApi.iseNMProfileDatabase(pDb));
                Assert.Equal(0, m_pApi.WriteCheckSum(pDb, 0));
            }
            Assert.Equal(szPlainXml, m_pApi.Decode(m_szDatabase));
        }

        [Fact]
        public void WindowsAndProgramFilesFoldersComeFromTheEnvironment()
        {
            // WINDIR gives the Windows path; with ProgramFiles unset, the expected program files
            // path is an empty string, so the buffer comes back holding just a null.
            setenv("WINDIR", "/srv/win", 1);
            unsetenv("ProgramFiles");
            // 260 chars, the MAX_PATH size used throughout.
            char* pPath = stackalloc char[260];
            m_pApi.getWindowPath(pPath);
            Assert.Equal("/srv/win", new string(pPath));
            m_pApi.getProgramFilePath(pPath);
            Assert.Equal("", new string(pPath));
        }

        [Fact]
        public void WLANProfileXmlIsKeptBySSID()
        {
            fixed (char* pDb = m_szDatabase)
            {
                // Nothing is stored at first; after addAPSetting the SSID Home Net is found. The
                // XML read back gains a declaration and indentation, shown by the newline and six
                // spaces before the nested name, and an unknown SSID gives an empty string, not
                // null.
                Assert.False(m_pApi.APExists(pDb, "Home Net"));
                Assert.Equal(0, m_pApi.addAPSetting(pDb, szWLANProfile));
                Assert.True(m_pApi.APExists(pDb, "Home Net"));
                string szXml = m_pApi.getAPSetting(pDb, "Home Net");
                Assert.StartsWith("<?xml version=\"1.0\"?><WLANProfile", szXml);
                Assert.Contains("<SSID>\n      <name>Home Net</name>", szXml);
                Assert.Equal(string.Empty, m_pApi.getAPSetting(pDb, "Other"));
            }
        }

        [Fact]
        public void Get3GAPNGivesTheAPNOfAConnection()
        {
            fixed (char* pDb = m_szDatabase, pOrange = "Orange", pOther = "Vodafone")
            {
                // The APN comes back in unmanaged memory the caller frees with
                // Marshal.FreeHGlobal; an unknown connection name gives a null pointer, compared
                // with == because Assert.Null takes no pointers.
                char* pApn = m_pApi.get3GAPN(pDb, pOrange);
                Assert.Equal("orange.fr", new string(pApn));
                Marshal.FreeHGlobal((IntPtr)pApn);
                Assert.True(m_pApi.get3GAPN(pDb, pOther) == null);
            }
        }

        [Fact]
        public void DumpProfileMasksThePassword()
        {
            ALRIRIO_ENM_PROFILE profile = FullProfile("Office");
            // The dump starts with the profile name, indents fields with tabs and prints asterisks
            // in place of the password.
            string szDump = m_pApi.dumpProfile(&profile);
            Assert.StartsWith("Profile Name: Office", szDump);
            Assert.Contains("\tProxyServerAddress: proxy.local", szDump);
            Assert.Contains("\tPassword:  ********", szDump);
            Assert.DoesNotContain("s3cret", szDump);
        }

        [Fact]
        public void MissingFileEmptyOrNullArgumentGives87()
        {
            // The calls pass a missing file, an empty name or a null pointer next to otherwise
            // valid arguments; Encode instead returns 2 when its plain file is missing.
            ALRIRIO_ENM_PROFILE profile = NewProfile("Office", "Corp");
            int nSize = 0;
            uint nCheckSum;
            fixed (char* pDb = m_szDatabase, pMissing = m_szDatabase + ".none", pEmpty = "", pName = "Office")
            {
                Assert.Equal(87, m_pApi.queryProfileData(pMissing, pName, &profile));
                Assert.Equal(87, m_pApi.queryProfileData(pDb, pEmpty, &profile));
                Assert.Equal(87, m_pApi.queryProfileData(pDb, pName, null));
                Assert.Equal(87, m_pApi.addProfileData(pMissing, &profile));
                Assert.Equal(87, m_pApi.modifyProfileData(pDb, pEmpty, &profile));
                Assert.Equal(87, m_pApi.deleteProfileData(pDb, pEmpty));
                Assert.Equal(87, m_pApi.getAllProfileNames(pMissing, new Collection<string>()));
                Assert.Equal(87, m_pApi.getAllProfileNames(pDb, null));
                Assert.Equal(87, m_pApi.getAllProfileNames(pMissing, null, &nSize));
                Assert.Equal(87, m_pApi.FindProfilesByAP(pDb, pName, null, null));
                Assert.Equal(87, m_pApi.exportProfile2Txt(pMissing));
                Assert.Equal(87, m_pApi.readVersion(pDb, null));
                Assert.Equal(87, m_pApi.WriteCheckSum(pMissing, 1));
                Assert.Equal(87, m_pApi.ReadCheckSum(pMissing, &nCheckSum));
                Assert.Equal(87, m_pApi.addAPSetting(pDb, string.Empty));
            }
            Assert.Equal(2, m_pApi.Encode(m_szPlain + ".none", m_szDatabase));
        }

        [Fact]
        public void UnknownProfileNameGives3()
        {
            // An unknown name gives 3 for both query and delete, and the failed delete leaves the
            // list alone.
            Add(NewProfile("Office", "Corp"));
            ALRIRIO_ENM_PROFILE read = default;
            Assert.Equal(3, Query("Home", &read));
            fixed (char* pDb = m_szDatabase, pName = "Home")
            {
                Assert.Equal(3, m_pApi.deleteProfileData(pDb, pName));
            }
            Assert.Equal(new[] { "Office" }, Names());
        }

        [Fact]
        public void ShortBuffersGiveTheSizeNeeded()
        {
            // Both profiles share Corp, so two matches exist. The 8-char buffer can't hold the 12
            // chars needed, so the call returns 11, sets nSize to 12, and the first name still
            // reads back as Office.
            Add(NewProfile("Office", "Corp"));
            Add(NewProfile("Home", "Corp"));
            char* pBuffer = stackalloc char[8];
            int nSize = 8;
            ALRIRIO_ENM_PROFILE one = default;
            int nItem = 1;
            fixed (char* pDb = m_szDatabase, pSSID = "Corp")
            {
                Assert.Equal(11, m_pApi.getAllProfileNames(pDb, pBuffer, &nSize));
                Assert.Equal(12, nSize);
                Assert.Equal("Office", new string(pBuffer));

                // A one-slot array gets 122 with nItem raised to 2, and a null array with any
                // count does the same, so passing null asks for the count. The check on one
                // afterwards shows nothing is copied into a short array.
                Assert.Equal(122, m_pApi.FindProfilesByAP(pDb, pSSID, &one, &nItem));
                Assert.Equal(2, nItem);
                nItem = 5;
                Assert.Equal(122, m_pApi.FindProfilesByAP(pDb, pSSID, null, &nItem));
                Assert.Equal(2, nItem);
            }
            Assert.Equal(0, one.szName[0]);
        }

        [Fact]
        public void AFileThatIsNotADatabaseGivesFailure()
        {
            // The plain file exists but is not encoded, so reads fail with 1 and get3GAPN gives a
            // null pointer, unlike the 87 for a missing file.
            ALRIRIO_ENM_PROFILE read = default;
            char* pVersion = stackalloc char[16];
            fixed (char* pPlain = m_szPlain, pName = "Orange")
            {
                Assert.Equal(1, m_pApi.queryProfileData(pPlain, pName, &read));
                Assert.Equal(1, m_pApi.getAllProfileNames(pPlain, new Collection<string>()));
                Assert.Equal(1, m_pApi.readVersion(pPlain, pVersion));
                Assert.Equal(1, m_pApi.exportProfile2Txt(pPlain));
                Assert.True(m_pApi.get3GAPN(pPlain, pName) == null);
            }
        }

        [Fact]
        public void APNIsKeptOnlyForTheISPConnectionType()
        {
            // One past the ISP type: the APN is dropped on the way in, while the phone number from
            // the same block still reads back.
            ALRIRIO_ENM_PROFILE profile = FullProfile("Office");
            profile.GPRS3GSetting.nConnTypeSetting = (int)eCode.ConnTypeSetting.CStringArray_UseISP + 1;
            Add(profile);
            ALRIRIO_ENM_PROFILE read = default;
            Assert.Equal(0, Query("Office", &read));
            Assert.Equal("", new string(read.GPRS3GSetting.szAPN));
            Assert.Equal("*99#", new string(read.GPRS3GSetting.szPhoneNumber));
        }
    }
}
