/*
 * Keeps network profiles in one XML database file. The file is read by passing its path to the
 * Crypto object's Decode, which returns the XML text, and after edits the text goes back out
 * through EncryptFileW with the same path. Pointer-based entry points take null-terminated UTF-16
 * paths and names, and they fill or read fixed-layout ALRIRIO_ENM_PROFILE structs owned by the
 * caller. insertProfile turns a struct into a Profile element, and the XPathReadProfile pair turns
 * one back by walking siblings in the same order, so writer and readers share one element order.
 * WLANProfile entries and an optional trailing four-byte checksum live in the same file.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Xml.XPath;


namespace eNet
{
    /// <summary>
    /// Public methods return numeric status codes: 0 for success, and 87 (named
    /// ERROR_INVALID_PARAMETER where a constant is declared) for a missing file or a bad pointer.
    /// Other values, such as 1, 2 or 2016, report a caught exception. The database methods catch
    /// exceptions, log them through writelog and turn them into a status, so a failure shows only
    /// in the return value and, when logging is on, in the log. Dispose closes the handle writelog
    /// waits on.
    /// </summary>
    public class PfMgrAPI :IDisposable
    {
        /// <summary>
        /// A complete database text holding a Version element, an empty Password element and one
        /// Profile named Auto. That profile has DHCP and automatic DNS on, every address field zero
        /// and every optional feature off. Its Profile children follow the order insertProfile
        /// writes and the readers walk. The one difference is that GPRS3GSetting has no Type child,
        /// which the readers only look for when Use3GGPRS is true.
        /// </summary>
        const string szProfile = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
            "<ALRIRIO_ENM_PROFILES>" +
            "<Version>0026</Version>" +
            "<Password></Password>" +
            "<Profile>" +
            "  <Name>Auto</Name>" +
            "  <LANSetting>" +
            "    <DHCPEnabled>true</DHCPEnabled>" +
            "    <AutoDNS>true</AutoDNS>" +
            "    <IPAddress>" +
            "      <nField0>0</nField0>" +
            "      <nField1>0</nField1>" +
            "      <nField2>0</nField2>" +
            "      <nField3>0</nField3>" +
            "    </IPAddress>" +
            "    <SubnetMask>" +
            "      <nField0>0</nField0>" +
            "      <nField1>0</nField1>" +
            "      <nField2>0</nField2>" +
            "      <nField3>0</nField3>" +
            "    </SubnetMask>" +
            "    <DefaultGateway>" +
            "      <nField0>0</nField0>" +
            "      <nField1>0</nField1>" +
            "      <nField2>0</nField2>" +
            "      <nField3>0</nField3>" +
            "    </DefaultGateway>" +
            "    <GatewayMACAddr>" +
            "      <nField0>0</nField0>" +
            "      <nField1>0</nField1>" +
            "      <nField2>0</nField2>" +
            "      <nField3>0</nField3>" +
            "      <nField4>0</nField4>" +
            "      <nField5>0</nField5>" +
            "    </GatewayMACAddr>" +
            "    <GatewayIPAddr>" +
            "      <nField0>0</nField0>" +
            "      <nField1>0</nField1>" +
            "      <nField2>0</nField2>" +
            "      <nField3>0</nField3>" +
            "    </GatewayIPAddr>" +
            "    <PriDNSAddress>" +
            "      <nField0>0</nField0>" +
            "      <nField1>0</nField1>" +
            "      <nField2>0</nField2>" +
            "      <nField3>0</nField3>" +
            "    </PriDNSAddress>" +
            "    <SecDNSAddress>" +
            "      <nField0>0</nField0>" +
            "      <nField1>0</nField1>" +
            "      <nField2>0</nField2>" +
            "      <nField3>0</nField3>" +
            "    </SecDNSAddress>" +
            "  </LANSetting>" +
            "  <WLANSetting>" +
            "    <SSIDCount>0</SSIDCount>" +
            "    <APSetting>" +
            "    </APSetting>" +
            "    <DHCPEnabled>true</DHCPEnabled>" +
            "    <AutoDNS>true</AutoDNS>" +
            "    <IPAddress>" +
            "      <nField0>0</nField0>" +
            "      <nField1>0</nField1>" +
            "      <nField2>0</nField2>" +
            "      <nField3>0</nField3>" +
            "    </IPAddress>" +
            "    <SubnetMask>" +
            "      <nField0>0</nField0>" +
            "      <nField1>0</nField1>" +
            "      <nField2>0</nField2>" +
            "      <nField3>0</nField3>" +
            "    </SubnetMask>" +
            "    <DefaultGateway>" +
            "      <nField0>0</nField0>" +
            "      <nField1>0</nField1>" +
            "      <nField2>0</nField2>" +
            "      <nField3>0</nField3>" +
            "    </DefaultGateway>" +
            "    <PriDNSAddress>" +
            "      <nField0>0</nField0>" +
            "      <nField1>0</nField1>" +
            "      <nField2>0</nField2>" +
            "      <nField3>0</nField3>" +
            "    </PriDNSAddress>" +
            "    <SecDNSAddress>" +
            "      <nField0>0</nField0>" +
            "      <nField1>0</nField1>" +
            "      <nField2>0</nField2>" +
            "      <nField3>0</nField3>" +
            "    </SecDNSAddress>" +
            "  </WLANSetting>" +
            "  <UsePPPoE>false</UsePPPoE>" +
            "  <PPPoESetting>" +
            "    <UseCustomizeProgram>false</UseCustomizeProgram>" +
            "    <CustomProgramPath></CustomProgramPath>" +
            "    <ConnName></ConnName>" +
            "    <RASENTRY></RASENTRY>" +
            "    <RASCREDENTIALS></RASCREDENTIALS>" +
            "  </PPPoESetting>" +
            "  <UseWindowsFirewall>false</UseWindowsFirewall>" +
            "  <UseProxy>false</UseProxy>" +
            "  <ProxySetting>" +
            "    <AutoDetectEnabled>false</AutoDetectEnabled>" +
            "    <UseAutoConfigScript>false</UseAutoConfigScript>" +
            "    <AutoConfigScriptAddress></AutoConfigScriptAddress>" +
            "    <UseProxyServer>false</UseProxyServer>" +
            "    <ProxyServerAddress></ProxyServerAddress>" +
            "    <Serverport></Serverport>" +
            "  </ProxySetting>" +
            "  <UseSharedFolder>false</UseSharedFolder>" +
            "  <SharedFolderSetting>" +
            "    <SharedFolderCount>0</SharedFolderCount>" +
            "  </SharedFolderSetting>" +
            "  <UsePrinter>false</UsePrinter>" +
            "  <DefaultPrinter></DefaultPrinter>" +
            "  <UseProgram>false</UseProgram>" +
            "  <ProgramSetting>" +
            "    <ProgramCount>0</ProgramCount>" +
            "  </ProgramSetting>" +
            "  <Use3GGPRS>false</Use3GGPRS>" +
            "  <GPRS3GSetting>" +
            "    <ConnName></ConnName>" +
            "    <ModemName></ModemName>" +
            "    <UserName></UserName>" +
            "    <Password></Password>" +
            "    <PhoneNumber>*99***1#</PhoneNumber>" +
            "    <Apn>internet</Apn>" +
            "  </GPRS3GSetting>" +
            "</Profile>" +
            "</ALRIRIO_ENM_PROFILES>";

        #region unmanaged
        /// <summary>
        /// Answers whether any Profile in the database has a Name equal to ProfileName, ignoring
        /// case, so "home" matches a stored "Home". A null fileName becomes an empty string through
        /// new string(char*), and File.Exists is false for that, so the method returns false
        /// without logging. A null ProfileName also gives false. A decode or parse exception is
        /// logged and reported as false too, so false cannot tell a missing profile from an
        /// unreadable file.
        /// </summary>
        unsafe public bool isProfileExist(char* fileName, char* ProfileName)
        {
            bool isExist = false;

            // The log lines inside this block are written only when the file exists and a name was
            // given. A missing file therefore leaves no Enter or Leave entries in the log.
            if (File.Exists(new string(fileName)) && ProfileName != null)
            {
                writelog("Enter isProfileExist() => PfDatabasePath: " + new string(fileName));
                try
                {
                    // The file is never parsed from disk directly. Decode receives the path, its
                    // text is wrapped in a StringReader, and XmlReader streams it forward only, so
                    // the scan stops at the first match instead of loading the whole database.
                    XmlReader r = XmlReader.Create(new System.IO.StringReader(m_pCryptoObj.Decode(new string(fileName))));
                    // ReadToFollowing finds Profile start tags anywhere in document order. The
                    // NodeType and Name test below confirms that the reader really stopped on a
                    // Profile element before its Name is read.
                    while (r.ReadToFollowing("Profile"))
                    {
                        if (r.NodeType == XmlNodeType.Element && r.Name.Equals("Profile"))
                        {
                            // Relies on Name being a descendant of the Profile, which
                            // insertProfile always writes as the first child. ReadString then
                            // returns the text content of that Name element.
                            r.ReadToDescendant("Name");
                            // Passing true makes the comparison case-insensitive. addProfileData,
                            // modifyProfileData, deleteProfileData and queryProfileData use the
                            // same rule when they look for a profile by name.
                            if (string.Compare(r.ReadString(), new string(ProfileName), true) == 0)
                            {
                                isExist = true;
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    writelog(ex.Message);
                    writelog(ex.StackTrace);
                }
                finally
                {
                    // Runs on every path that entered the try, including the break on a match, so
                    // each logged Enter has a matching Leave.
                    writelog("Leave isProfileExist()");
                }
            }
            return isExist;           
        }

        /// <summary>
        /// Packs every profile name into the caller's buffer as consecutive null-terminated UTF-16
        /// strings. On entry *nSize is the capacity in characters; on normal completion it is
        /// overwritten with the total characters needed for all names, terminators included.
        /// Returns 87 for a missing file, 1 after a logged exception, 11 when the total exceeds the
        /// capacity, and 0 otherwise. A caller can call once with a small capacity to learn the
        /// size, then again with a buffer that large.
        /// </summary>
        unsafe public int getAllProfileNames(char* fileName, char* pfNameList, int *nSize)
        {
            const int ERROR_SUCCESS = 0;
            const int ERROR_INVALID_PARAMETER = 87;
            // Total characters needed for all names, including one terminator per name. It keeps
            // growing even after the buffer is full and is what the caller reads back in *nSize.
            int nSizeNeed = 0;
            uint nSpace;
            char *ptr;

            int ret = ERROR_SUCCESS;
            // nSpace counts the characters still free. It starts at the caller's capacity and
            // shrinks by the length of each name actually copied.
            nSpace = (uint)*nSize;

            if (!File.Exists(new string(fileName)))
            {
                // A missing file returns before *nSize is touched, so the caller's capacity value
                // is left as it was.
                return ERROR_INVALID_PARAMETER;
            }

            writelog("Enter getAllProfileNames(TCHAR*) => PfDatabasePath: " + new string(fileName));

            try
            {
                // read file
                XmlReader r = XmlReader.Create(new System.IO.StringReader(m_pCryptoObj.Decode(new string(fileName))));

                // Each pass of this loop handles one Profile in file order, so names are packed in
                // the same order getAllProfileNames(Collection) reports them.
                while ( r.ReadToFollowing("Profile") )
                {
                    if ( r.NodeType == XmlNodeType.Element &&
                        r.Name.Equals("Profile") )
                    {
                        r.ReadToDescendant("Name");
                        string str = r.ReadString();

                        // allocate memory
                        char* pfName = (char*)Marshal.StringToHGlobalUni(str).ToPointer();
                        // get string len
                        ptr = pfName;
                        // The managed string is copied to unmanaged memory only to measure it by
                        // scanning for the terminating zero. The length below counts that zero, so
                        // "Home" gives len 5.
                        while (*ptr != '\0')
                        {
                            ptr++;
                        }
                        // Pointer difference plus one: for "Home" the scan stops 4 characters in,
                        // so len is 4 + 1 = 5.
                        uint len = (uint)(ptr - pfName + 1);

                        // Example with names "Home" and "Office" and capacity 8: Home needs 5 and
                        // is copied, leaving 3; Office needs 7 and is not copied, yet its 7 still
                        // raises nSizeNeed to 12. A name that does not fit is skipped without
                        // ending the loop. With capacity 6 and the order Office then Home, Office
                        // is skipped and Home is packed at the start of the buffer.
                        if (nSpace >= len)
                        {                   
                            // copy to pf name
                            char* src = pfName;
                            char* dest = pfNameList;
                            char readChar;
                            // Copies up to and including the terminator, so the next name starts
                            // right after this name's zero character.
                            do
                            {
                                readChar = *src;
                                *dest = readChar;
                                src = src + 1;
                                dest = dest + 1;
                            } while (readChar != '\0');
                            // Advancing by len, which includes the terminator, places each name
                            // directly after the previous one's zero.
                            pfNameList = pfNameList + len;
                            // nSpace only shrinks by names actually copied, so a skipped long name
                            // leaves its space for later names.
                            nSpace -= len;
                        }      
                        // Counted whether or not the copy happened, so nSizeNeed ends as the size
                        // for every name in the file.
                        nSizeNeed += (int)len;
                        // Frees the temporary unmanaged copy used for measuring. The caller's
                        // buffer holds its own copy, so nothing points into the freed block.
                        Marshal.FreeHGlobal((IntPtr)pfName);
                    }
                } // end of while
                r.Close();

                // Compared with the original capacity, not with nSpace, because nSizeNeed is the
                // full total. With capacity 8 and a need of 12 this returns 11 and reports 12.
                if (nSizeNeed > *nSize)
                {
                    // insufficient buffer
                    *nSize = nSizeNeed;
                    ret = 11;
                }

                *nSize = nSizeNeed;

            }
            catch (Exception ex)
            {
                writelog(ex.Message);
                writelog(ex.StackTrace);
                // After an exception *nSize keeps the value the caller passed, because the
                // assignment above is skipped. Names copied before the failure may already be in
                // the buffer.
                ret = 1;
            }
            finally
            {
                writelog("Leave getAllProfileNames()");
            }

            return ret;
        }
        /// <summary>
        /// Appends every profile name in file order to szPfNames without clearing it first, so
        /// items from earlier calls stay in front. Names keep their stored case, and duplicates are
        /// kept. Returns 87 for a missing file or a null collection, 1 after a logged exception,
        /// and 0 otherwise. Names added before a failure remain in the collection.
        /// </summary>
        unsafe public int getAllProfileNames(char* fileName, Collection<string> szPfNames)
        {
            const int ERROR_SUCCESS = 0;
            const int ERROR_INVALID_PARAMETER = 87;
            int ret = ERROR_SUCCESS;

            if (File.Exists(new string(fileName)) && szPfNames != null)
            {
                writelog("Enter getAllProfileNames(Collection<String^>^) => PfDatabasePath: " + new string(fileName));
                try
                {
                    // read file
                    XmlReader r = XmlReader.Create(new System.IO.StringReader(m_pCryptoObj.Decode(
                        new string(fileName))));

                    // Same forward-only scan as the buffer overload, so both overloads see the
                    // names in the same order.
                    while ( r.ReadToFollowing("Profile") )
                    {
                        if ( r.NodeType == XmlNodeType.Element &&
                            r.Name.Equals("Profile") )
                        {
                            // Name is taken as the first Name descendant of each Profile, which
                            // insertProfile writes as the Profile's first child.
                            r.ReadToDescendant("Name");
                            string szPfName = r.ReadString();
                            szPfNames.Add(szPfName);  
                        }
                    } // end of while
                    r.Close();
                }
                catch (Exception ex)
                {
                    writelog(ex.Message);
                    writelog(ex.StackTrace);
                    ret = 1;
                }
                finally
                {
                    writelog("Leave getAllProfileNames()");
                }
            }
            else
            {
                // A null szPfNames is reported as 87, the same code as a missing file, and nothing
                // is logged for either case.
                ret = ERROR_INVALID_PARAMETER;
            }

            return ret;
        }
        /// <summary>
        /// Replaces or adds one profile. The struct's name is read as a string from the start of
        /// pProfile, a stored Profile whose Name matches it case-insensitively is removed, and
        /// insertProfile appends a new Profile built from the struct at the end of the root. The
        /// whole document is then serialised and handed to EncryptFileW with the same path. Returns
        /// 87 for a missing file or null pProfile, 1 after a logged exception in either phase, and
        /// 0 otherwise.
        /// </summary>
        unsafe public int addProfileData(char* fileName, void* pProfile)
        {
            XmlDocument mxDoc = null;
            int ret;
            string szFileName;

            szFileName = new string(fileName);
            // new string((char*)pProfile) relies on szName being the struct's first field, the
            // same cast dumpProfile uses. A null pProfile gives an empty string here, and the
            // check below then returns 87.
            string szProfileName= new string((char*)pProfile);

            if ( File.Exists(szFileName) && pProfile != null)
            {
                writelog("Enter addProfileData => PfDatabasePath: " + szFileName);

                // Logs the managed call stack and the full profile text, so the log shows which
                // caller changed the database and with what values. dumpProfile masks the GPRS
                // password.
                writelog(System.Environment.StackTrace);
                writelog(dumpProfile(pProfile));

                try
                {
                    // The document exists before anything is decoded, so mxDoc is never null in
                    // the second phase. If Decode or LoadXml throws, mxDoc is an empty document;
                    // insertProfile then finds no root and throws, the second catch sets ret to 1,
                    // and nothing is handed to EncryptFileW.
                    mxDoc = new XmlDocument();
                    // read file
                    mxDoc.LoadXml(m_pCryptoObj.Decode(szFileName));

                    // The absolute path only finds Profile elements that are direct children of
                    // the ALRIRIO_ENM_PROFILES root, which is where insertProfile places them.
                    // WLANProfile siblings are not selected.
                    XmlNodeList xNodeList = mxDoc.SelectNodes("/ALRIRIO_ENM_PROFILES/Profile");

                    if (xNodeList != null)
                    {
                        for (int i = 0; i < xNodeList.Count; ++i)
                        {
                            // The as-cast skips any node that is not an element; the query itself
                            // only selects elements.
                            XmlElement elem = xNodeList[i] as XmlElement;

                            if (elem != null)
                            {
                                XmlNode ndName = elem.SelectSingleNode("Name");

                                if (ndName != null)
                                {
                                    // Matching ignores case, so saving a profile named "HOME"
                                    // replaces a stored "Home", and the new element carries the
                                    // struct's spelling.
                                    if (string.Compare(szProfileName, ndName.InnerText, true) == 0)
                                    {                // delete profile
                                        // The old element is removed rather than edited in place,
                                        // and insertProfile appends the new one at the end of the
                                        // root. A saved profile therefore moves to the last
                                        // position in the order getAllProfileNames reports.
                                        elem.ParentNode.RemoveChild(elem);
                                    }
                                }
                            }
                        }                        
                    }
                }
                catch (Exception ex)
                {
                    writelog(ex.Message);
                    writelog(ex.StackTrace);
                    ret = 1;
                }

                // insert new profile
                try
                {
                    // The second phase runs even when the first one failed, which is how the
                    // empty-document case described above ends in ret 1.
                    ALRIRIO_ENM_PROFILE* m_pProfile = (ALRIRIO_ENM_PROFILE*)pProfile;
                    insertProfile(mxDoc, m_pProfile);

                    //write to file
                    StringWriter sw = new StringWriter();
                    // Saving into a StringWriter gives the whole document as one string, because
                    // EncryptFileW is called with text and a destination path rather than with a
                    // stream.
                    mxDoc.Save(sw);                  
                    m_pCryptoObj.EncryptFileW(sw.ToString(), szFileName);

                    // 0 is set only after EncryptFileW returned, so it covers removal, insertion
                    // and the write-back.
                    ret = 0;

                }
                catch (Exception ex)
                {
                    writelog(ex.Message);
                    writelog(ex.StackTrace);
                    ret = 1;
                }

                writelog(string.Format("Profile:{0} successfully added!", 
                    new string(((ALRIRIO_ENM_PROFILE*)pProfile)->szName)));

                return ret;
            }

            return 87;
        }

        /// <summary>
        /// Same remove-then-append flow as addProfileData, but the element removed is the one named
        /// oldProfileName. A rename therefore drops the old name and appends the struct under its
        /// new szName. If no profile has oldProfileName, nothing is removed and the struct is still
        /// appended. Returns 87 for a missing file, a null or empty old name, or a null pProfile; 1
        /// after a logged exception; and 0 otherwise.
        /// </summary>
        unsafe public int modifyProfileData(char* fileName, char* oldProfileName, void* pProfile)
        {
            XmlDocument mxDoc = null;
            // Both outcomes of the second phase overwrite this 3, so it never reaches the caller.
            int ret = 3;
            string szFileName;
            string szOldProfileName;
 
            szFileName = new string(fileName);
            // A null oldProfileName becomes an empty string here, and the IsNullOrEmpty test below
            // turns that into 87.
            szOldProfileName = new string(oldProfileName);

            if ( File.Exists(szFileName) && 
                !string.IsNullOrEmpty(szOldProfileName) && 
                pProfile != null)
            {
                writelog("Enter modifyProfileData => PfDatabasePath: " + szFileName);                
                writelog(System.Environment.StackTrace);
                writelog(dumpProfile(pProfile));

                try
                {
                    mxDoc = new XmlDocument();
                    // read file
                    mxDoc.LoadXml(m_pCryptoObj.Decode(szFileName));

                    XmlNodeList xNodeList = mxDoc.SelectNodes("/ALRIRIO_ENM_PROFILES/Profile");

                    if (xNodeList != null)
                    {
                        for (int i = 0; i < xNodeList.Count; ++i)
                        {
                            XmlElement elem = xNodeList[i] as XmlElement;
                            if (elem != null)
                            {
                                XmlNode ndName = elem.SelectSingleNode("Name");
                                if (ndName != null)
                                {
                                    // Only elements named oldProfileName, compared
                                    // case-insensitively, are removed. Another stored profile that
                                    // already has the struct's new name stays in place. After such
                                    // a rename both elements are in the file, and readers that
                                    // stop at the first match return the one that comes earlier.
                                    if (string.Compare(szOldProfileName, ndName.InnerText, true) == 0)
                                    {
                                        // delete profile
                                        elem.ParentNode.RemoveChild(elem);
                                    }
                                }                                
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    writelog(ex.Message);
                    writelog(ex.StackTrace);
                    ret = 1;
                }

                // insert new profile
                try
                {
                    ALRIRIO_ENM_PROFILE* m_pProfile = (ALRIRIO_ENM_PROFILE*)pProfile;
                    // insertProfile builds every child from the struct alone, so nothing is
                    // carried over from the removed element. The caller must pass the complete
                    // profile, not only the changed fields.
                    insertProfile(mxDoc, m_pProfile);

                    //write to file
                    StringWriter sw = new StringWriter();
                    mxDoc.Save(sw);
                    m_pCryptoObj.EncryptFileW(sw.ToString(), szFileName);

                    // As in addProfileData, success means the document was rebuilt and handed to
                    // EncryptFileW without an exception.
                    ret = 0;

                }
                catch (Exception ex)
                {
                    writelog(ex.Message);
                    writelog(ex.StackTrace);
                    ret = 1;
                }

                writelog(string.Format("Profile:{0} successfully modified!",
                    new string(((ALRIRIO_ENM_PROFILE*)pProfile)->szName)));

                return ret;
            }
            return 87;
        }

        /// <summary>
        /// Removes the first Profile whose Name matches profileName case-insensitively and writes
        /// the document back at once. Returns 0 after a removal, 3 when no profile matched (the
        /// file is then not rewritten), 87 for a missing file or an empty or null name, and 1 after
        /// a logged exception.
        /// </summary>
        unsafe public int deleteProfileData(char* fileName, char* profileName)
        {
            const int ERROR_SUCCESS = 0;
            const int ERROR_INVALID_PARAMETER = 87;
            // 3 stays as the result when the loop finishes without a match. That lets callers tell
            // "not found" apart from success and from errors.
            int ret = 3;
            string szFileName;
            string szProfileName;

            szFileName = new string(fileName);
            szProfileName = new string(profileName);

            if (File.Exists(szFileName) && !string.IsNullOrEmpty(szProfileName))
            {
                writelog("deleteProfileData(" + szProfileName + ") => PfDatabasePath: " 
                    + szFileName);

                try
                {
                    XmlDocument mxDoc = new XmlDocument();
                    // read file
                    mxDoc.LoadXml(m_pCryptoObj.Decode(szFileName));

                    // Selects only Profile children of the root, so WLANProfile entries with a
                    // similar name are never removed by this method.
                    XmlNodeList xNodeList = mxDoc.SelectNodes("/ALRIRIO_ENM_PROFILES/Profile");

                    if (xNodeList != null )
                    {
                        for (int i = 0; i < xNodeList.Count; ++i)
                        {
                            XmlElement elem = xNodeList[i] as XmlElement;

                            if (elem != null)
                            {
                                XmlNode ndName = elem.SelectSingleNode("Name");

                                if (ndName != null)
                                {
                                    if (string.Compare(szProfileName, ndName.InnerText, true) == 0)
                                    {                // delete profile
                                        // The save happens inside the loop right after the
                                        // removal, and the break stops at this first match. A
                                        // second profile with the same name, if there is one,
                                        // stays in the file.
                                        elem.ParentNode.RemoveChild(elem);

                                        //write to file
                                        StringWriter sw = new StringWriter();
                                        mxDoc.Save(sw);
                                        m_pCryptoObj.EncryptFileW(sw.ToString(), szFileName);
                                        ret = ERROR_SUCCESS;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                catch(Exception ex)
                {
                    writelog(ex.Message);
                    writelog(ex.StackTrace);
                    ret = 1;
                }

                return ret;
            }

            return ERROR_INVALID_PARAMETER;
        }
        /// <summary>
        /// Fills the caller's struct from the first Profile whose Name matches profileName
        /// case-insensitively. Returns 0 on a match, 3 when nothing matched, 87 for a missing file,
        /// an empty name or a null pProfile, and 1 after a logged exception. Only fields present in
        /// the file are written, and some address bytes are skipped when the first byte is zero, so
        /// the caller should clear the struct first. Profiles that do not match leave it untouched.
        /// </summary>
        unsafe public int queryProfileData(char* fileName, char* profileName, void* pProfile)
        {
            const int ERROR_SUCCESS = 0;
            const int ERROR_INVALID_PARAMETER = 87;
            // Stays 3 when every Profile was examined without a match.
            int ret = 3;
            string szFileName;
            string szProfileName;
            XmlReader r = null;

            szFileName = new string(fileName);
            szProfileName = new string(profileName);

            // The null and empty checks run on the managed copies made above; a null profileName
            // pointer has already become an empty string there.
            if (File.Exists(szFileName) && !string.IsNullOrEmpty(szProfileName) && pProfile != null)
            {
                writelog("Enter queryProfileData(" + szProfileName + ") => PfDatabasePath: "
                    + szFileName);

                try
                {
                    // A forward-only reader examines one Profile at a time; only the profile being
                    // compared is turned into a navigable tree.
                    r = XmlReader.Create(new System.IO.StringReader(m_pCryptoObj.Decode(szFileName)));

                    while (r.ReadToFollowing("Profile"))
                    {
                        // ReadSubtree gives XPathReadProfile a reader confined to this Profile,
                        // which it loads into a small XPath document rooted at Profile. Once that
                        // subtree has been read, the outer reader sits at this Profile's end, so
                        // the next ReadToFollowing finds the following Profile.
                        if (XPathReadProfile(r.ReadSubtree(), szProfileName, (ALRIRIO_ENM_PROFILE*)pProfile))
                        {
                            // The first match wins. Two profiles whose names differ only in case
                            // are never both returned, and the one earlier in the file is used.
                            ret = ERROR_SUCCESS;
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    writelog(ex.Message);
                    writelog(ex.StackTrace);
                    ret = 1;
                }
                finally
                {
                    // The reader is closed in finally, so it is also closed after the break on a
                    // match and after an exception.
                    if (r != null)
                    {
                        r.Close();
                    }
                    writelog("Leave queryProfileData()");
                }

                return ret;
            }

            return ERROR_INVALID_PARAMETER;
        }
        /// <summary>
        /// Fills an array of profile structs, one per AP entry whose SSID equals szSSID exactly.
        /// For each entry it finds the owning Profile's name and calls queryProfileData with it. On
        /// entry *nItem is the array length; on return it is the number of matching AP entries.
        /// Returns 0 on success, 122 with the count when the array is too small or pProfile is
        /// null, and 87 for a missing file, a null nItem or a logged exception.
        /// </summary>
        unsafe public int FindProfilesByAP(char* fileName, char* szSSID, void* pProfile, int* nItem)
        {
            const int ERROR_SUCCESS = 0;
            const int ERROR_INVALID_PARAMETER = 87;
            const int ERROR_INSUFFICIENT_BUFFER = 122;

            XmlReader xReader = null;

            string szFileName;
            szFileName = new string(fileName);

            if (File.Exists(szFileName) && nItem != null)
            {
                // Walking pointer into the caller's array. It advances by one struct per match, so
                // results land in consecutive elements in document order.
                ALRIRIO_ENM_PROFILE* m_pTempProfile = (ALRIRIO_ENM_PROFILE*)pProfile;

                writelog("Enter FindProfilesByAP() => PfDatabasePath: " + szFileName);

                writelog(System.Environment.StackTrace);
                
                int ret = ERROR_SUCCESS;

                try
                {
                    // Decode is called again here even though queryProfileData will decode the
                    // same file for every match below.
                    xReader = XmlReader.Create(new System.IO.StringReader(
                        m_pCryptoObj.Decode(new string(fileName))));

                    // An XPathDocument is built because the XPath query and the upward moves below
                    // need a navigable tree, which a forward-only reader cannot provide.
                    XPathDocument xPathDoc = new XPathDocument(xReader);
                    XPathNavigator myNavigator = xPathDoc.CreateNavigator();

                    // The SSID is inserted through toXPathLiteral so a quote in it cannot end the
                    // literal early; for an SSID of Bob's the predicate becomes [SSID="Bob's"].
                    // XPath string equality is case-sensitive, unlike the name matching used
                    // elsewhere in this class.
                    String str = String.Format("/ALRIRIO_ENM_PROFILES/Profile/WLANSetting/APSetting/AP[SSID={0}]", 
                        toXPathLiteral(new string(szSSID)));

                    // The path only reaches AP entries inside a Profile's WLANSetting. WLANProfile
                    // elements stored by addAPSetting are not part of this search.
                    XPathNodeIterator pNodeIter = myNavigator.Select(str);

                    if (pNodeIter != null)
                    {
                        // The count is of matching AP elements, not of profiles, so a profile
                        // listing the same SSID twice takes two slots and is filled twice.
                        // Example: 2 matches with *nItem 1 returns 122 and sets *nItem to 2. With
                        // pProfile null the else branch runs even when nothing matches, so a size
                        // probe always gets 122 along with the count, including a count of 0.
                        if (*nItem >= pNodeIter.Count && pProfile != null)
                        {
                            *nItem = pNodeIter.Count;

                            while (pNodeIter.MoveNext())
                            {
                                // The clone climbs to the Profile while the iterator keeps its own
                                // position for the next MoveNext.
                                XPathNavigator cloneNavigator = pNodeIter.Current.Clone();
                                cloneNavigator.MoveToParent();
                                cloneNavigator.MoveToParent();
                                // Three parent steps go from AP to APSetting, then to WLANSetting,
                                // then to Profile, mirroring the query path in reverse.
                                cloneNavigator.MoveToParent();      // Profile
                                // Relies on Name being the Profile's first child element, which
                                // insertProfile and the template both ensure. Value is then the
                                // profile name text.
                                cloneNavigator.MoveToFirstChild();  // Name

                                // The name is handed over as an unmanaged UTF-16 string because
                                // queryProfileData takes char pointers like the external callers
                                // do.
                                char* pfName = (char*)Marshal.StringToHGlobalUni(cloneNavigator.Value).ToPointer();
                                // Each call decodes and scans the database again and picks the
                                // first profile with that name, ignoring case. With n matches the
                                // file is decoded n + 1 times in total.
                                queryProfileData(fileName, pfName, m_pTempProfile);
                                // next item
                                m_pTempProfile = m_pTempProfile + 1;
                                // Freed after queryProfileData returns. That method copies the
                                // name into a managed string at its start, so this buffer is no
                                // longer needed.
                                Marshal.FreeHGlobal((IntPtr)pfName);
                            }
                        }
                        else
                        {
                            *nItem = pNodeIter.Count;
                            return ERROR_INSUFFICIENT_BUFFER;
                        }
                    }
                    else
                    {
                        *nItem = 0;
                    }
                }
                catch (Exception ex)
                {
                    writelog(ex.Message);
                    writelog(ex.StackTrace);
                    // A decode or parse failure is reported as 87, the same code as a missing file
                    // or a null nItem.
                    ret = ERROR_INVALID_PARAMETER;
                }
                finally
                {
                    // finally also runs on the early 122 return, so the reader is closed there
                    // too. That path skips the Leave log line below.
                    if (xReader != null)
                    {
                        xReader.Close();
                    }
                }
                writelog("Leave FindProfilesByAP()");

                return ret;
            }

            return ERROR_INVALID_PARAMETER;
        }
        /// <summary>
        /// Writes the decoded text of the database beside it under the same name with the extension
        /// changed to .xml; for example profiles.dat gives profiles.xml. File.CreateText overwrites
        /// an existing file, so a database that already has the .xml extension is replaced by its
        /// decoded text. Returns 87 when the database is missing, 1 after a logged exception, and 0
        /// otherwise.
        /// </summary>
        unsafe public int exportProfile2Txt(char* fileName)
        {
            const int ERROR_SUCCESS = 0;
            int ret = ERROR_SUCCESS;

            if (!File.Exists(new string(fileName)))
            {
                return 87;
            }

            string profile;
            string path;
            try
            {
                profile = m_pCryptoObj.Decode(new string(fileName));

                // ChangeExtension replaces only the last extension, so a name like data.v2.dat
                // becomes data.v2.xml in the same folder.
                path = Path.ChangeExtension(new string(fileName), ".xml");

                StreamWriter sw = File.CreateText(path);
                // WriteLine adds a line break after the text, so the exported file is one newline
                // longer than the decoded string.
                sw.WriteLine(profile);
                sw.Close();
            }
            catch (Exception ex)
            {
                writelog(ex.Message);
                writelog(ex.StackTrace);
                ret = 1;
            }

            return ret;
        }

        /// <summary>
        /// Copies the text of the first Version element in the database into the caller's UTF-16
        /// buffer, ending with a zero character. Returns 0 on success, 1 when no Version element
        /// exists or an exception was logged, and 87 for a missing file or a null buffer. The
        /// buffer's size is not passed in, so it must hold the version text plus one character.
        /// </summary>
        unsafe public int readVersion(char* fileName, char* version)
        {
            XmlReader r;

            if (File.Exists(new string(fileName)) && version != null)
            {
                string str;
                try
                {
                    r = XmlReader.Create(new System.IO.StringReader(m_pCryptoObj.Decode(new string(fileName))));
                    // ReadToFollowing searches the whole document in order, so the first Version
                    // element anywhere wins. The template places Version first under the root, and
                    // insertProfile writes no Version of its own.
                    while (r.ReadToFollowing("Version"))
                    {
                        if (r.NodeType == XmlNodeType.Element && r.Name.Equals("Version"))
                        {
                            str = r.ReadString();
                            // The managed string goes through unmanaged memory so it can be copied
                            // character by character into the caller's buffer.
                            char* src = (char*)Marshal.StringToHGlobalUni(str).ToPointer();
                            char* s = src;
                            char* d = version;
                            char n;

                            // Stops after writing the zero character. The same copy loop is used
                            // for every string field in this class.
                            do
                            {
                                n = *s;
                                *d = n;
                                s = s + 1;
                                d = d + 1;
                            } while (n != 0);
                            Marshal.FreeHGlobal((IntPtr)src);

                            // The reader is closed before the early return because this method has
                            // no finally block.
                            r.Close();

                            return 0;
                            
                        }
                    }
                    r.Close();
                }
                catch(Exception ex)
                {
                    writelog(ex.Message);
                    writelog(ex.StackTrace);
                }
                // Reached both when no Version element exists and after a logged exception, so
                // both cases return 1.
                return 1;

            }
            return 87;
        }
        /// <summary>
        /// Treats a file as a profile database when its decoded text contains an
        /// ALRIRIO_ENM_PROFILES element that the reader reaches before any parse error. A missing
        /// file gives false, and a decode or parse exception is logged and also gives false.
        /// </summary>
        unsafe public bool iseNMProfileDatabase(char* fileName)
        {
            if (!File.Exists(new string(fileName)))    {  return false; }
            try
            {
                XmlReader r = XmlReader.Create(new System.IO.StringReader(m_pCryptoObj.Decode(new string(fileName))));
                // ReadToFollowing looks at any depth, not only at the root. A text whose root has
                // another name but which nests an ALRIRIO_ENM_PROFILES element is also accepted.
                if (r.ReadToFollowing("ALRIRIO_ENM_PROFILES"))
                {
                    r.Close();
                    return true;
                }
            }
            catch (Exception ex)
            {
                writelog(ex.Message);
                writelog(ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Only checks existence on disk; it neither decodes nor validates the content. A null
        /// fileName becomes an empty string and gives false.
        /// </summary>
        unsafe public bool isProfileDatabaseExisted(char* fileName)
        {
            return File.Exists(new string(fileName));
        }

        /// <summary>
        /// A nonzero checkSum is appended as four bytes after the current end of the file. Zero
        /// means strip: the file is rewritten without its last four bytes. Example: a 1000-byte
        /// file becomes 1004 bytes with a checksum, and 1000 again after WriteCheckSum with zero.
        /// Returns 87 for a missing file, 2 after a logged exception, and 0 otherwise.
        /// </summary>
        unsafe public int WriteCheckSum(char* fileName, UInt32 checkSum)
        {
            FileStream fs = null;
            BinaryWriter bw = null;
            int ret = 0;

            if (!File.Exists(new string(fileName)))
            {
                return 87;
            }

            // Zero works as the strip signal, so a computed checksum that happens to be zero
            // cannot be stored by this method.
            if (checkSum != 0)
            {
                try
                {
                    fs = new FileStream(new string(fileName), FileMode.Open, FileAccess.Write);
                    bw = new BinaryWriter(fs);
                    // Seeking to the end makes this an append. Without it, FileMode.Open with
                    // write access would start at offset 0 and overwrite the first four bytes.
                    bw.Seek(0, SeekOrigin.End);
                    // The cast keeps the bit pattern, and BinaryWriter writes little-endian, so
                    // 0x01020304 is stored as the bytes 04 03 02 01 and 0xFFFFFFFF as -1.
                    // ReadCheckSum's cast back restores the same unsigned value. Writing twice
                    // appends twice, and only the last four bytes are read back.
                    bw.Write((int)checkSum);
                }
                catch (Exception ex)
                {
                    writelog(ex.Message);
                    writelog(ex.StackTrace);
                    ret = 2;
                }
                finally
                {
                    if (bw != null) bw.Close();
                    if (fs != null) fs.Close();
                }
            }
            else
            {
                try
                {
                    string szFileName = new string(fileName);
                    // The whole file is read before it is reopened, because FileMode.Create
                    // truncates the file to zero length as soon as it is opened.
                    byte[] dbData = File.ReadAllBytes(szFileName);
                    fs = new FileStream(szFileName, FileMode.Create, FileAccess.Write);
                    // Writes everything except the final four bytes. For a file shorter than four
                    // bytes the count is negative, Write throws, and 2 is returned.
                    fs.Write(dbData, 0, dbData.Length - 4);
                }
                catch (Exception ex)
                {
                    writelog(ex.Message);
                    writelog(ex.StackTrace);
                    ret = 2;
                }
                finally
                {
                    if (fs != null) fs.Close();
                }
            }
            return ret;
        }
        /// <summary>
        /// Reads the last four bytes of the file as a little-endian value into *checkSum, whatever
        /// those bytes are. For a file without an appended checksum that is simply its last four
        /// content bytes. Returns 87 for a missing file or a null checkSum, 1 after a logged
        /// exception, and 0 otherwise.
        /// </summary>
        unsafe public int ReadCheckSum(char* fileName, UInt32* checkSum)
        {
            FileStream fs = null;
            BinaryReader br = null;
            const int ERROR_SUCCESS = 0;
            const int ERROR_INVALID_PARAMETER = 87;

            if (File.Exists(new string(fileName)) && checkSum != null)
            {
                int ret = ERROR_SUCCESS;
                try
                {
                    fs = new FileStream(new string(fileName), FileMode.Open, FileAccess.Read);
                    // For a file shorter than four bytes the target position is negative, Seek
                    // throws, and the catch returns 1 without touching *checkSum.
                    fs.Seek(fs.Length - 4, SeekOrigin.Begin);
                    br = new BinaryReader(fs);
                    *checkSum = (UInt32)br.ReadInt32();
                }
                catch (Exception ex)
                {
                    writelog(ex.Message);
                    writelog(ex.StackTrace);
                    ret = 1;
                }
                finally
                {
                    // The reader is closed before the stream. Closing a BinaryReader also closes
                    // its stream, and closing a FileStream again has no further effect.
                    if (br != null) br.Close();
                    if (fs != null) fs.Close();
                }

                return ret;
            }

            return ERROR_INVALID_PARAMETER;
        }

        /// <summary>
        /// Passes the caller's buffer and the CSIDL_WINDOWS folder id to Helper.SHGetFolderPathW.
        /// The method returns nothing, so the caller only sees what was written into path.
        /// </summary>
        unsafe public void getWindowPath(char* path)
        {
            Helper.SHGetFolderPathW(0, eCode.CSIDL_WINDOWS,
                0, 0, path);
        }

        /// <summary>
        /// Same call with the CSIDL_PROGRAM_FILES id. No buffer size is passed, so path must be
        /// large enough for whatever Helper.SHGetFolderPathW writes.
        /// </summary>
        unsafe public void getProgramFilePath (char* path)
        {
            Helper.SHGetFolderPathW(0, eCode.CSIDL_PROGRAM_FILES,
                0, 0, path);           
        }

        /// <summary>
        /// Answers whether a WLANProfile element directly under the database root has a name child
        /// equal to szSSID, compared case-sensitively by XPath. An empty szSSID or a null fileName
        /// gives false. A null szSSID is not caught by the empty check and is searched as an empty
        /// literal. Exceptions are logged and give false.
        /// </summary>
        unsafe public bool APExists(char* fileName, string szSSID)
        {
            bool isExist = false;

            if (string.Empty == szSSID)
            {
                return false;
            }

            XmlReader r = null;
            XPathDocument xPathDoc = null;
            XmlNamespaceManager nsmgr = null;
            XPathNavigator myNavigator = null;
            XPathNavigator myNode = null;
            string xPath = null;
            string szData = null;

            if (fileName == null)
            {
                return false;
            }

            try
            {
                // The whole decoded text is kept in szData and loaded into a read-only XPath tree;
                // nothing is written back by this method.
                szData = m_pCryptoObj.Decode(new string(fileName));

                r = XmlReader.Create(new System.IO.StringReader(szData));

                xPathDoc = new XPathDocument(r);

                // The namespace manager shares the reader's name table. The nsProfile prefix must
                // be bound because WLANProfile elements carry a default namespace, and in XPath
                // 1.0 an unprefixed name only matches elements with no namespace.
                nsmgr = new XmlNamespaceManager(r.NameTable);

                // Binds nsProfile to the namespace URI used by the WLANProfile elements that
                // addAPSetting copies in. getAPSetting binds the same URI, and both must agree
                // with the stored XML.
                nsmgr.AddNamespace("nsProfile", "http://www.microsoft.com/networking/WLAN/profile/v1");

                myNavigator = xPathDoc.CreateNavigator();

                // For an SSID of HomeNet the path is
                // /ALRIRIO_ENM_PROFILES/nsProfile:WLANProfile[nsProfile:name='HomeNet']. It
                // matches only WLANProfile children of the root, not AP entries inside a Profile.
                xPath = string.Format("/ALRIRIO_ENM_PROFILES/nsProfile:WLANProfile[nsProfile:name={0}]", toXPathLiteral(szSSID));

                // SelectSingleNode returns the first match in document order or null, so any
                // number of entries with the same name still counts as existing.
                myNode = myNavigator.SelectSingleNode(xPath, nsmgr);
                r.Close();
                if (myNode != null)
                {
                    isExist = true;
                }
                else
                {
                    isExist = false;
                }
            }
            catch (Exception ex)
            {
                writelog(ex.Message);
                writelog(ex.StackTrace);
            }
            return isExist;
        }

        /// <summary>
        /// Copies the first WLANProfile element found in szProfileXML, with all its content, as a
        /// new last child of the database root. Returns 87 for an empty string or a null fileName,
        /// 2016 after a logged exception, and 0 otherwise. That includes input with no WLANProfile,
        /// in which case the database is left unchanged. Existing entries with the same name are
        /// kept, so APExists and getAPSetting see the one stored first.
        /// </summary>
        unsafe public int addAPSetting(char* fileName, string szProfileXML)
        {
            XmlReader r = null;
            XmlDocument xDoc = null;
            XPathNavigator myNavigator = null;
            XPathNavigator xNode = null;
            StringWriter sw = null;
            string szData = null;
            string szPath;
            int ret = 0;

            // A null szProfileXML is not equal to string.Empty and passes this check. The
            // StringReader below then throws ArgumentNullException, and the catch turns it into
            // 2016.
            if (string.Empty == szProfileXML || fileName == null)
            {
                return 87;
            }

            szPath = new String(fileName);

            try
            {                
                r = XmlReader.Create(new System.IO.StringReader(szProfileXML));

                // ReadToFollowing compares the qualified name, so a default-namespaced WLANProfile
                // is found. One written with a prefix, such as p:WLANProfile, would not be.
                if (r.ReadToFollowing("WLANProfile"))
                {
                    // The database is decoded only after the input is known to hold a WLANProfile,
                    // so input without one triggers neither a decode nor a rewrite.
                    szData = m_pCryptoObj.Decode(szPath);
                    xDoc = new XmlDocument();
                    xDoc.LoadXml(szData);

                    myNavigator = xDoc.CreateNavigator();
                    // The root is found by its plain name; a file without it leaves xNode null,
                    // the AppendChild below throws, and 2016 is returned.
                    xNode = myNavigator.SelectSingleNode("/ALRIRIO_ENM_PROFILES");

                    // XPathNavigator.AppendChild with a string parses ReadOuterXml's text as a
                    // fragment and appends it under the root. The copied element keeps its own
                    // namespace declaration, which is what lets APExists and getAPSetting match it
                    // through the nsProfile prefix.
                    xNode.AppendChild(r.ReadOuterXml());

                    sw = new StringWriter();
                    xDoc.Save(sw);
                    // The edited XmlDocument is serialised to text and handed back with the same
                    // path, as in addProfileData.
                    m_pCryptoObj.EncryptFileW(sw.ToString(), szPath);
                }
            }
            catch (Exception ex)
            {
                writelog(ex.Message);
                writelog(ex.StackTrace);
                ret = 2016;
            }
            finally
            {
                if (r != null)
                {
                    r.Close();
                }
            }
            
            return ret;
        }

        /// <summary>
        /// Returns the first WLANProfile under the root whose name child equals szSSID, as its
        /// outer XML prefixed with a minimal XML declaration, for example &lt;?xml
        /// version="1.0"?&gt;&lt;WLANProfile ...&gt;...&lt;/WLANProfile&gt;. An empty string comes
        /// back for a null fileName, an empty szSSID, no match or a logged exception, so callers
        /// cannot tell these cases apart.
        /// </summary>
        unsafe public String getAPSetting(char* fileName, string szSSID)
        {
            XmlReader r = null;
            XPathDocument xPathDoc = null;
            XmlNamespaceManager nsmgr = null;
            XPathNavigator myNavigator = null;
            XPathNavigator myNode = null;
            string xPath = null;
            string szData = null;
            string szOut = null;

            if (fileName == null)
            {
                return string.Empty;
            }

            if(string.Empty == szSSID)
            {
                return string.Empty;
            }
            // Starts as empty, so every path past the two checks above returns a string, never
            // null.
            szOut = string.Empty;

            try
            {
                szData = m_pCryptoObj.Decode(new string(fileName));

                r = XmlReader.Create(new System.IO.StringReader(szData));

                xPathDoc = new XPathDocument(r);

                nsmgr = new XmlNamespaceManager(r.NameTable);

                nsmgr.AddNamespace("nsProfile", "http://www.microsoft.com/networking/WLAN/profile/v1");

                myNavigator = xPathDoc.CreateNavigator();

                // Same query and namespace binding as APExists, so an SSID for which APExists is
                // true always yields text here unless an exception occurs.
                xPath = string.Format("/ALRIRIO_ENM_PROFILES/nsProfile:WLANProfile[nsProfile:name={0}]", toXPathLiteral(szSSID));

                myNode = myNavigator.SelectSingleNode(xPath, nsmgr);

                if (myNode != null)
                {
                    // OuterXml from the navigator includes the element's namespace declaration, so
                    // the returned text can be parsed on its own.
                    szOut = @"<?xml version=""1.0""?>" + myNode.OuterXml;
                }

                r.Close();
            }
            catch (Exception ex)
            {
                writelog(ex.Message);
                writelog(ex.StackTrace);
            }
            return szOut;
        }

        /// <summary>
        /// Looks for a GPRS3GConn element whose Name text equals szConnName exactly,
        /// case-sensitive, and returns its APN sibling's text in a new buffer from Helper.malloc.
        /// This method does not free that buffer, so the caller owns it. Returns null when either
        /// argument is null, no entry matches, or an exception is logged.
        /// </summary>
        unsafe public char* get3GAPN(char* fileName, char* szConnName)
        {
            XmlReader r = null;
            char* szApnInside;
            char* szApn;
            char tempValue;
            char* dest;

            if (szConnName != null && fileName != null)
            {
                szApn = null;
                // search profile
                string szPath = new string(fileName);
                string szConnNameInside = new string(szConnName);
                try
                {
                    r = XmlReader.Create(new System.IO.StringReader(m_pCryptoObj.Decode(szPath)));

                    while ( r.ReadToFollowing("GPRS3GConn") )
                    {
                        // The conditions run in order and each one moves the reader.
                        // ReadToDescendant enters the entry, ReadString consumes Name's text, and
                        // ReadToNextSibling looks for APN after Name. When the name differs, the
                        // loop resumes ReadToFollowing from inside this entry and moves on to the
                        // next GPRS3GConn. These element names are GPRS3GConn and APN, not the
                        // GPRS3GSetting and Apn that insertProfile writes.
                        if ( r.NodeType == XmlNodeType.Element && 
                            r.ReadToDescendant("Name") && string.Compare(szConnNameInside, r.ReadString()) == 0 &&
                            r.ReadToNextSibling("APN")
                            )
                        {
                            string str = r.ReadString();

                            // Byte size for the UTF-16 copy is characters plus terminator, times
                            // two. For "internet" uiLen is 9 and uiBufferLen is 18.
                            uint uiLen = (uint)(str.Length + 1);
                            uint uiBufferLen;
                            // The shift doubles uiLen, and that fits in a uint only up to
                            // Int32.MaxValue: 2147483647 doubles to 4294967294. Anything larger is
                            // clamped to UInt32.MaxValue instead of wrapping around.
                            if (uiLen <= Int32.MaxValue)
                            {
                                uiBufferLen = uiLen << 1;
                            }
                            else
                            {
                                uiBufferLen = UInt32.MaxValue;
                            }

                            // The buffer comes from Helper.malloc rather than Marshal, so whatever
                            // releases it must match that allocator, not Marshal.FreeHGlobal.
                            dest = (char*)Helper.malloc(uiBufferLen);

                            szApn = dest;
                            szApnInside = (char*)Marshal.StringToHGlobalUni(str).ToPointer();
                            char* ptr = szApnInside;
                            // Copies exactly uiLen characters, the last being the zero, which is
                            // the number of characters the allocation above holds.
                            do
                            {
                                tempValue = *ptr;
                                *dest = tempValue;
                                ptr++;
                                dest++;

                            } while (tempValue != 0);

                            Marshal.FreeHGlobal((IntPtr)szApnInside);
                            // The finally block below closes the reader again after this return; a
                            // second Close on an XmlReader has no further effect.
                            r.Close();
                            return szApn;
                        }
                    }
                }
                catch (Exception ex)
                {
                    writelog(ex.Message);
                    writelog(ex.StackTrace);
                    szApn = null;
                }
                finally
                {
                    if (r != null)
                    {
                        r.Close();
                    }
                }
                // Reached when no entry matched or after an exception; both leave szApn null.
                return szApn;
            }

            return null;
        }
        #endregion

        #region manage
        // constructor
        public PfMgrAPI()
        {
            // The Crypto instance created here is the only route to the database contents. Every
            // reader decodes through it, and every writer hands its text to it.
            m_pCryptoObj = new Crypto();
        }

        /// <summary>
        /// Reads a plain text file and passes its whole content, with szOutFileName, to
        /// EncryptFileW, the same call the profile writers use for the database. Returns 2 when the
        /// input file is missing, 1392 after a logged exception, and 0 otherwise.
        /// </summary>
        public int Encode ( string szInFileName, string szOutFileName)
        {
            int ret = 0;

            if (!File.Exists(szInFileName))
            {
               return 2;
            }
            try
            {
                using StreamReader rw = File.OpenText(szInFileName);
                // The using declaration disposes the reader when the try block ends, before
                // control reaches the catch or the return.
                m_pCryptoObj.EncryptFileW(rw.ReadToEnd(), szOutFileName);
            }
            catch (Exception ex)
            {
                writelog(ex.Message);
                writelog(ex.StackTrace);
                ret = 1392;
            }

            return ret;
        }

        /// <summary>
        /// Exposes the decoding used by every reader here. The argument is a file path, not text,
        /// and the result is the string those readers parse as XML.
        /// </summary>
        public string Decode(string szInFileName)
        {
            return m_pCryptoObj.Decode(szInFileName);
        }

        /// <summary>
        /// Builds multi-line, tab-indented text of a profile struct for the log, in the same
        /// section order as the XML: name, LAN, WLAN, PPPoE, firewall, proxy, shared folders,
        /// printer, programs and 3G. Optional strings are printed only when their flag is set, but
        /// shared folders and programs follow their counts alone. The GPRS password is shown as
        /// asterisks. Each call replaces msw with a new StringWriter and returns its text.
        /// </summary>
        unsafe public String dumpProfile(void *pProfile)
        {
            // general info
            msw = new StringWriter();
            msw.Write("Profile Name: ");
            // The name is read from the start of the struct, so szName must be its first field.
            // addProfileData relies on the same layout.
            msw.WriteLine(new string((char*)(pProfile)));

            // LAN
            msw.WriteLine("LANSettings:");
            // bool.ToString prints True or False here, unlike the lowercase true and false that
            // insertProfile stores in the XML.
            msw.WriteLine("\tDHCPEnabled: {0}", (((ALRIRIO_ENM_PROFILE*)pProfile)->LANSetting.bDHCP).ToString());

            msw.WriteLine("\tAutoDNS: {0}", (((ALRIRIO_ENM_PROFILE*)pProfile)->LANSetting.bAutoDNS).ToString());

            msw.WriteLine("\tIPAddress: {0}.{1}.{2}.{3}",
                (((ALRIRIO_ENM_PROFILE*)pProfile)->LANSetting.TCPIPSetting.IPAddress.field0).ToString(),
                (((ALRIRIO_ENM_PROFILE*)pProfile)->LANSetting.TCPIPSetting.IPAddress.field1).ToString(),
                (((ALRIRIO_ENM_PROFILE*)pProfile)->LANSetting.TCPIPSetting.IPAddress.field2).ToString(),
                (((ALRIRIO_ENM_PROFILE*)pProfile)->LANSetting.TCPIPSetting.IPAddress.field3).ToString());

            msw.WriteLine("\tSubnetMask: {0}.{1}.{2}.{3}",
                (((ALRIRIO_ENM_PROFILE*)pProfile)->LANSetting.TCPIPSetting.SubnetMask.field0).ToString(),
                (((ALRIRIO_ENM_PROFILE*)pProfile)->LANSetting.TCPIPSetting.SubnetMask.field1).ToString(),
                (((ALRIRIO_ENM_PROFILE*)pProfile)->LANSetting.TCPIPSetting.SubnetMask.field2).ToString(),
                (((ALRIRIO_ENM_PROFILE*)pProfile)->LANSetting.TCPIPSetting.SubnetMask.field3).ToString());

            msw.WriteLine("\tDefaultGateway: {0}.{1}.{2}.{3}",
                (((ALRIRIO_ENM_PROFILE*)pProfile)->LANSetting.TCPIPSetting.DefaultGateway.field0).ToString(),
                (((ALRIRIO_ENM_PROFILE*)pProfile)->LANSetting.TCPIPSetting.DefaultGateway.field1).ToString(),
                (((ALRIRIO_ENM_PROFILE*)pProfile)->LANSetting.TCPIPSetting.DefaultGateway.field2).ToString(),
                (((ALRIRIO_ENM_PROFILE*)pProfile)->LANSetting.TCPIPSetting.DefaultGateway.field3).ToString());

            // X2 prints each MAC byte as two uppercase hex digits, so 10 shows as 0A. The dotted
            // address lines print each byte in decimal.
            msw.WriteLine("\tGatewayMACAddr: {0:X2}:{1:X2}:{2:X2}:{3:X2}:{4:X2}:{5:X2}",
                ((ALRIRIO_ENM_PROFILE*)pProfile)->LANSetting.TCPIPSetting.GatewayMACAddr.field0,
                ((ALRIRIO_ENM_PROFILE*)pProfile)->LANSetting.TCPIPSetting.GatewayMACAddr.field1,
                ((ALRIRIO_ENM_PROFILE*)pProfile)->LANSetting.TCPIPSetting.GatewayMACAddr.field2,
                ((ALRIRIO_ENM_PROFILE*)pProfile)->LANSetting.TCPIPSetting.GatewayMACAddr.field3,
                ((ALRIRIO_ENM_PROFILE*)pProfile)->LANSetting.TCPIPSetting.GatewayMACAddr.field4,
                ((ALRIRIO_ENM_PROFILE*)pProfile)->LANSetting.TCPIPSetting.GatewayMACAddr.field5);

            msw.WriteLine("\tPriDNSAddress: {0}.{1}.{2}.{3}",
                (((ALRIRIO_ENM_PROFILE*)pProfile)->LANSetting.TCPIPSetting.PriDNSAddress.field0).ToString(),
                (((ALRIRIO_ENM_PROFILE*)pProfile)->LANSetting.TCPIPSetting.PriDNSAddress.field1).ToString(),
                (((ALRIRIO_ENM_PROFILE*)pProfile)->LANSetting.TCPIPSetting.PriDNSAddress.field2).ToString(),
                (((ALRIRIO_ENM_PROFILE*)pProfile)->LANSetting.TCPIPSetting.PriDNSAddress.field3).ToString());

            msw.WriteLine("\tSecDNSAddress: {0}.{1}.{2}.{3}",
                (((ALRIRIO_ENM_PROFILE*)pProfile)->LANSetting.TCPIPSetting.SecDNSAddress.field0).ToString(),
                (((ALRIRIO_ENM_PROFILE*)pProfile)->LANSetting.TCPIPSetting.SecDNSAddress.field1).ToString(),
                (((ALRIRIO_ENM_PROFILE*)pProfile)->LANSetting.TCPIPSetting.SecDNSAddress.field2).ToString(),
                (((ALRIRIO_ENM_PROFILE*)pProfile)->LANSetting.TCPIPSetting.SecDNSAddress.field3).ToString());

            // WLAN
            msw.WriteLine("WLANSettings:");
            
            msw.WriteLine("\tSSID Count: {0}", ((ALRIRIO_ENM_PROFILE*)pProfile)->WLANSetting.nAP.ToString());
            // Loops over nAP entries of the fixed ap array. The count comes from the struct, so it
            // must not exceed the array's size.
            for (int i = 0; i < ((ALRIRIO_ENM_PROFILE*)pProfile)->WLANSetting.nAP; i++)
            {
                msw.WriteLine("\tAP {0}:  {1}", 
                    i.ToString(),
                    new string(((ALRIRIO_ENM_PROFILE*)pProfile)->WLANSetting.ap[i].szSSID));

            }

            msw.WriteLine("\tDHCPEnabled: {0}", (((ALRIRIO_ENM_PROFILE*)pProfile)->WLANSetting.bDHCP).ToString());

            msw.WriteLine("\tAutoDNS: {0}", (((ALRIRIO_ENM_PROFILE*)pProfile)->WLANSetting.bAutoDNS).ToString());

            msw.WriteLine("\tIPAddress: {0}.{1}.{2}.{3}",
                (((ALRIRIO_ENM_PROFILE*)pProfile)->WLANSetting.TCPIPSetting.IPAddress.field0).ToString(),
                (((ALRIRIO_ENM_PROFILE*)pProfile)->WLANSetting.TCPIPSetting.IPAddress.field1).ToString(),
                (((ALRIRIO_ENM_PROFILE*)pProfile)->WLANSetting.TCPIPSetting.IPAddress.field2).ToString(),
                (((ALRIRIO_ENM_PROFILE*)pProfile)->WLANSetting.TCPIPSetting.IPAddress.field3).ToString());

            msw.WriteLine("\tSubnetMask: {0}.{1}.{2}.{3}",
                (((ALRIRIO_ENM_PROFILE*)pProfile)->WLANSetting.TCPIPSetting.SubnetMask.field0).ToString(),
                (((ALRIRIO_ENM_PROFILE*)pProfile)->WLANSetting.TCPIPSetting.SubnetMask.field1).ToString(),
                (((ALRIRIO_ENM_PROFILE*)pProfile)->WLANSetting.TCPIPSetting.SubnetMask.field2).ToString(),
                (((ALRIRIO_ENM_PROFILE*)pProfile)->WLANSetting.TCPIPSetting.SubnetMask.field3).ToString());

            msw.WriteLine("\tDefaultGateway: {0}.{1}.{2}.{3}",
                (((ALRIRIO_ENM_PROFILE*)pProfile)->WLANSetting.TCPIPSetting.DefaultGateway.field0).ToString(),
                (((ALRIRIO_ENM_PROFILE*)pProfile)->WLANSetting.TCPIPSetting.DefaultGateway.field1).ToString(),
                (((ALRIRIO_ENM_PROFILE*)pProfile)->WLANSetting.TCPIPSetting.DefaultGateway.field2).ToString(),
                (((ALRIRIO_ENM_PROFILE*)pProfile)->WLANSetting.TCPIPSetting.DefaultGateway.field3).ToString());

            msw.WriteLine("\tPriDNSAddress: {0}.{1}.{2}.{3}",
                (((ALRIRIO_ENM_PROFILE*)pProfile)->WLANSetting.TCPIPSetting.PriDNSAddress.field0).ToString(),
                (((ALRIRIO_ENM_PROFILE*)pProfile)->WLANSetting.TCPIPSetting.PriDNSAddress.field1).ToString(),
                (((ALRIRIO_ENM_PROFILE*)pProfile)->WLANSetting.TCPIPSetting.PriDNSAddress.field2).ToString(),
                (((ALRIRIO_ENM_PROFILE*)pProfile)->WLANSetting.TCPIPSetting.PriDNSAddress.field3).ToString());

            msw.WriteLine("\tSecDNSAddress: {0}.{1}.{2}.{3}",
                (((ALRIRIO_ENM_PROFILE*)pProfile)->WLANSetting.TCPIPSetting.SecDNSAddress.field0).ToString(),
                (((ALRIRIO_ENM_PROFILE*)pProfile)->WLANSetting.TCPIPSetting.SecDNSAddress.field1).ToString(),
                (((ALRIRIO_ENM_PROFILE*)pProfile)->WLANSetting.TCPIPSetting.SecDNSAddress.field2).ToString(),
                (((ALRIRIO_ENM_PROFILE*)pProfile)->WLANSetting.TCPIPSetting.SecDNSAddress.field3).ToString());

            // PPPoE
            msw.WriteLine("PPPoESettings:");

            msw.WriteLine("\tUse PPPoE: {0}",
                (((ALRIRIO_ENM_PROFILE*)pProfile)->bPPPoE).ToString());

            msw.WriteLine("\tUse Custom program: {0}",
                (((ALRIRIO_ENM_PROFILE*)pProfile)->PPPoESetting.bUseCustomizeProgram).ToString());

            // The path is printed only when the custom program is in use, which mirrors
            // insertProfile writing CustomProgramPath text only in that case.
            if (((ALRIRIO_ENM_PROFILE*)pProfile)->PPPoESetting.bUseCustomizeProgram)
            {
                msw.WriteLine("\tCustom Program: {0}",
                    new string(((ALRIRIO_ENM_PROFILE*)pProfile)->PPPoESetting.szCustomProgramPath));
            }

            // The connection name is printed whatever bPPPoE is, although insertProfile stores its
            // text only when bPPPoE is true.
            msw.WriteLine("\tConnection Name:{0}",
                new string(((ALRIRIO_ENM_PROFILE*)pProfile)->PPPoESetting.szConnName));

            // Firewall
            msw.WriteLine("Windows Firewall Settings:");

            msw.WriteLine("\tUse Firewall: {0}",
                (((ALRIRIO_ENM_PROFILE*)pProfile)->bFirewallSetting).ToString());

            // Proxy
            msw.WriteLine("Proxy Settings:");

            msw.WriteLine("\tUse Proxy: {0}",
                (((ALRIRIO_ENM_PROFILE*)pProfile)->bProxy).ToString());

            msw.WriteLine("\tAutoDetectEnabled: {0}",
                (((ALRIRIO_ENM_PROFILE*)pProfile)->ProxySetting.bAutoDetect).ToString());
            msw.WriteLine("\tUseAutoConfigScript: {0}",
                (((ALRIRIO_ENM_PROFILE*)pProfile)->ProxySetting.bUseAutoConfigScript).ToString());
            if (((ALRIRIO_ENM_PROFILE*)pProfile)->ProxySetting.bUseAutoConfigScript)
            {
                // The proxy address fields are sbyte buffers, so new string here decodes the ANSI
                // bytes the readers filled through StringToHGlobalAnsi.
                msw.WriteLine("\tAutoConfigScriptAddress: {0}",
                    new string(((ALRIRIO_ENM_PROFILE*)pProfile)->ProxySetting.szAutoConfigScriptAddress));
            }
            msw.WriteLine("\tUseProxyServer: {0}",
                (((ALRIRIO_ENM_PROFILE*)pProfile)->ProxySetting.bUseProxyServer).ToString());
            if (((ALRIRIO_ENM_PROFILE*)pProfile)->ProxySetting.bUseProxyServer)
            {
                msw.WriteLine("\tProxyServerAddress: {0}",
                    new string(((ALRIRIO_ENM_PROFILE*)pProfile)->ProxySetting.szProxyServerAddress));
                // The port is printed only with a proxy server, matching insertProfile, which
                // leaves Serverport empty otherwise.
                msw.WriteLine("\tServerport: {0}",
                    ((ALRIRIO_ENM_PROFILE*)pProfile)->ProxySetting.nServerport.ToString());
            }
            
            // Shared Folder
            msw.WriteLine("Shared Folders Setting:");

            msw.WriteLine("\tUse SharedFolder: {0}",
                (((ALRIRIO_ENM_PROFILE*)pProfile)->bSharedFolder).ToString());

            // Runs on nSharedFolderCount even when bSharedFolder is false. The readers leave that
            // count unchanged in that case, so the printed entries reflect whatever the struct
            // already held.
            for (int i = 0; i < ((ALRIRIO_ENM_PROFILE*)pProfile)->nSharedFolderCount; i++)
            {
                msw.WriteLine("\tSharedName {0}:  {1}",
                    i.ToString(),
                    new string(((ALRIRIO_ENM_PROFILE*)pProfile)->SharedFolder[i].szSharedName));
                msw.WriteLine("\tSharedFolder {0}:  {1}",
                    i.ToString(),
                    new string(((ALRIRIO_ENM_PROFILE*)pProfile)->SharedFolder[i].szSharedFolder));

            }
            
            // Printer
            msw.WriteLine("UsePrinter: {0}",
                (((ALRIRIO_ENM_PROFILE*)pProfile)->bPrinter).ToString());
            // The printer name is printed only when bPrinter is set, the same condition under
            // which insertProfile stores it.
            if (((ALRIRIO_ENM_PROFILE*)pProfile)->bPrinter)
            {
                msw.WriteLine("\tDefault Printer: {0}",
                    new string(((ALRIRIO_ENM_PROFILE*)pProfile)->szDefaultPrinter));
            }

            // Launch Program
            msw.WriteLine("Launch Program Setting:");

            msw.WriteLine("\tUse Launch Program: {0}",
                (((ALRIRIO_ENM_PROFILE*)pProfile)->bLaunchProgram).ToString());

            // Like the shared-folder loop, this follows nLaunchProgramCount regardless of
            // bLaunchProgram.
            for (int i = 0; i < ((ALRIRIO_ENM_PROFILE*)pProfile)->nLaunchProgramCount; i++)
            {
                msw.WriteLine("\tLaunchProgram {0}:  {1}",
                    i.ToString(),
                    new string(((ALRIRIO_ENM_PROFILE*)pProfile)->LaunchProgram[i].szProgram));

            }

            // 3G_GPRS
            msw.WriteLine("3G/GPRS Setting:");

            msw.WriteLine("\tUse 3G/GPRS: {0}",
                (((ALRIRIO_ENM_PROFILE*)pProfile)->b3G_GPRS_Setting).ToString());
            if (((ALRIRIO_ENM_PROFILE*)pProfile)->b3G_GPRS_Setting)
            {
                // nConnTypeSetting is printed as its raw integer. insertProfile writes the APN
                // text only when it equals the CStringArray_UseISP value.
                int i = ((ALRIRIO_ENM_PROFILE*)pProfile)->GPRS3GSetting.nConnTypeSetting;

                msw.WriteLine("\tType:  {0}",
                    i.ToString());
                msw.WriteLine("\tConnection Name:  {0}",
                    new string(((ALRIRIO_ENM_PROFILE*)pProfile)->GPRS3GSetting.szConnName));
                msw.WriteLine("\tModem Name:  {0}",
                    new string(((ALRIRIO_ENM_PROFILE*)pProfile)->GPRS3GSetting.szModemName));
                msw.WriteLine("\tUserName:  {0}",
                    new string(((ALRIRIO_ENM_PROFILE*)pProfile)->GPRS3GSetting.szUserName));
                // The real password is not read here; the log always shows eight asterisks,
                // whatever its length.
                msw.WriteLine("\tPassword:  {0}",
                    "********");
                msw.WriteLine("\tPhoneNumber:  {0}",
                    new string(((ALRIRIO_ENM_PROFILE*)pProfile)->GPRS3GSetting.szPhoneNumber));
                msw.WriteLine("\tAPN:  {0}",
                    new string(((ALRIRIO_ENM_PROFILE*)pProfile)->GPRS3GSetting.szAPN));

                msw.WriteLine("\tDHCPEnabled: {0}",
                    (((ALRIRIO_ENM_PROFILE*)pProfile)->GPRS3GSetting.bDHCP).ToString());

                msw.WriteLine("\tAutoDNS: {0}",
                    (((ALRIRIO_ENM_PROFILE*)pProfile)->GPRS3GSetting.bAutoDNS).ToString());

                msw.WriteLine("\tIPAddress: {0}.{1}.{2}.{3}",
                    (((ALRIRIO_ENM_PROFILE*)pProfile)->GPRS3GSetting.TCPIPSetting.IPAddress.field0).ToString(),
                    (((ALRIRIO_ENM_PROFILE*)pProfile)->GPRS3GSetting.TCPIPSetting.IPAddress.field1).ToString(),
                    (((ALRIRIO_ENM_PROFILE*)pProfile)->GPRS3GSetting.TCPIPSetting.IPAddress.field2).ToString(),
                    (((ALRIRIO_ENM_PROFILE*)pProfile)->GPRS3GSetting.TCPIPSetting.IPAddress.field3).ToString());

                msw.WriteLine("\tSubnetMask: {0}.{1}.{2}.{3}",
                    (((ALRIRIO_ENM_PROFILE*)pProfile)->GPRS3GSetting.TCPIPSetting.SubnetMask.field0).ToString(),
                    (((ALRIRIO_ENM_PROFILE*)pProfile)->GPRS3GSetting.TCPIPSetting.SubnetMask.field1).ToString(),
                    (((ALRIRIO_ENM_PROFILE*)pProfile)->GPRS3GSetting.TCPIPSetting.SubnetMask.field2).ToString(),
                    (((ALRIRIO_ENM_PROFILE*)pProfile)->GPRS3GSetting.TCPIPSetting.SubnetMask.field3).ToString());

                msw.WriteLine("\tDefaultGateway: {0}.{1}.{2}.{3}",
                    (((ALRIRIO_ENM_PROFILE*)pProfile)->GPRS3GSetting.TCPIPSetting.DefaultGateway.field0).ToString(),
                    (((ALRIRIO_ENM_PROFILE*)pProfile)->GPRS3GSetting.TCPIPSetting.DefaultGateway.field1).ToString(),
                    (((ALRIRIO_ENM_PROFILE*)pProfile)->GPRS3GSetting.TCPIPSetting.DefaultGateway.field2).ToString(),
                    (((ALRIRIO_ENM_PROFILE*)pProfile)->GPRS3GSetting.TCPIPSetting.DefaultGateway.field3).ToString());

                msw.WriteLine("\tPriDNSAddress: {0}.{1}.{2}.{3}",
                    (((ALRIRIO_ENM_PROFILE*)pProfile)->GPRS3GSetting.TCPIPSetting.PriDNSAddress.field0).ToString(),
                    (((ALRIRIO_ENM_PROFILE*)pProfile)->GPRS3GSetting.TCPIPSetting.PriDNSAddress.field1).ToString(),
                    (((ALRIRIO_ENM_PROFILE*)pProfile)->GPRS3GSetting.TCPIPSetting.PriDNSAddress.field2).ToString(),
                    (((ALRIRIO_ENM_PROFILE*)pProfile)->GPRS3GSetting.TCPIPSetting.PriDNSAddress.field3).ToString());

                msw.WriteLine("\tSecDNSAddress: {0}.{1}.{2}.{3}",
                    (((ALRIRIO_ENM_PROFILE*)pProfile)->GPRS3GSetting.TCPIPSetting.SecDNSAddress.field0).ToString(),
                    (((ALRIRIO_ENM_PROFILE*)pProfile)->GPRS3GSetting.TCPIPSetting.SecDNSAddress.field1).ToString(),
                    (((ALRIRIO_ENM_PROFILE*)pProfile)->GPRS3GSetting.TCPIPSetting.SecDNSAddress.field2).ToString(),
                    (((ALRIRIO_ENM_PROFILE*)pProfile)->GPRS3GSetting.TCPIPSetting.SecDNSAddress.field3).ToString());
            }

            return msw.ToString();
        }
        /// <summary>
        /// Appends one entry to szLogFile when bEnableLog is set: a blank line, the long date and
        /// time with milliseconds, the message, and a dashed separator. The wait on hLogAccess uses
        /// -1 as the timeout, so concurrent writers take turns without a time limit. The release in
        /// finally frees the handle for the next writer even when writing throws, but that
        /// exception then reaches the caller.
        /// </summary>
        unsafe void writelog(string msg)
        {
            // With logging off, the method returns before touching hLogAccess or the file system,
            // so callers pay almost nothing for their many writelog calls.
            if (!bEnableLog)
            {
                return;
            }

            Helper.WaitForSingleObject(hLogAccess, -1);
            try
            {
                // AppendText creates the log file if it does not exist and otherwise writes after
                // its current end.
                StreamWriter w = File.AppendText(szLogFile);
                w.Write("\r\nLog Entry : ");
                // The current culture's long date and time patterns are followed by the
                // millisecond count after a colon.
                w.WriteLine("{0} {1}:{2}",
                    DateTime.Now.ToLongDateString(),
                    DateTime.Now.ToLongTimeString(),
                    DateTime.Now.Millisecond.ToString());
                w.WriteLine("  :");
                w.WriteLine("  :{0}", msg);
                w.WriteLine("-------------------------------");
                w.Close();
            }
            finally
            {
                Helper.ReleaseMutex(hLogAccess);
            }
        }

        /// <summary>
        /// Turns any string into an XPath 1.0 string literal, which has no escape syntax. It uses
        /// single quotes when the value has none, double quotes when it has no double quote, and
        /// otherwise builds a concat() of pieces. Examples: home gives 'home'; Bob's gives "Bob's";
        /// a'b"c gives concat('a', "'", 'b"c'). A null value is treated as empty and gives ''.
        /// </summary>
        private static string toXPathLiteral(string value)
        {
            if (value == null)
            {
                value = string.Empty;
            }
            if (value.IndexOf('\'') < 0)
            {
                return "'" + value + "'";
            }
            // Reached only when the value contains a single quote, so double quotes are the only
            // safe delimiter left when the value has none.
            if (value.IndexOf('"') < 0)
            {
                return "\"" + value + "\"";
            }
            // Each single quote closes the current single-quoted piece, is emitted alone as "'",
            // and opens a new piece. A value that starts with a quote gets a harmless empty first
            // piece: 'x" becomes concat('', "'", 'x"').
            return "concat('" + value.Replace("'", "', \"'\", '") + "')";
        }

        /// <summary>
        /// Builds one Profile element from the struct and appends it as the last child of the
        /// ALRIRIO_ENM_PROFILES root. Children are written in a fixed order that readProfile and
        /// XPathReadProfile walk sibling by sibling, so moving or renaming an element here requires
        /// the same change in both readers. The root is looked up first but used only at the end,
        /// so a document without it throws NullReferenceException after the element is built.
        /// Otherwise the method returns 0.
        /// </summary>
        unsafe int insertProfile(XmlDocument mxDoc, ALRIRIO_ENM_PROFILE* m_pProfile)
        {
            XmlNode nodeProfile;
            XmlNode mxNodeNewElement;
            XmlNode nodeAP = null;
            XmlNode nodeIP = null;
            XmlNode subnetMask = null;
            XmlNode defaultGateway = null;
            XmlNode gatewayMAC = null;
            XmlNode gatewayIP = null;
            XmlNode priDNSAddr = null;
            XmlNode secDNSAddr = null;

            string szEnable;
            // create new element
            XmlNode mxXmlRootNode = mxDoc.SelectSingleNode("/ALRIRIO_ENM_PROFILES");

            nodeProfile = mxDoc.CreateElement("Profile");
            mxNodeNewElement = mxDoc.CreateElement("Name");
            // Name is always the first child. FindProfilesByAP relies on that position, and every
            // reader starts its walk from it.
            mxNodeNewElement.AppendChild(mxDoc.CreateTextNode(new string(m_pProfile->szName)));
            nodeProfile.AppendChild(mxNodeNewElement);

            mxNodeNewElement = mxDoc.CreateElement("LANSetting");

            XmlNode nodeLANSetting = mxDoc.CreateElement("DHCPEnabled");
            // Booleans are written as lowercase true and false because ReadElementContentAsBoolean
            // and ValueAsBoolean follow XML Schema rules. Those accept true, false, 1 and 0, but
            // not the True and False that bool.ToString produces.
            if (m_pProfile->LANSetting.bDHCP)
            {
                szEnable = "true";
            }
            else
            {
                szEnable = "false";
            }
            nodeLANSetting.AppendChild(mxDoc.CreateTextNode(szEnable));
            mxNodeNewElement.AppendChild(nodeLANSetting);

            nodeLANSetting = mxDoc.CreateElement("AutoDNS");
            if (m_pProfile->LANSetting.bAutoDNS)
            {
                szEnable = "true";
            }
            else
            {
                szEnable = "false";
            }
            nodeLANSetting.AppendChild(mxDoc.CreateTextNode(szEnable));
            mxNodeNewElement.AppendChild(nodeLANSetting);

            {
                {
                    // Each address becomes four nField children holding decimal byte values;
                    // field0 = 10 gives <nField0>10</nField0>. The readers parse them back as
                    // integers and cast them to byte.
                    nodeLANSetting = mxDoc.CreateElement("IPAddress");
                    {
                        nodeIP = mxDoc.CreateElement("nField0");
                        nodeIP.AppendChild(mxDoc.CreateTextNode(m_pProfile->LANSetting.TCPIPSetting.IPAddress.field0.ToString()));
                        nodeLANSetting.AppendChild(nodeIP);

                        nodeIP = mxDoc.CreateElement("nField1");
                        nodeIP.AppendChild(mxDoc.CreateTextNode(m_pProfile->LANSetting.TCPIPSetting.IPAddress.field1.ToString()));
                        nodeLANSetting.AppendChild(nodeIP);

                        nodeIP = mxDoc.CreateElement("nField2");
                        nodeIP.AppendChild(mxDoc.CreateTextNode(m_pProfile->LANSetting.TCPIPSetting.IPAddress.field2.ToString()));
                        nodeLANSetting.AppendChild(nodeIP);

                        nodeIP = mxDoc.CreateElement("nField3");
                        nodeIP.AppendChild(mxDoc.CreateTextNode(m_pProfile->LANSetting.TCPIPSetting.IPAddress.field3.ToString()));
                        nodeLANSetting.AppendChild(nodeIP);
                    }
                    mxNodeNewElement.AppendChild(nodeLANSetting);

                    // The mask, gateway and DNS blocks repeat the same pattern. All four nField
                    // children are always written, including the three the readers skip when
                    // nField0 is 0.
                    nodeLANSetting = mxDoc.CreateElement("SubnetMask");
                    {
                        subnetMask = mxDoc.CreateElement("nField0");
                        subnetMask.AppendChild(mxDoc.CreateTextNode(m_pProfile->LANSetting.TCPIPSetting.SubnetMask.field0.ToString()));
                        nodeLANSetting.AppendChild(subnetMask);

                        subnetMask = mxDoc.CreateElement("nField1");
                        subnetMask.AppendChild(mxDoc.CreateTextNode(m_pProfile->LANSetting.TCPIPSetting.SubnetMask.field1.ToString()));
                        nodeLANSetting.AppendChild(subnetMask);

                        subnetMask = mxDoc.CreateElement("nField2");
                        subnetMask.AppendChild(mxDoc.CreateTextNode(m_pProfile->LANSetting.TCPIPSetting.SubnetMask.field2.ToString()));
                        nodeLANSetting.AppendChild(subnetMask);

                        subnetMask = mxDoc.CreateElement("nField3");
                        subnetMask.AppendChild(mxDoc.CreateTextNode(m_pProfile->LANSetting.TCPIPSetting.SubnetMask.field3.ToString()));
                        nodeLANSetting.AppendChild(subnetMask);
                    }
                    mxNodeNewElement.AppendChild(nodeLANSetting);

                    nodeLANSetting = mxDoc.CreateElement("DefaultGateway");
                    {
                        defaultGateway = mxDoc.CreateElement("nField0");
                        defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->LANSetting.TCPIPSetting.DefaultGateway.field0.ToString()));
                        nodeLANSetting.AppendChild(defaultGateway);

                        defaultGateway = mxDoc.CreateElement("nField1");
                        defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->LANSetting.TCPIPSetting.DefaultGateway.field1.ToString()));
                        nodeLANSetting.AppendChild(defaultGateway);

                        defaultGateway = mxDoc.CreateElement("nField2");
                        defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->LANSetting.TCPIPSetting.DefaultGateway.field2.ToString()));
                        nodeLANSetting.AppendChild(defaultGateway);

                        defaultGateway = mxDoc.CreateElement("nField3");
                        defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->LANSetting.TCPIPSetting.DefaultGateway.field3.ToString()));
                        nodeLANSetting.AppendChild(defaultGateway);
                    }
                    mxNodeNewElement.AppendChild(nodeLANSetting);

                    {
                        // GatewayMACAddr has six nField children, one per byte, stored in decimal
                        // rather than the hex dumpProfile prints; byte 0xAB is stored as 171.
                        gatewayMAC = mxDoc.CreateElement("GatewayMACAddr");
                        {
                            // defaultGateway is only a scratch variable for each nField child
                            // here. The element it holds is named by the CreateElement argument,
                            // not by the variable.
                            defaultGateway = mxDoc.CreateElement("nField0");
                            defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->LANSetting.TCPIPSetting.GatewayMACAddr.field0.ToString()));
                            gatewayMAC.AppendChild(defaultGateway);

                            defaultGateway = mxDoc.CreateElement("nField1");
                            defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->LANSetting.TCPIPSetting.GatewayMACAddr.field1.ToString()));
                            gatewayMAC.AppendChild(defaultGateway);

                            defaultGateway = mxDoc.CreateElement("nField2");
                            defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->LANSetting.TCPIPSetting.GatewayMACAddr.field2.ToString()));
                            gatewayMAC.AppendChild(defaultGateway);

                            defaultGateway = mxDoc.CreateElement("nField3");
                            defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->LANSetting.TCPIPSetting.GatewayMACAddr.field3.ToString()));
                            gatewayMAC.AppendChild(defaultGateway);

                            defaultGateway = mxDoc.CreateElement("nField4");
                            defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->LANSetting.TCPIPSetting.GatewayMACAddr.field4.ToString()));
                            gatewayMAC.AppendChild(defaultGateway);

                            defaultGateway = mxDoc.CreateElement("nField5");
                            defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->LANSetting.TCPIPSetting.GatewayMACAddr.field5.ToString()));
                            gatewayMAC.AppendChild(defaultGateway);
                        }
                        mxNodeNewElement.AppendChild(gatewayMAC);

                        // GatewayIPAddr and GatewayMACAddr exist only under LANSetting.
                        // WLANSetting and GPRS3GSetting go straight from DefaultGateway to
                        // PriDNSAddress, and the readers expect the same shape.
                        gatewayIP = mxDoc.CreateElement("GatewayIPAddr");
                        {

                            defaultGateway = mxDoc.CreateElement("nField0");
                            defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->LANSetting.TCPIPSetting.GatewayIPAddr.field0.ToString()));
                            gatewayIP.AppendChild(defaultGateway);

                            defaultGateway = mxDoc.CreateElement("nField1");
                            defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->LANSetting.TCPIPSetting.GatewayIPAddr.field1.ToString()));
                            gatewayIP.AppendChild(defaultGateway);

                            defaultGateway = mxDoc.CreateElement("nField2");
                            defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->LANSetting.TCPIPSetting.GatewayIPAddr.field2.ToString()));
                            gatewayIP.AppendChild(defaultGateway);

                            defaultGateway = mxDoc.CreateElement("nField3");
                            defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->LANSetting.TCPIPSetting.GatewayIPAddr.field3.ToString()));
                            gatewayIP.AppendChild(defaultGateway);
                        }
                        mxNodeNewElement.AppendChild(gatewayIP);

                        {
                            priDNSAddr = mxDoc.CreateElement("PriDNSAddress");
                            {
                                defaultGateway = mxDoc.CreateElement("nField0");
                                defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->LANSetting.TCPIPSetting.PriDNSAddress.field0.ToString()));
                                priDNSAddr.AppendChild(defaultGateway);

                                defaultGateway = mxDoc.CreateElement("nField1");
                                defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->LANSetting.TCPIPSetting.PriDNSAddress.field1.ToString()));
                                priDNSAddr.AppendChild(defaultGateway);

                                defaultGateway = mxDoc.CreateElement("nField2");
                                defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->LANSetting.TCPIPSetting.PriDNSAddress.field2.ToString()));
                                priDNSAddr.AppendChild(defaultGateway);

                                defaultGateway = mxDoc.CreateElement("nField3");
                                defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->LANSetting.TCPIPSetting.PriDNSAddress.field3.ToString()));
                                priDNSAddr.AppendChild(defaultGateway);
                            }
                            mxNodeNewElement.AppendChild(priDNSAddr);

                            secDNSAddr = mxDoc.CreateElement("SecDNSAddress");
                            {
                                defaultGateway = mxDoc.CreateElement("nField0");
                                defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->LANSetting.TCPIPSetting.SecDNSAddress.field0.ToString()));
                                secDNSAddr.AppendChild(defaultGateway);

                                defaultGateway = mxDoc.CreateElement("nField1");
                                defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->LANSetting.TCPIPSetting.SecDNSAddress.field1.ToString()));
                                secDNSAddr.AppendChild(defaultGateway);

                                defaultGateway = mxDoc.CreateElement("nField2");
                                defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->LANSetting.TCPIPSetting.SecDNSAddress.field2.ToString()));
                                secDNSAddr.AppendChild(defaultGateway);

                                defaultGateway = mxDoc.CreateElement("nField3");
                                defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->LANSetting.TCPIPSetting.SecDNSAddress.field3.ToString()));
                                secDNSAddr.AppendChild(defaultGateway);
                            }

                            mxNodeNewElement.AppendChild(secDNSAddr);

                        }
                    }
                }
            }
            // LANSetting is attached only after all its children are built. The order of
            // AppendChild calls on nodeProfile, not the order of building, decides each section's
            // position in the file.
            nodeProfile.AppendChild(mxNodeNewElement);
            // wlan setting
            mxNodeNewElement = mxDoc.CreateElement("WLANSetting");
            XmlNode nodeWLANSetting = mxDoc.CreateElement("SSIDCount");
            // SSIDCount is written from nAP, and the loop below emits exactly nAP AP elements, so
            // count and entries always agree in files written here.
            nodeWLANSetting.AppendChild(mxDoc.CreateTextNode(
                m_pProfile->WLANSetting.nAP.ToString()));
            mxNodeNewElement.AppendChild(nodeWLANSetting);
            {
                nodeWLANSetting = mxDoc.CreateElement("APSetting");
                // Each AP element holds SSID, isOpen and isManual in that order.
                // FindProfilesByAP's query and both readers address these names directly.
                for (int i = 0; i < m_pProfile->WLANSetting.nAP; i++)
                {
                    nodeAP = mxDoc.CreateElement("AP");
                    {
                        {
                            XmlNode nodeSSID = mxDoc.CreateElement("SSID");
                            {
                                // The SSID is read up to its terminating zero. XmlDocument escapes
                                // markup characters such as < and & when saving, so those
                                // round-trip through the file.
                                nodeSSID.AppendChild(mxDoc.CreateTextNode(new string(m_pProfile->WLANSetting.ap[i].szSSID)));
                            }
                            nodeAP.AppendChild(nodeSSID);

                            nodeSSID = mxDoc.CreateElement("isOpen");
                            {
                                if (m_pProfile->WLANSetting.ap[i].bOpen)
                                {
                                    szEnable = "true";
                                }
                                else
                                {
                                    szEnable = "false";
                                }
                                nodeSSID.AppendChild(mxDoc.CreateTextNode(szEnable));
                            }
                            nodeAP.AppendChild(nodeSSID);

                            nodeSSID = mxDoc.CreateElement("isManual");
                            {
                                if (m_pProfile->WLANSetting.ap[i].bManual)
                                {
                                    szEnable = "true";
                                }
                                else
                                {
                                    szEnable = "false";
                                }
                                nodeSSID.AppendChild(mxDoc.CreateTextNode(szEnable));
                            }
                            nodeAP.AppendChild(nodeSSID);
                        }
                    }
                    nodeWLANSetting.AppendChild(nodeAP);
                }
                // APSetting is appended even when nAP is 0, giving an empty element between
                // SSIDCount and DHCPEnabled.
                mxNodeNewElement.AppendChild(nodeWLANSetting);

                nodeWLANSetting = mxDoc.CreateElement("DHCPEnabled");
                {
                    if (m_pProfile->WLANSetting.bDHCP)
                    {
                        szEnable = "true";
                    }
                    else
                    {
                        szEnable = "false";
                    }
                    nodeWLANSetting.AppendChild(mxDoc.CreateTextNode(szEnable));
                }
                mxNodeNewElement.AppendChild(nodeWLANSetting);

                nodeWLANSetting = mxDoc.CreateElement("AutoDNS");
                {
                    if (m_pProfile->WLANSetting.bAutoDNS)
                    {
                        szEnable = "true";
                    }
                    else
                    {
                        szEnable = "false";
                    }
                    nodeWLANSetting.AppendChild(mxDoc.CreateTextNode(szEnable));
                }
                mxNodeNewElement.AppendChild(nodeWLANSetting);



                {
                    {
                        // The WLAN addresses use the same nField layout as the LAN ones, taken
                        // from WLANSetting.TCPIPSetting.
                        nodeWLANSetting = mxDoc.CreateElement("IPAddress");
                        {
                            nodeIP = mxDoc.CreateElement("nField0");
                            nodeIP.AppendChild(mxDoc.CreateTextNode(m_pProfile->WLANSetting.TCPIPSetting.IPAddress.field0.ToString()));
                            nodeWLANSetting.AppendChild(nodeIP);

                            nodeIP = mxDoc.CreateElement("nField1");
                            nodeIP.AppendChild(mxDoc.CreateTextNode(m_pProfile->WLANSetting.TCPIPSetting.IPAddress.field1.ToString()));
                            nodeWLANSetting.AppendChild(nodeIP);

                            nodeIP = mxDoc.CreateElement("nField2");
                            nodeIP.AppendChild(mxDoc.CreateTextNode(m_pProfile->WLANSetting.TCPIPSetting.IPAddress.field2.ToString()));
                            nodeWLANSetting.AppendChild(nodeIP);

                            nodeIP = mxDoc.CreateElement("nField3");
                            nodeIP.AppendChild(mxDoc.CreateTextNode(m_pProfile->WLANSetting.TCPIPSetting.IPAddress.field3.ToString()));
                            nodeWLANSetting.AppendChild(nodeIP);
                        }
                        mxNodeNewElement.AppendChild(nodeWLANSetting);

                        nodeWLANSetting = mxDoc.CreateElement("SubnetMask");
                        {
                            subnetMask = mxDoc.CreateElement("nField0");
                            subnetMask.AppendChild(mxDoc.CreateTextNode(m_pProfile->WLANSetting.TCPIPSetting.SubnetMask.field0.ToString()));
                            nodeWLANSetting.AppendChild(subnetMask);

                            subnetMask = mxDoc.CreateElement("nField1");
                            subnetMask.AppendChild(mxDoc.CreateTextNode(m_pProfile->WLANSetting.TCPIPSetting.SubnetMask.field1.ToString()));
                            nodeWLANSetting.AppendChild(subnetMask);

                            subnetMask = mxDoc.CreateElement("nField2");
                            subnetMask.AppendChild(mxDoc.CreateTextNode(m_pProfile->WLANSetting.TCPIPSetting.SubnetMask.field2.ToString()));
                            nodeWLANSetting.AppendChild(subnetMask);

                            subnetMask = mxDoc.CreateElement("nField3");
                            subnetMask.AppendChild(mxDoc.CreateTextNode(m_pProfile->WLANSetting.TCPIPSetting.SubnetMask.field3.ToString()));
                            nodeWLANSetting.AppendChild(subnetMask);
                        }
                        mxNodeNewElement.AppendChild(nodeWLANSetting);

                        nodeWLANSetting = mxDoc.CreateElement("DefaultGateway");
                        {
                            defaultGateway = mxDoc.CreateElement("nField0");
                            defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->WLANSetting.TCPIPSetting.DefaultGateway.field0.ToString()));
                            nodeWLANSetting.AppendChild(defaultGateway);

                            defaultGateway = mxDoc.CreateElement("nField1");
                            defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->WLANSetting.TCPIPSetting.DefaultGateway.field1.ToString()));
                            nodeWLANSetting.AppendChild(defaultGateway);

                            defaultGateway = mxDoc.CreateElement("nField2");
                            defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->WLANSetting.TCPIPSetting.DefaultGateway.field2.ToString()));
                            nodeWLANSetting.AppendChild(defaultGateway);

                            defaultGateway = mxDoc.CreateElement("nField3");
                            defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->WLANSetting.TCPIPSetting.DefaultGateway.field3.ToString()));
                            nodeWLANSetting.AppendChild(defaultGateway);
                        }
                        mxNodeNewElement.AppendChild(nodeWLANSetting);

                        {
                            nodeWLANSetting = mxDoc.CreateElement("PriDNSAddress");
                            {
                                defaultGateway = mxDoc.CreateElement("nField0");
                                defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->WLANSetting.TCPIPSetting.PriDNSAddress.field0.ToString()));
                                nodeWLANSetting.AppendChild(defaultGateway);

                                defaultGateway = mxDoc.CreateElement("nField1");
                                defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->WLANSetting.TCPIPSetting.PriDNSAddress.field1.ToString()));
                                nodeWLANSetting.AppendChild(defaultGateway);

                                defaultGateway = mxDoc.CreateElement("nField2");
                                defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->WLANSetting.TCPIPSetting.PriDNSAddress.field2.ToString()));
                                nodeWLANSetting.AppendChild(defaultGateway);

                                defaultGateway = mxDoc.CreateElement("nField3");
                                defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->WLANSetting.TCPIPSetting.PriDNSAddress.field3.ToString()));
                                nodeWLANSetting.AppendChild(defaultGateway);
                            }
                            mxNodeNewElement.AppendChild(nodeWLANSetting);

                            nodeWLANSetting = mxDoc.CreateElement("SecDNSAddress");
                            {
                                defaultGateway = mxDoc.CreateElement("nField0");
                                defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->WLANSetting.TCPIPSetting.SecDNSAddress.field0.ToString()));
                                nodeWLANSetting.AppendChild(defaultGateway);

                                defaultGateway = mxDoc.CreateElement("nField1");
                                defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->WLANSetting.TCPIPSetting.SecDNSAddress.field1.ToString()));
                                nodeWLANSetting.AppendChild(defaultGateway);

                                defaultGateway = mxDoc.CreateElement("nField2");
                                defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->WLANSetting.TCPIPSetting.SecDNSAddress.field2.ToString()));
                                nodeWLANSetting.AppendChild(defaultGateway);

                                defaultGateway = mxDoc.CreateElement("nField3");
                                defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->WLANSetting.TCPIPSetting.SecDNSAddress.field3.ToString()));
                                nodeWLANSetting.AppendChild(defaultGateway);
                            }
                            mxNodeNewElement.AppendChild(nodeWLANSetting);

                        }
                    }
                }
            }
            nodeProfile.AppendChild(mxNodeNewElement);

            // UsePPPoE
            mxNodeNewElement = mxDoc.CreateElement("UsePPPoE");
            {
                // UsePPPoE is a direct child of Profile, not of PPPoESetting, and comes
                // immediately before it.
                if (m_pProfile->bPPPoE)
                {
                    szEnable = "true";
                }
                else
                {
                    szEnable = "false";
                }
                mxNodeNewElement.AppendChild(mxDoc.CreateTextNode(szEnable));
            }
            nodeProfile.AppendChild(mxNodeNewElement);

            // PPPoE
            mxNodeNewElement = mxDoc.CreateElement("PPPoESetting");
            {
                // UseCustomizeProgram
                nodeWLANSetting = mxDoc.CreateElement("UseCustomizeProgram");
                {
                    if (m_pProfile->PPPoESetting.bUseCustomizeProgram)
                    {
                        szEnable = "true";
                    }
                    else
                    {
                        szEnable = "false";
                    }

                    nodeWLANSetting.AppendChild(mxDoc.CreateTextNode(szEnable));
                }
                mxNodeNewElement.AppendChild(nodeWLANSetting);

                // CustomProgramPath
                nodeWLANSetting = mxDoc.CreateElement("CustomProgramPath");
                {
                    // CustomProgramPath is always present but has text only when the custom
                    // program flag is set. Otherwise it is empty, and both readers skip it because
                    // they test the same flag.
                    if (m_pProfile->PPPoESetting.bUseCustomizeProgram)
                    {
                        nodeWLANSetting.AppendChild(mxDoc.CreateTextNode(new string(m_pProfile->PPPoESetting.szCustomProgramPath)));
                    }
                }
                mxNodeNewElement.AppendChild(nodeWLANSetting);

                // ConnName
                nodeWLANSetting = mxDoc.CreateElement("ConnName");
                {
                    // ConnName gets text only when bPPPoE is true, but both readers copy it
                    // whatever bPPPoE is. With PPPoE off a read therefore yields an empty
                    // connection name: the empty value copies as just the terminating zero.
                    if (m_pProfile->bPPPoE)
                    {
                        nodeWLANSetting.AppendChild(mxDoc.CreateTextNode(new string(m_pProfile->PPPoESetting.szConnName)));
                    }
                }
                mxNodeNewElement.AppendChild(nodeWLANSetting);

                // RASENTRY
                nodeWLANSetting = mxDoc.CreateElement("RASENTRY");
                // RASENTRY and RASCREDENTIALS are written empty, and neither reader looks at them.
                mxNodeNewElement.AppendChild(nodeWLANSetting);

                // RASCREDENTIALS
                nodeWLANSetting = mxDoc.CreateElement("RASCREDENTIALS");
                mxNodeNewElement.AppendChild(nodeWLANSetting);
            }
            nodeProfile.AppendChild(mxNodeNewElement);

            // UseWindowsFirewall
            mxNodeNewElement = mxDoc.CreateElement("UseWindowsFirewall");
            {
                // UseWindowsFirewall sits directly under Profile with no detail section after it.
                if (m_pProfile->bFirewallSetting)
                {
                    szEnable = "true";
                }
                else
                {
                    szEnable = "false";
                }
                mxNodeNewElement.AppendChild(mxDoc.CreateTextNode(szEnable));
            }
            nodeProfile.AppendChild(mxNodeNewElement);

            // UseProxy
            mxNodeNewElement = mxDoc.CreateElement("UseProxy");
            {
                if (m_pProfile->bProxy)
                {
                    szEnable = "true";
                }
                else
                {
                    szEnable = "false";
                }
                mxNodeNewElement.AppendChild(mxDoc.CreateTextNode(szEnable));
            }
            nodeProfile.AppendChild(mxNodeNewElement);

            // ProxySetting
            mxNodeNewElement = mxDoc.CreateElement("ProxySetting");
            {
                // AutoDetectEnabled
                nodeWLANSetting = mxDoc.CreateElement("AutoDetectEnabled");
                {
                    if (m_pProfile->ProxySetting.bAutoDetect)
                    {
                        szEnable = "true";
                    }
                    else
                    {
                        szEnable = "false";
                    }

                    nodeWLANSetting.AppendChild(mxDoc.CreateTextNode(szEnable));
                }
                mxNodeNewElement.AppendChild(nodeWLANSetting);

                // UseAutoConfigScript
                nodeWLANSetting = mxDoc.CreateElement("UseAutoConfigScript");
                {
                    if (m_pProfile->ProxySetting.bUseAutoConfigScript)
                    {
                        szEnable = "true";
                    }
                    else
                    {
                        szEnable = "false";
                    }

                    nodeWLANSetting.AppendChild(mxDoc.CreateTextNode(szEnable));
                }
                mxNodeNewElement.AppendChild(nodeWLANSetting);

                // AutoConfigScriptAddress
                nodeWLANSetting = mxDoc.CreateElement("AutoConfigScriptAddress");
                {
                    if (m_pProfile->ProxySetting.bUseAutoConfigScript)
                    {
                        // Proxy addresses are written from their sbyte buffers through new string.
                        // The readers copy them back with StringToHGlobalAnsi into the same
                        // buffers, so the text passes through the system ANSI code page on the way
                        // back.
                        nodeWLANSetting.AppendChild(mxDoc.CreateTextNode(new string(m_pProfile->ProxySetting.szAutoConfigScriptAddress)));
                    }
                }
                mxNodeNewElement.AppendChild(nodeWLANSetting);

                // UseProxyServer
                nodeWLANSetting = mxDoc.CreateElement("UseProxyServer");
                {
                    if (m_pProfile->ProxySetting.bUseProxyServer)
                    {
                        szEnable = "true";
                    }
                    else
                    {
                        szEnable = "false";
                    }

                    nodeWLANSetting.AppendChild(mxDoc.CreateTextNode(szEnable));
                }
                mxNodeNewElement.AppendChild(nodeWLANSetting);

                // ProxyServerAddress
                nodeWLANSetting = mxDoc.CreateElement("ProxyServerAddress");
                {
                    if (m_pProfile->ProxySetting.bUseProxyServer)
                    {
                        nodeWLANSetting.AppendChild(mxDoc.CreateTextNode(new string(m_pProfile->ProxySetting.szProxyServerAddress)));
                    }
                }
                mxNodeNewElement.AppendChild(nodeWLANSetting);

                // Serverport
                nodeWLANSetting = mxDoc.CreateElement("Serverport");
                {
                    if (m_pProfile->ProxySetting.bUseProxyServer)
                    {
                        // Serverport gets text only with a proxy server. An empty Serverport would
                        // fail integer parsing, and the readers parse it only under the same flag.
                        nodeWLANSetting.AppendChild(mxDoc.CreateTextNode(m_pProfile->ProxySetting.nServerport.ToString()));
                    }
                }
                mxNodeNewElement.AppendChild(nodeWLANSetting);
            }
            nodeProfile.AppendChild(mxNodeNewElement);

            // UseSharedFolder
            XmlNode folderSetting;
            XmlNode sharedFolderName = null;
            XmlNode sharedFolderPath = null;
            XmlNode folderCount;

            folderSetting = mxDoc.CreateElement("UseSharedFolder");
            if (m_pProfile->bSharedFolder)
            {
                szEnable = "true";
            }
            else
            {
                szEnable = "false";
            }
            folderSetting.AppendChild(mxDoc.CreateTextNode(szEnable));
            nodeProfile.AppendChild(folderSetting);

            folderSetting = mxDoc.CreateElement("SharedFolderSetting");
            folderCount = mxDoc.CreateElement("SharedFolderCount");
            // SharedFolderCount is written from nSharedFolderCount even when sharing is off, but
            // Folder entries only when it is on, so a file can show a nonzero count with no Folder
            // elements. Both readers read the count only when UseSharedFolder is true.
            folderCount.AppendChild(mxDoc.CreateTextNode(m_pProfile->nSharedFolderCount.ToString()));
            folderSetting.AppendChild(folderCount);

            if (m_pProfile->bSharedFolder)
            {
                for (int i = 0; i < m_pProfile->nSharedFolderCount; i++)
                {
                    // folderCount is reused to hold each Folder element, and each Folder carries
                    // SharedName then SharedFolder.
                    folderCount = mxDoc.CreateElement("Folder");

                    sharedFolderName = mxDoc.CreateElement("SharedName");
                    sharedFolderName.AppendChild(mxDoc.CreateTextNode(
                        new string(m_pProfile->SharedFolder[i].szSharedName)));
                    folderCount.AppendChild(sharedFolderName);
                    sharedFolderPath = mxDoc.CreateElement("SharedFolder");
                    sharedFolderPath.AppendChild(mxDoc.CreateTextNode(
                        new string(m_pProfile->SharedFolder[i].szSharedFolder)));
                    folderCount.AppendChild(sharedFolderPath);

                    folderSetting.AppendChild(folderCount);
                }
            }

            nodeProfile.AppendChild(folderSetting);

            // UsePrinter
            XmlNode printerSetting;

            printerSetting = mxDoc.CreateElement("UsePrinter");
            if (m_pProfile->bPrinter)
            {
                szEnable = "true";
            }
            else
            {
                szEnable = "false";
            }

            printerSetting.AppendChild(mxDoc.CreateTextNode(szEnable));
            nodeProfile.AppendChild(printerSetting);

            printerSetting = mxDoc.CreateElement("DefaultPrinter");

            if (m_pProfile->bPrinter)
            {
                // The printer name is stored only when bPrinter is set; otherwise DefaultPrinter
                // is an empty element.
                printerSetting.AppendChild(mxDoc.CreateTextNode(new string(m_pProfile->szDefaultPrinter)));
            }
            nodeProfile.AppendChild(printerSetting);

            // UseProgram
            XmlNode launchPrgSetting;
            XmlNode nodePrgCount;

            launchPrgSetting = mxDoc.CreateElement("UseProgram");
            if (m_pProfile->bLaunchProgram)
            {
                szEnable = "true";
            }
            else
            {
                szEnable = "false";
            }
            launchPrgSetting.AppendChild(mxDoc.CreateTextNode(szEnable));
            nodeProfile.AppendChild(launchPrgSetting);

            launchPrgSetting = mxDoc.CreateElement("ProgramSetting");
            nodePrgCount = mxDoc.CreateElement("ProgramCount");
            // ProgramCount follows the same rule as the shared-folder count: it is always written,
            // but Program entries appear only when bLaunchProgram is true.
            nodePrgCount.AppendChild(mxDoc.CreateTextNode(m_pProfile->nLaunchProgramCount.ToString()));
            launchPrgSetting.AppendChild(nodePrgCount);

            if (m_pProfile->bLaunchProgram)
            {
                for (int i = 0; i < m_pProfile->nLaunchProgramCount; i++)
                {
                    nodePrgCount = mxDoc.CreateElement("Program");

                    nodePrgCount.AppendChild(mxDoc.CreateTextNode(
                        new string(m_pProfile->LaunchProgram[i].szProgram)));

                    launchPrgSetting.AppendChild(nodePrgCount);
                }
            }

            nodeProfile.AppendChild(launchPrgSetting);

            // Use3GGPRS
            XmlNode g3GGPRSSetting;
            XmlNode typeSetting;
            XmlNode connSetting;
            XmlNode modemSetting;
            XmlNode userSetting;
            XmlNode pwdSetting;
            XmlNode phoneSetting;
            XmlNode apnSetting;

            g3GGPRSSetting = mxDoc.CreateElement("Use3GGPRS");
            if (m_pProfile->b3G_GPRS_Setting)
            {
                szEnable = "true";
            }
            else
            {
                szEnable = "false";
            }
            g3GGPRSSetting.AppendChild(mxDoc.CreateTextNode(szEnable));
            nodeProfile.AppendChild(g3GGPRSSetting);

            g3GGPRSSetting = mxDoc.CreateElement("GPRS3GSetting");

            // Without 3G the GPRS3GSetting element stays empty. With 3G, Type comes first because
            // XPathReadProfile enters the section with MoveToChild("Type") and walks forward from
            // there.
            if (m_pProfile->b3G_GPRS_Setting)
            {
                typeSetting = mxDoc.CreateElement("Type");
                typeSetting.AppendChild(mxDoc.CreateTextNode(m_pProfile->GPRS3GSetting.nConnTypeSetting.ToString()));
                g3GGPRSSetting.AppendChild(typeSetting);

                connSetting = mxDoc.CreateElement("ConnName");
                connSetting.AppendChild(mxDoc.CreateTextNode(
                    new string(m_pProfile->GPRS3GSetting.szConnName)));
                g3GGPRSSetting.AppendChild(connSetting);

                modemSetting = mxDoc.CreateElement("ModemName");
                modemSetting.AppendChild(mxDoc.CreateTextNode(
                    new string(m_pProfile->GPRS3GSetting.szModemName)));
                g3GGPRSSetting.AppendChild(modemSetting);

                userSetting = mxDoc.CreateElement("UserName");
                userSetting.AppendChild(mxDoc.CreateTextNode(
                    new string(m_pProfile->GPRS3GSetting.szUserName)));
                g3GGPRSSetting.AppendChild(userSetting);

                pwdSetting = mxDoc.CreateElement("Password");
                // The password text is stored as given in the XML; only dumpProfile's log output
                // masks it.
                pwdSetting.AppendChild(mxDoc.CreateTextNode(
                    new string(m_pProfile->GPRS3GSetting.szPassword)));
                g3GGPRSSetting.AppendChild(pwdSetting);

                phoneSetting = mxDoc.CreateElement("PhoneNumber");
                phoneSetting.AppendChild(mxDoc.CreateTextNode(
                    new string(m_pProfile->GPRS3GSetting.szPhoneNumber)));
                g3GGPRSSetting.AppendChild(phoneSetting);

                apnSetting = mxDoc.CreateElement("Apn");
                // The Apn element is always present in the 3G section but has text only for the
                // CStringArray_UseISP connection type. Both readers read it under the same
                // condition.
                if (m_pProfile->GPRS3GSetting.nConnTypeSetting == (int)eCode.ConnTypeSetting.CStringArray_UseISP)
                {
                    apnSetting.AppendChild(mxDoc.CreateTextNode(
                        new string(m_pProfile->GPRS3GSetting.szAPN)));
                }
                g3GGPRSSetting.AppendChild(apnSetting);

                typeSetting = mxDoc.CreateElement("DHCPEnabled");
                if (m_pProfile->GPRS3GSetting.bDHCP)
                {
                    szEnable = "true";
                }
                else
                {
                    szEnable = "false";
                }
                typeSetting.AppendChild(mxDoc.CreateTextNode(szEnable));
                g3GGPRSSetting.AppendChild(typeSetting);

                typeSetting = mxDoc.CreateElement("AutoDNS");

                if (m_pProfile->GPRS3GSetting.bAutoDNS)
                {
                    szEnable = "true";
                }
                else
                {
                    szEnable = "false";
                }
                typeSetting.AppendChild(mxDoc.CreateTextNode(szEnable));
                g3GGPRSSetting.AppendChild(typeSetting);

                {
                    {
                        typeSetting = mxDoc.CreateElement("IPAddress");
                        {
                            nodeIP = mxDoc.CreateElement("nField0");
                            nodeIP.AppendChild(mxDoc.CreateTextNode(m_pProfile->GPRS3GSetting.TCPIPSetting.IPAddress.field0.ToString()));
                            typeSetting.AppendChild(nodeIP);

                            nodeIP = mxDoc.CreateElement("nField1");
                            nodeIP.AppendChild(mxDoc.CreateTextNode(m_pProfile->GPRS3GSetting.TCPIPSetting.IPAddress.field1.ToString()));
                            typeSetting.AppendChild(nodeIP);

                            nodeIP = mxDoc.CreateElement("nField2");
                            nodeIP.AppendChild(mxDoc.CreateTextNode(m_pProfile->GPRS3GSetting.TCPIPSetting.IPAddress.field2.ToString()));
                            typeSetting.AppendChild(nodeIP);

                            nodeIP = mxDoc.CreateElement("nField3");
                            nodeIP.AppendChild(mxDoc.CreateTextNode(m_pProfile->GPRS3GSetting.TCPIPSetting.IPAddress.field3.ToString()));
                            typeSetting.AppendChild(nodeIP);
                        }
                        g3GGPRSSetting.AppendChild(typeSetting);

                        // gatewayMAC and gatewayIP hold SubnetMask and DefaultGateway here. The
                        // element names come from CreateElement; the 3G section has no MAC or
                        // gateway IP block.
                        gatewayMAC = mxDoc.CreateElement("SubnetMask");
                        {
                            defaultGateway = mxDoc.CreateElement("nField0");
                            defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->GPRS3GSetting.TCPIPSetting.SubnetMask.field0.ToString()));
                            gatewayMAC.AppendChild(defaultGateway);

                            defaultGateway = mxDoc.CreateElement("nField1");
                            defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->GPRS3GSetting.TCPIPSetting.SubnetMask.field1.ToString()));
                            gatewayMAC.AppendChild(defaultGateway);

                            defaultGateway = mxDoc.CreateElement("nField2");
                            defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->GPRS3GSetting.TCPIPSetting.SubnetMask.field2.ToString()));
                            gatewayMAC.AppendChild(defaultGateway);

                            defaultGateway = mxDoc.CreateElement("nField3");
                            defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->GPRS3GSetting.TCPIPSetting.SubnetMask.field3.ToString()));
                            gatewayMAC.AppendChild(defaultGateway);
                        }
                        g3GGPRSSetting.AppendChild(gatewayMAC);

                        gatewayIP = mxDoc.CreateElement("DefaultGateway");
                        {

                            defaultGateway = mxDoc.CreateElement("nField0");
                            defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->GPRS3GSetting.TCPIPSetting.DefaultGateway.field0.ToString()));
                            gatewayIP.AppendChild(defaultGateway);

                            defaultGateway = mxDoc.CreateElement("nField1");
                            defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->GPRS3GSetting.TCPIPSetting.DefaultGateway.field1.ToString()));
                            gatewayIP.AppendChild(defaultGateway);

                            defaultGateway = mxDoc.CreateElement("nField2");
                            defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->GPRS3GSetting.TCPIPSetting.DefaultGateway.field2.ToString()));
                            gatewayIP.AppendChild(defaultGateway);

                            defaultGateway = mxDoc.CreateElement("nField3");
                            defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->GPRS3GSetting.TCPIPSetting.DefaultGateway.field3.ToString()));
                            gatewayIP.AppendChild(defaultGateway);
                        }
                        g3GGPRSSetting.AppendChild(gatewayIP);

                        {
                            priDNSAddr = mxDoc.CreateElement("PriDNSAddress");
                            {
                                defaultGateway = mxDoc.CreateElement("nField0");
                                defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->GPRS3GSetting.TCPIPSetting.PriDNSAddress.field0.ToString()));
                                priDNSAddr.AppendChild(defaultGateway);

                                defaultGateway = mxDoc.CreateElement("nField1");
                                defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->GPRS3GSetting.TCPIPSetting.PriDNSAddress.field1.ToString()));
                                priDNSAddr.AppendChild(defaultGateway);

                                defaultGateway = mxDoc.CreateElement("nField2");
                                defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->GPRS3GSetting.TCPIPSetting.PriDNSAddress.field2.ToString()));
                                priDNSAddr.AppendChild(defaultGateway);

                                defaultGateway = mxDoc.CreateElement("nField3");
                                defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->GPRS3GSetting.TCPIPSetting.PriDNSAddress.field3.ToString()));
                                priDNSAddr.AppendChild(defaultGateway);
                            }
                            g3GGPRSSetting.AppendChild(priDNSAddr);

                            secDNSAddr = mxDoc.CreateElement("SecDNSAddress");
                            {
                                defaultGateway = mxDoc.CreateElement("nField0");
                                defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->GPRS3GSetting.TCPIPSetting.SecDNSAddress.field0.ToString()));
                                secDNSAddr.AppendChild(defaultGateway);

                                defaultGateway = mxDoc.CreateElement("nField1");
                                defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->GPRS3GSetting.TCPIPSetting.SecDNSAddress.field1.ToString()));
                                secDNSAddr.AppendChild(defaultGateway);

                                defaultGateway = mxDoc.CreateElement("nField2");
                                defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->GPRS3GSetting.TCPIPSetting.SecDNSAddress.field2.ToString()));
                                secDNSAddr.AppendChild(defaultGateway);

                                defaultGateway = mxDoc.CreateElement("nField3");
                                defaultGateway.AppendChild(mxDoc.CreateTextNode(m_pProfile->GPRS3GSetting.TCPIPSetting.SecDNSAddress.field3.ToString()));
                                secDNSAddr.AppendChild(defaultGateway);
                            }

                            g3GGPRSSetting.AppendChild(secDNSAddr);

                        }
                    }
                }
            }

            // GPRS3GSetting is attached even when empty, so every Profile written here ends with
            // Use3GGPRS followed by GPRS3GSetting.
            nodeProfile.AppendChild(g3GGPRSSetting);
            mxXmlRootNode.AppendChild(nodeProfile);
            return 0;
        }

        /// <summary>
        /// Streaming counterpart of the navigator-based reader. It is given a reader whose first
        /// Read lands on a Profile element, such as one from ReadSubtree. It reads the Name and,
        /// only when that matches szProfileName case-insensitively, fills the struct field by
        /// field. Unlike XPathReadProfile, it sets the result to false whenever an expected element
        /// is missing, yet keeps every field it did find. A different name returns false without
        /// writing anything.
        /// </summary>
        unsafe bool readProfile(XmlReader reader, string szProfileName, ALRIRIO_ENM_PROFILE* m_pProfile)
        {
            bool ret = true;

            // The first Read moves a fresh reader onto the Profile element, so ReadToDescendant
            // can search its children.
            reader.Read();
            reader.ReadToDescendant("Name");
            string szProfileNameInside = reader.ReadString();

            if (string.Compare(szProfileName, szProfileNameInside, true) == 0)
            {
                // The name is copied from the file, not from szProfileName, so the struct gets the
                // stored spelling: requesting "home" when "Home" is stored leaves Home in szName.
                char* tmpHeapString = (char*)Marshal.StringToHGlobalUni(szProfileNameInside).ToPointer();
                char* ptr1 = tmpHeapString;
                char temp;
                char* dest = m_pProfile->szName;

                do
                {
                    temp = *ptr1;
                    *dest = temp;
                    ptr1++;
                    dest++;
                } while (temp != 0);
                Marshal.FreeHGlobal((IntPtr)tmpHeapString);


                // LAN     
                if (reader.ReadToNextSibling("LANSetting"))
                {
                    // ReadElementContentAsBoolean reads the value and moves past the end tag, so
                    // the ReadToNextSibling that follows searches onward from the node after it.
                    if (reader.ReadToDescendant("DHCPEnabled"))
                    {
                        m_pProfile->LANSetting.bDHCP = reader.ReadElementContentAsBoolean();
                    }
                    else
                    {
                        ret = false;
                    }

                    if (reader.ReadToNextSibling("AutoDNS"))
                    {
                        m_pProfile->LANSetting.bAutoDNS = reader.ReadElementContentAsBoolean();
                    }
                    else
                    {
                        ret = false;
                    }

                    if (reader.ReadToNextSibling("IPAddress"))
                    {
                        if (reader.ReadToDescendant("nField0"))
                        {
                            // The (byte) cast truncates in the default unchecked context, so a
                            // stored 300 becomes 44; values from 0 to 255 are kept unchanged.
                            byte nField = (byte)reader.ReadElementContentAsInt();
                            m_pProfile->LANSetting.TCPIPSetting.IPAddress.field0 = nField;
                            if (nField > 0)
                            {
                                if (reader.ReadToNextSibling("nField1"))
                                {
                                    m_pProfile->LANSetting.TCPIPSetting.IPAddress.field1 = (byte)reader.ReadElementContentAsInt();
                                }

                                if (reader.ReadToNextSibling("nField2"))
                                {
                                    m_pProfile->LANSetting.TCPIPSetting.IPAddress.field2 = (byte)reader.ReadElementContentAsInt();
                                }

                                if (reader.ReadToNextSibling("nField3"))
                                {
                                    m_pProfile->LANSetting.TCPIPSetting.IPAddress.field3 = (byte)reader.ReadElementContentAsInt();
                                }
                            }
                        }
                        else
                        {
                            ret = false;
                        }
                    }
                    else
                    {
                        ret = false;
                    }

                    // ReadToFollowing searches forward in document order, so it finds SubnetMask
                    // whatever depth the IPAddress block left the reader at. It does not stop at
                    // the end of LANSetting.
                    if (reader.ReadToFollowing("SubnetMask"))
                    {
                        if (reader.ReadToDescendant("nField0"))
                        {
                            byte nField = (byte)reader.ReadElementContentAsInt();
                            m_pProfile->LANSetting.TCPIPSetting.SubnetMask.field0 = nField;
                            if (nField > 0)
                            {
                                if (reader.ReadToNextSibling("nField1"))
                                {
                                    m_pProfile->LANSetting.TCPIPSetting.SubnetMask.field1 = (byte)reader.ReadElementContentAsInt();
                                }

                                if (reader.ReadToNextSibling("nField2"))
                                {
                                    m_pProfile->LANSetting.TCPIPSetting.SubnetMask.field2 = (byte)reader.ReadElementContentAsInt();
                                }

                                if (reader.ReadToNextSibling("nField3"))
                                {
                                    m_pProfile->LANSetting.TCPIPSetting.SubnetMask.field3 = (byte)reader.ReadElementContentAsInt();
                                }
                            }
                        }
                        else
                        {
                            ret = false;
                        }
                    }
                    else
                    {
                        ret = false;
                    }

                    // DefaultGateway uses the same zero shortcut: only field0 is read when it is
                    // 0.
                    if (reader.ReadToFollowing("DefaultGateway"))
                    {
                        if (reader.ReadToDescendant("nField0"))
                        {
                            byte nField = (byte)reader.ReadElementContentAsInt();
                            m_pProfile->LANSetting.TCPIPSetting.DefaultGateway.field0 = nField;
                            if (nField > 0)
                            {
                                if (reader.ReadToNextSibling("nField1"))
                                {
                                    m_pProfile->LANSetting.TCPIPSetting.DefaultGateway.field1 = (byte)reader.ReadElementContentAsInt();
                                }

                                if (reader.ReadToNextSibling("nField2"))
                                {
                                    m_pProfile->LANSetting.TCPIPSetting.DefaultGateway.field2 = (byte)reader.ReadElementContentAsInt();
                                }

                                if (reader.ReadToNextSibling("nField3"))
                                {
                                    m_pProfile->LANSetting.TCPIPSetting.DefaultGateway.field3 = (byte)reader.ReadElementContentAsInt();
                                }
                            }
                        }
                        else
                        {
                            ret = false;
                        }
                    }
                    else
                    {
                        ret = false;
                    }

                    // GatewayMACAddr reads all six bytes with no zero shortcut, and each missing
                    // nField sets the result to false.
                    if (reader.ReadToFollowing("GatewayMACAddr"))
                    {
                        if (reader.ReadToDescendant("nField0"))
                        {
                            m_pProfile->LANSetting.TCPIPSetting.GatewayMACAddr.field0 = (byte)reader.ReadElementContentAsInt();
                        }
                        else
                        {
                            ret = false;
                        }

                        if (reader.ReadToNextSibling("nField1"))
                        {
                            m_pProfile->LANSetting.TCPIPSetting.GatewayMACAddr.field1 = (byte)reader.ReadElementContentAsInt();
                        }
                        else
                        {
                            ret = false;
                        }

                        if (reader.ReadToNextSibling("nField2"))
                        {
                            m_pProfile->LANSetting.TCPIPSetting.GatewayMACAddr.field2 = (byte)reader.ReadElementContentAsInt();
                        }
                        else
                        {
                            ret = false;
                        }

                        if (reader.ReadToNextSibling("nField3"))
                        {
                            m_pProfile->LANSetting.TCPIPSetting.GatewayMACAddr.field3 = (byte)reader.ReadElementContentAsInt();
                        }
                        else
                        {
                            ret = false;
                        }

                        if (reader.ReadToNextSibling("nField4"))
                        {
                            m_pProfile->LANSetting.TCPIPSetting.GatewayMACAddr.field4 = (byte)reader.ReadElementContentAsInt();
                        }
                        else
                        {
                            ret = false;
                        }

                        if (reader.ReadToNextSibling("nField5"))
                        {
                            m_pProfile->LANSetting.TCPIPSetting.GatewayMACAddr.field5 = (byte)reader.ReadElementContentAsInt();
                        }
                        else
                        {
                            ret = false;
                        }
                    }
                    else
                    {
                        ret = false;
                    }

                    // GatewayIPAddr, like the MAC block, reads all four bytes unconditionally.
                    if (reader.ReadToFollowing("GatewayIPAddr"))
                    {
                        if (reader.ReadToDescendant("nField0"))
                        {
                            m_pProfile->LANSetting.TCPIPSetting.GatewayIPAddr.field0 = (byte)reader.ReadElementContentAsInt();
                        }
                        else
                        {
                            ret = false;
                        }

                        if (reader.ReadToNextSibling("nField1"))
                        {
                            m_pProfile->LANSetting.TCPIPSetting.GatewayIPAddr.field1 = (byte)reader.ReadElementContentAsInt();
                        }
                        else
                        {
                            ret = false;
                        }

                        if (reader.ReadToNextSibling("nField2"))
                        {
                            m_pProfile->LANSetting.TCPIPSetting.GatewayIPAddr.field2 = (byte)reader.ReadElementContentAsInt();
                        }
                        else
                        {
                            ret = false;
                        }

                        if (reader.ReadToNextSibling("nField3"))
                        {
                            m_pProfile->LANSetting.TCPIPSetting.GatewayIPAddr.field3 = (byte)reader.ReadElementContentAsInt();
                        }
                        else
                        {
                            ret = false;
                        }
                    }
                    else
                    {
                        ret = false;
                    }

                    // The DNS blocks return to the zero-shortcut rule used for the IP, mask and
                    // gateway.
                    if (reader.ReadToFollowing("PriDNSAddress"))
                    {
                        if (reader.ReadToDescendant("nField0"))
                        {
                            byte nField = (byte)reader.ReadElementContentAsInt();
                            m_pProfile->LANSetting.TCPIPSetting.PriDNSAddress.field0 = nField;
                            if (nField > 0)
                            {
                                if (reader.ReadToNextSibling("nField1"))
                                {
                                    m_pProfile->LANSetting.TCPIPSetting.PriDNSAddress.field1 = (byte)reader.ReadElementContentAsInt();
                                }

                                if (reader.ReadToNextSibling("nField2"))
                                {
                                    m_pProfile->LANSetting.TCPIPSetting.PriDNSAddress.field2 = (byte)reader.ReadElementContentAsInt();
                                }

                                if (reader.ReadToNextSibling("nField3"))
                                {
                                    m_pProfile->LANSetting.TCPIPSetting.PriDNSAddress.field3 = (byte)reader.ReadElementContentAsInt();
                                }
                            }
                        }
                        else
                        {
                            ret = false;
                        }
                    }
                    else
                    {
                        ret = false;
                    }

                    if (reader.ReadToFollowing("SecDNSAddress"))
                    {
                        if (reader.ReadToDescendant("nField0"))
                        {
                            byte nField = (byte)reader.ReadElementContentAsInt();
                            m_pProfile->LANSetting.TCPIPSetting.SecDNSAddress.field0 = nField;
                            if (nField > 0)
                            {
                                if (reader.ReadToNextSibling("nField1"))
                                {
                                    m_pProfile->LANSetting.TCPIPSetting.SecDNSAddress.field1 = (byte)reader.ReadElementContentAsInt();
                                }

                                if (reader.ReadToNextSibling("nField2"))
                                {
                                    m_pProfile->LANSetting.TCPIPSetting.SecDNSAddress.field2 = (byte)reader.ReadElementContentAsInt();
                                }

                                if (reader.ReadToNextSibling("nField3"))
                                {
                                    m_pProfile->LANSetting.TCPIPSetting.SecDNSAddress.field3 = (byte)reader.ReadElementContentAsInt();
                                }
                            }
                        }
                        else
                        {
                            ret = false;
                        }
                    }
                    else
                    {
                        ret = false;
                    }
                }
                else
                {
                    ret = false;
                }

                // WLAN 
                if (reader.ReadToFollowing("WLANSetting"))
                {
                    //common
                    if (reader.ReadToDescendant("SSIDCount"))
                    {
                        // nAP comes from the file and bounds the loop over the struct's fixed ap
                        // array. A count larger than the number of AP elements present stops at
                        // the first missing AP and makes the result false.
                        Int32 nAP = reader.ReadElementContentAsInt();
                        m_pProfile->WLANSetting.nAP = nAP;
                        for (int i = 0; i < m_pProfile->WLANSetting.nAP; i++)
                        {
                            if (!reader.ReadToFollowing("AP"))
                            {
                                ret = false;
                                break;
                            }

                            // Entries are matched by position: the i-th AP found fills ap[i].
                            if (reader.ReadToFollowing("SSID"))
                            {
                                tmpHeapString = (char*)Marshal.StringToHGlobalUni(reader.ReadString()).ToPointer();
                                ptr1 = tmpHeapString;
                                dest = m_pProfile->WLANSetting.ap[i].szSSID;

                                do
                                {
                                    temp = *ptr1;
                                    *dest = temp;
                                    ptr1++;
                                    dest++;
                                } while (temp != 0);
                                Marshal.FreeHGlobal((IntPtr)tmpHeapString);

                                // isOpen and isManual are optional here. A missing one leaves the
                                // struct's value and does not change the result.
                                if (reader.ReadToNextSibling("isOpen"))
                                {
                                    m_pProfile->WLANSetting.ap[i].bOpen = reader.ReadElementContentAsBoolean();
                                }

                                if (reader.ReadToNextSibling("isManual"))
                                {
                                    m_pProfile->WLANSetting.ap[i].bManual = reader.ReadElementContentAsBoolean();
                                }
                            }
                            else
                            {
                                ret = false;
                            }
                        }
                    }
                    else
                    {
                        ret = false;
                    }

                    // ReadToFollowing skips the rest of the last AP and the end of APSetting to
                    // reach the WLAN DHCPEnabled; with nAP 0 it passes over the empty APSetting.
                    if (reader.ReadToFollowing("DHCPEnabled"))
                    {
                        m_pProfile->WLANSetting.bDHCP = reader.ReadElementContentAsBoolean();
                    }
                    else
                    {
                        ret = false;
                    }

                    if (reader.ReadToNextSibling("AutoDNS"))
                    {
                        m_pProfile->WLANSetting.bAutoDNS = reader.ReadElementContentAsBoolean();
                    }
                    else
                    {
                        ret = false;
                    }

                    // The WLAN addresses follow the same rules as the LAN ones, including the zero
                    // shortcut and ReadToFollowing for each block after IPAddress.
                    if (reader.ReadToNextSibling("IPAddress"))
                    {
                        if (reader.ReadToDescendant("nField0"))
                        {
                            byte nField = (byte)reader.ReadElementContentAsInt();
                            m_pProfile->WLANSetting.TCPIPSetting.IPAddress.field0 = nField;
                            if (nField > 0)
                            {
                                if (reader.ReadToNextSibling("nField1"))
                                {
                                    m_pProfile->WLANSetting.TCPIPSetting.IPAddress.field1 = (byte)reader.ReadElementContentAsInt();
                                }
                                if (reader.ReadToNextSibling("nField2"))
                                {
                                    m_pProfile->WLANSetting.TCPIPSetting.IPAddress.field2 = (byte)reader.ReadElementContentAsInt();
                                }
                                if (reader.ReadToNextSibling("nField3"))
                                {
                                    m_pProfile->WLANSetting.TCPIPSetting.IPAddress.field3 = (byte)reader.ReadElementContentAsInt();
                                }
                            }
                        }
                        else
                        {
                            ret = false;
                        }
                    }
                    else
                    {
                        ret = false;
                    }

                    if (reader.ReadToFollowing("SubnetMask"))
                    {
                        if (reader.ReadToDescendant("nField0"))
                        {
                            byte nField = (byte)reader.ReadElementContentAsInt();
                            m_pProfile->WLANSetting.TCPIPSetting.SubnetMask.field0 = nField;
                            if (nField > 0)
                            {
                                if (reader.ReadToNextSibling("nField1"))
                                {
                                    m_pProfile->WLANSetting.TCPIPSetting.SubnetMask.field1 = (byte)reader.ReadElementContentAsInt();
                                }
                                if (reader.ReadToNextSibling("nField2"))
                                {
                                    m_pProfile->WLANSetting.TCPIPSetting.SubnetMask.field2 = (byte)reader.ReadElementContentAsInt();
                                }
                                if (reader.ReadToNextSibling("nField3"))
                                {
                                    m_pProfile->WLANSetting.TCPIPSetting.SubnetMask.field3 = (byte)reader.ReadElementContentAsInt();
                                }
                            }
                        }
                        else
                        {
                            ret = false;
                        }
                    }
                    else
                    {
                        ret = false;
                    }

                    if (reader.ReadToFollowing("DefaultGateway"))
                    {
                        if (reader.ReadToDescendant("nField0"))
                        {
                            byte nField = (byte)reader.ReadElementContentAsInt();
                            m_pProfile->WLANSetting.TCPIPSetting.DefaultGateway.field0 = nField;
                            if (nField > 0)
                            {
                                if (reader.ReadToNextSibling("nField1"))
                                {
                                    m_pProfile->WLANSetting.TCPIPSetting.DefaultGateway.field1 = (byte)reader.ReadElementContentAsInt();
                                }
                                if (reader.ReadToNextSibling("nField2"))
                                {
                                    m_pProfile->WLANSetting.TCPIPSetting.DefaultGateway.field2 = (byte)reader.ReadElementContentAsInt();
                                }
                                if (reader.ReadToNextSibling("nField3"))
                                {
                                    m_pProfile->WLANSetting.TCPIPSetting.DefaultGateway.field3 = (byte)reader.ReadElementContentAsInt();
                                }
                            }
                        }
                        else
                        {
                            ret = false;
                        }
                    }
                    else
                    {
                        ret = false;
                    }

                    if (reader.ReadToFollowing("PriDNSAddress"))
                    {
                        if (reader.ReadToDescendant("nField0"))
                        {
                            byte nField = (byte)reader.ReadElementContentAsInt();
                            m_pProfile->WLANSetting.TCPIPSetting.PriDNSAddress.field0 = nField;
                            if (nField > 0)
                            {
                                if (reader.ReadToNextSibling("nField1"))
                                {
                                    m_pProfile->WLANSetting.TCPIPSetting.PriDNSAddress.field1 = (byte)reader.ReadElementContentAsInt();
                                }
                                if (reader.ReadToNextSibling("nField2"))
                                {
                                    m_pProfile->WLANSetting.TCPIPSetting.PriDNSAddress.field2 = (byte)reader.ReadElementContentAsInt();
                                }
                                if (reader.ReadToNextSibling("nField3"))
                                {
                                    m_pProfile->WLANSetting.TCPIPSetting.PriDNSAddress.field3 = (byte)reader.ReadElementContentAsInt();
                                }
                            }
                        }
                        else
                        {
                            ret = false;
                        }
                    }
                    else
                    {
                        ret = false;
                    }

                    if (reader.ReadToFollowing("SecDNSAddress"))
                    {
                        if (reader.ReadToDescendant("nField0"))
                        {
                            byte nField = (byte)reader.ReadElementContentAsInt();
                            m_pProfile->WLANSetting.TCPIPSetting.SecDNSAddress.field0 = nField;
                            if (nField > 0)
                            {
                                if (reader.ReadToNextSibling("nField1"))
                                {
                                    m_pProfile->WLANSetting.TCPIPSetting.SecDNSAddress.field1 = (byte)reader.ReadElementContentAsInt();
                                }
                                if (reader.ReadToNextSibling("nField2"))
                                {
                                    m_pProfile->WLANSetting.TCPIPSetting.SecDNSAddress.field2 = (byte)reader.ReadElementContentAsInt();
                                }
                                if (reader.ReadToNextSibling("nField3"))
                                {
                                    m_pProfile->WLANSetting.TCPIPSetting.SecDNSAddress.field3 = (byte)reader.ReadElementContentAsInt();
                                }
                            }
                        }
                        else
                        {
                            ret = false;
                        }
                    }
                    else
                    {
                        ret = false;
                    }
                }
                else
                {
                    ret = false;
                }

                // UsePPPoE
                if (reader.ReadToFollowing("UsePPPoE"))
                {
                    // UsePPPoE is read as a boolean; the PPPoESetting sibling after it is then
                    // found with ReadToNextSibling.
                    m_pProfile->bPPPoE = reader.ReadElementContentAsBoolean();
                }
                else
                {
                    ret = false;
                }

                // PPPoESetting
                if (reader.ReadToNextSibling("PPPoESetting"))
                {
                    if (reader.ReadToDescendant("UseCustomizeProgram"))
                    {
                        m_pProfile->PPPoESetting.bUseCustomizeProgram = reader.ReadElementContentAsBoolean();
                    }
                    else
                    {
                        ret = false;
                    }

                    // The path is read only when the flag just read is true, matching
                    // insertProfile, which leaves CustomProgramPath empty otherwise.
                    if (m_pProfile->PPPoESetting.bUseCustomizeProgram)
                    {
                        if (reader.ReadToFollowing("CustomProgramPath"))
                        {
                            tmpHeapString = (char*)Marshal.StringToHGlobalUni(
                                reader.ReadString()).ToPointer();
                            ptr1 = tmpHeapString;
                            dest = m_pProfile->PPPoESetting.szCustomProgramPath;

                            do
                            {
                                temp = *ptr1;
                                *dest = temp;
                                ptr1++;
                                dest++;
                            } while (temp != 0);
                            Marshal.FreeHGlobal((IntPtr)tmpHeapString);
                        }
                        else
                        {
                            ret = false;
                        }
                    }

                    // ConnName is read whatever bPPPoE is. ReadToFollowing finds the PPPoE one
                    // because it is the next ConnName in document order, ahead of the one in
                    // GPRS3GSetting.
                    if (reader.ReadToFollowing("ConnName"))
                    {
                        tmpHeapString = (char*)Marshal.StringToHGlobalUni(
                            reader.ReadString()).ToPointer();
                        ptr1 = tmpHeapString;
                        dest = m_pProfile->PPPoESetting.szConnName;

                        do
                        {
                            temp = *ptr1;
                            *dest = temp;
                            ptr1++;
                            dest++;
                        } while (temp != 0);
                        Marshal.FreeHGlobal((IntPtr)tmpHeapString);
                    }
                    else
                    {
                        ret = false;
                    }
                }
                else
                {
                    ret = false;
                }

                //FirewallSetting
                if (reader.ReadToFollowing("UseWindowsFirewall"))
                {
                    // ReadToFollowing here continues past the RASENTRY and RASCREDENTIALS elements
                    // without reading them.
                    m_pProfile->bFirewallSetting = reader.ReadElementContentAsBoolean();
                }
                else
                {
                    ret = false;
                }

                // ProxySetting
                if (reader.ReadToFollowing("UseProxy"))
                {
                    m_pProfile->bProxy = reader.ReadElementContentAsBoolean();
                }
                else
                {
                    ret = false;
                }

                // ProxySetting is found as a sibling of UseProxy, which
                // ReadElementContentAsBoolean has just left behind.
                if (reader.ReadToNextSibling("ProxySetting"))
                {
                    if (reader.ReadToDescendant("AutoDetectEnabled"))
                    {
                        m_pProfile->ProxySetting.bAutoDetect = reader.ReadElementContentAsBoolean();
                    }
                    else
                    {
                        ret = false;
                    }

                    if (reader.ReadToNextSibling("UseAutoConfigScript"))
                    {
                        m_pProfile->ProxySetting.bUseAutoConfigScript = reader.ReadElementContentAsBoolean();
                    }
                    else
                    {
                        ret = false;
                    }

                    if (m_pProfile->ProxySetting.bUseAutoConfigScript)
                    {
                        if (reader.ReadToFollowing("AutoConfigScriptAddress"))
                        {
                            // The proxy addresses go into sbyte buffers, so the text is converted
                            // through the system ANSI code page with StringToHGlobalAnsi and
                            // copied byte by byte up to and including the zero byte.
                            sbyte* tmpHeapStringA = (sbyte*)Marshal.StringToHGlobalAnsi(reader.ReadString()).ToPointer();
                            sbyte* ptrA = tmpHeapStringA;
                            sbyte* destA = m_pProfile->ProxySetting.szAutoConfigScriptAddress;
                            sbyte tempA;

                            do
                            {
                                tempA = *ptrA;
                                *destA = tempA;
                                ptrA++;
                                destA++;
                            } while (tempA != 0);
                            Marshal.FreeHGlobal((IntPtr)tmpHeapStringA);
                        }
                        else
                        {
                            ret = false;
                        }
                    }

                    if (reader.ReadToFollowing("UseProxyServer"))
                    {
                        m_pProfile->ProxySetting.bUseProxyServer = reader.ReadElementContentAsBoolean();
                    }
                    else
                    {
                        ret = false;
                    }

                    if (m_pProfile->ProxySetting.bUseProxyServer)
                    {
                        if (reader.ReadToNextSibling("ProxyServerAddress"))
                        {
                            sbyte* tmpHeapStringA = (sbyte*)Marshal.StringToHGlobalAnsi(reader.ReadString()).
                                ToPointer();
                            sbyte* ptrA = tmpHeapStringA;
                            sbyte* destA = m_pProfile->ProxySetting.szProxyServerAddress;
                            sbyte tempA;

                            do
                            {
                                tempA = *ptrA;
                                *destA = tempA;
                                ptrA++;
                                destA++;
                            } while (tempA != 0);
                            Marshal.FreeHGlobal((IntPtr)tmpHeapStringA);
                        }
                        else
                        {
                            ret = false;
                        }

                        // nServerport is read as a plain int, with no byte cast unlike the address
                        // fields.
                        if (reader.ReadToNextSibling("Serverport"))
                        {
                            m_pProfile->ProxySetting.nServerport = reader.ReadElementContentAsInt();
                        }
                        else
                        {
                            ret = false;
                        }
                    }
                }
                else
                {
                    ret = false;
                }

                // Shared Folder
                if (reader.ReadToFollowing("UseSharedFolder"))
                {
                    m_pProfile->bSharedFolder = reader.ReadElementContentAsBoolean();
                }
                else
                {
                    ret = false;
                }

                // The shared-folder count and entries are read only when the flag is true.
                // Otherwise nSharedFolderCount keeps the struct's previous value, even though the
                // file always stores a count.
                if (m_pProfile->bSharedFolder)
                {
                    if (reader.ReadToFollowing("SharedFolderCount"))
                    {
                        int sharedCount = reader.ReadElementContentAsInt();
                        m_pProfile->nSharedFolderCount = sharedCount;
                        for (int i = 0; i < sharedCount; i++)
                        {
                            // SharedName and SharedFolder are found with ReadToFollowing, so they
                            // are paired by order: the i-th SharedName and the next SharedFolder
                            // after it fill SharedFolder[i].
                            if (!reader.ReadToFollowing("SharedName"))
                            {
                                ret = false;
                                break;
                            }

                            tmpHeapString = (char*)Marshal.StringToHGlobalUni(
                                reader.ReadString()).ToPointer();
                            ptr1 = tmpHeapString;
                            dest = m_pProfile->SharedFolder[i].szSharedName;

                            do
                            {
                                temp = *ptr1;
                                *dest = temp;
                                ptr1++;
                                dest++;
                            } while (temp != 0);
                            Marshal.FreeHGlobal((IntPtr)tmpHeapString);

                            if (!reader.ReadToFollowing("SharedFolder"))
                            {
                                ret = false;
                                break;
                            }

                            tmpHeapString = (char*)Marshal.StringToHGlobalUni(
                                reader.ReadString()).ToPointer();
                            ptr1 = tmpHeapString;
                            dest = m_pProfile->SharedFolder[i].szSharedFolder;

                            do
                            {
                                temp = *ptr1;
                                *dest = temp;
                                ptr1++;
                                dest++;
                            } while (temp != 0);
                            Marshal.FreeHGlobal((IntPtr)tmpHeapString);
                        }
                    }
                    else
                    {
                        ret = false;
                    }
                }

                // Printer
                if (reader.ReadToFollowing("UsePrinter"))
                {
                    m_pProfile->bPrinter = reader.ReadElementContentAsBoolean();
                }
                else
                {
                    ret = false;
                }

                // DefaultPrinter is read only with the printer flag set, the same condition under
                // which insertProfile gives it text.
                if (m_pProfile->bPrinter)
                {
                    if (reader.ReadToFollowing("DefaultPrinter"))
                    {
                        tmpHeapString = (char*)Marshal.StringToHGlobalUni(
                            reader.ReadString()).ToPointer();
                        ptr1 = tmpHeapString;
                        dest = m_pProfile->szDefaultPrinter;

                        do
                        {
                            temp = *ptr1;
                            *dest = temp;
                            ptr1++;
                            dest++;
                        } while (temp != 0);
                        Marshal.FreeHGlobal((IntPtr)tmpHeapString);
                    }
                    else
                    {
                        ret = false;
                    }
                }

                // Launch Program
                if (reader.ReadToFollowing("UseProgram"))
                {
                    m_pProfile->bLaunchProgram = reader.ReadElementContentAsBoolean();
                }
                else
                {
                    ret = false;
                }

                if (m_pProfile->bLaunchProgram)
                {
                    if (reader.ReadToFollowing("ProgramCount"))
                    {
                        int programCount = reader.ReadElementContentAsInt();
                        m_pProfile->nLaunchProgramCount = programCount;
                        for (int i = 0; i < programCount; i++)
                        {
                            // ReadToFollowing matches the whole name, so Program is not confused
                            // with ProgramCount or ProgramSetting. The i-th Program fills
                            // LaunchProgram[i].
                            if (!reader.ReadToFollowing("Program"))
                            {
                                ret = false;
                                break;
                            }

                            tmpHeapString = (char*)Marshal.StringToHGlobalUni(
                                reader.ReadString()).ToPointer();
                            ptr1 = tmpHeapString;
                            dest = m_pProfile->LaunchProgram[i].szProgram;

                            do
                            {
                                temp = *ptr1;
                                *dest = temp;
                                ptr1++;
                                dest++;
                            } while (temp != 0);
                            Marshal.FreeHGlobal((IntPtr)tmpHeapString);
                        }
                    }
                    else
                    {
                        ret = false;
                    }
                }

                // 3G
                if (reader.ReadToFollowing("Use3GGPRS"))
                {
                    m_pProfile->b3G_GPRS_Setting = reader.ReadElementContentAsBoolean();
                }
                else
                {
                    ret = false;
                }

                if (m_pProfile->b3G_GPRS_Setting)
                {
                    // ReadToNextSibling works here because ReadElementContentAsBoolean left the
                    // reader just after Use3GGPRS, at the level of Profile's children.
                    if (reader.ReadToNextSibling("GPRS3GSetting"))
                    {
                        if (reader.ReadToDescendant("Type"))
                        {
                            m_pProfile->GPRS3GSetting.nConnTypeSetting = reader.ReadElementContentAsInt();
                        }
                        else
                        {
                            ret = false;
                        }

                        if (reader.ReadToNextSibling("ConnName"))
                        {
                            tmpHeapString = (char*)Marshal.StringToHGlobalUni(reader.ReadString()).ToPointer();
                            ptr1 = tmpHeapString;
                            dest = m_pProfile->GPRS3GSetting.szConnName;

                            do
                            {
                                temp = *ptr1;
                                *dest = temp;
                                ptr1++;
                                dest++;
                            } while (temp != 0);
                            Marshal.FreeHGlobal((IntPtr)tmpHeapString);
                        }
                        else
                        {
                            ret = false;
                        }

                        if (reader.ReadToNextSibling("ModemName"))
                        {
                            tmpHeapString = (char*)Marshal.StringToHGlobalUni(reader.ReadString()).ToPointer();
                            ptr1 = tmpHeapString;
                            dest = m_pProfile->GPRS3GSetting.szModemName;

                            do
                            {
                                temp = *ptr1;
                                *dest = temp;
                                ptr1++;
                                dest++;
                            } while (temp != 0);
                            Marshal.FreeHGlobal((IntPtr)tmpHeapString);
                        }
                        else
                        {
                            ret = false;
                        }

                        if (reader.ReadToNextSibling("UserName"))
                        {
                            tmpHeapString = (char*)Marshal.StringToHGlobalUni(reader.ReadString()).ToPointer();
                            ptr1 = tmpHeapString;
                            dest = m_pProfile->GPRS3GSetting.szUserName;

                            do
                            {
                                temp = *ptr1;
                                *dest = temp;
                                ptr1++;
                                dest++;
                            } while (temp != 0);
                            Marshal.FreeHGlobal((IntPtr)tmpHeapString);
                        }
                        else
                        {
                            ret = false;
                        }

                        if (reader.ReadToNextSibling("Password"))
                        {
                            tmpHeapString = (char*)Marshal.StringToHGlobalUni(reader.ReadString()).ToPointer();
                            ptr1 = tmpHeapString;
                            dest = m_pProfile->GPRS3GSetting.szPassword;

                            do
                            {
                                temp = *ptr1;
                                *dest = temp;
                                ptr1++;
                                dest++;
                            } while (temp != 0);
                            Marshal.FreeHGlobal((IntPtr)tmpHeapString);
                        }
                        else
                        {
                            ret = false;
                        }

                        if (reader.ReadToNextSibling("PhoneNumber"))
                        {
                            tmpHeapString = (char*)Marshal.StringToHGlobalUni(reader.ReadString()).ToPointer();
                            ptr1 = tmpHeapString;
                            dest = m_pProfile->GPRS3GSetting.szPhoneNumber;

                            do
                            {
                                temp = *ptr1;
                                *dest = temp;
                                ptr1++;
                                dest++;
                            } while (temp != 0);
                            Marshal.FreeHGlobal((IntPtr)tmpHeapString);
                        }
                        else
                        {
                            ret = false;
                        }

                        // The Apn text is read only for the CStringArray_UseISP type. For other
                        // types the empty Apn element is passed over by the next sibling search,
                        // for DHCPEnabled.
                        if (m_pProfile->GPRS3GSetting.nConnTypeSetting == (int)eCode.ConnTypeSetting.CStringArray_UseISP)
                        {
                            if (reader.ReadToNextSibling("Apn"))
                            {
                                tmpHeapString = (char*)Marshal.StringToHGlobalUni(reader.ReadString()).ToPointer();
                                ptr1 = tmpHeapString;
                                dest = m_pProfile->GPRS3GSetting.szAPN;

                                do
                                {
                                    temp = *ptr1;
                                    *dest = temp;
                                    ptr1++;
                                    dest++;
                                } while (temp != 0);
                                Marshal.FreeHGlobal((IntPtr)tmpHeapString);
                            }
                            else
                            {
                                ret = false;
                            }
                        }

                        if (reader.ReadToNextSibling("DHCPEnabled"))
                        {
                            m_pProfile->GPRS3GSetting.bDHCP = reader.ReadElementContentAsBoolean();
                        }
                        else
                        {
                            ret = false;
                        }

                        if (reader.ReadToNextSibling("AutoDNS"))
                        {
                            m_pProfile->GPRS3GSetting.bAutoDNS = reader.ReadElementContentAsBoolean();
                        }
                        else
                        {
                            ret = false;
                        }

                        if (reader.ReadToNextSibling("IPAddress"))
                        {
                            if (reader.ReadToDescendant("nField0"))
                            {
                                byte nField = (byte)reader.ReadElementContentAsInt();
                                m_pProfile->GPRS3GSetting.TCPIPSetting.IPAddress.field0 = nField;
                                if (nField > 0)
                                {
                                    if (reader.ReadToNextSibling("nField1"))
                                    {
                                        m_pProfile->GPRS3GSetting.TCPIPSetting.IPAddress.field1 = (byte)reader.ReadElementContentAsInt();
                                    }

                                    if (reader.ReadToNextSibling("nField2"))
                                    {
                                        m_pProfile->GPRS3GSetting.TCPIPSetting.IPAddress.field2 = (byte)reader.ReadElementContentAsInt();
                                    }

                                    if (reader.ReadToNextSibling("nField3"))
                                    {
                                        m_pProfile->GPRS3GSetting.TCPIPSetting.IPAddress.field3 = (byte)reader.ReadElementContentAsInt();
                                    }
                                }
                            }
                            else
                            {
                                ret = false;
                            }
                        }
                        else
                        {
                            ret = false;
                        }

                        // As in the LAN block, SubnetMask is found with ReadToFollowing because
                        // the IPAddress block may leave the reader inside IPAddress.
                        if (reader.ReadToFollowing("SubnetMask"))
                        {
                            if (reader.ReadToDescendant("nField0"))
                            {
                                byte nField = (byte)reader.ReadElementContentAsInt();
                                m_pProfile->GPRS3GSetting.TCPIPSetting.SubnetMask.field0 = nField;
                                if (nField > 0)
                                {
                                    if (reader.ReadToNextSibling("nField1"))
                                    {
                                        m_pProfile->GPRS3GSetting.TCPIPSetting.SubnetMask.field1 = (byte)reader.ReadElementContentAsInt();
                                    }

                                    if (reader.ReadToNextSibling("nField2"))
                                    {
                                        m_pProfile->GPRS3GSetting.TCPIPSetting.SubnetMask.field2 = (byte)reader.ReadElementContentAsInt();
                                    }

                                    if (reader.ReadToNextSibling("nField3"))
                                    {
                                        m_pProfile->GPRS3GSetting.TCPIPSetting.SubnetMask.field3 = (byte)reader.ReadElementContentAsInt();
                                    }
                                }
                            }
                            else
                            {
                                ret = false;
                            }
                        }
                        else
                        {
                            ret = false;
                        }

                        if (reader.ReadToFollowing("DefaultGateway"))
                        {
                            if (reader.ReadToDescendant("nField0"))
                            {
                                byte nField = (byte)reader.ReadElementContentAsInt();
                                m_pProfile->GPRS3GSetting.TCPIPSetting.DefaultGateway.field0 = nField;
                                if (nField > 0)
                                {
                                    if (reader.ReadToNextSibling("nField1"))
                                    {
                                        m_pProfile->GPRS3GSetting.TCPIPSetting.DefaultGateway.field1 = (byte)reader.ReadElementContentAsInt();
                                    }

                                    if (reader.ReadToNextSibling("nField2"))
                                    {
                                        m_pProfile->GPRS3GSetting.TCPIPSetting.DefaultGateway.field2 = (byte)reader.ReadElementContentAsInt();
                                    }

                                    if (reader.ReadToNextSibling("nField3"))
                                    {
                                        m_pProfile->GPRS3GSetting.TCPIPSetting.DefaultGateway.field3 = (byte)reader.ReadElementContentAsInt();
                                    }
                                }
                            }
                            else
                            {
                                ret = false;
                            }
                        }
                        else
                        {
                            ret = false;
                        }


                        if (reader.ReadToFollowing("PriDNSAddress"))
                        {
                            if (reader.ReadToDescendant("nField0"))
                            {
                                byte nField = (byte)reader.ReadElementContentAsInt();
                                m_pProfile->GPRS3GSetting.TCPIPSetting.PriDNSAddress.field0 = nField;
                                if (nField > 0)
                                {
                                    if (reader.ReadToNextSibling("nField1"))
                                    {
                                        m_pProfile->GPRS3GSetting.TCPIPSetting.PriDNSAddress.field1 = (byte)reader.ReadElementContentAsInt();
                                    }

                                    if (reader.ReadToNextSibling("nField2"))
                                    {
                                        m_pProfile->GPRS3GSetting.TCPIPSetting.PriDNSAddress.field2 = (byte)reader.ReadElementContentAsInt();
                                    }

                                    if (reader.ReadToNextSibling("nField3"))
                                    {
                                        m_pProfile->GPRS3GSetting.TCPIPSetting.PriDNSAddress.field3 = (byte)reader.ReadElementContentAsInt();
                                    }
                                }
                            }
                            else
                            {
                                ret = false;
                            }
                        }
                        else
                        {
                            ret = false;
                        }

                        if (reader.ReadToFollowing("SecDNSAddress"))
                        {
                            if (reader.ReadToDescendant("nField0"))
                            {
                                byte nField = (byte)reader.ReadElementContentAsInt();
                                m_pProfile->GPRS3GSetting.TCPIPSetting.SecDNSAddress.field0 = nField;
                                if (nField > 0)
                                {
                                    if (reader.ReadToNextSibling("nField1"))
                                    {
                                        m_pProfile->GPRS3GSetting.TCPIPSetting.SecDNSAddress.field1 = (byte)reader.ReadElementContentAsInt();
                                    }

                                    if (reader.ReadToNextSibling("nField2"))
                                    {
                                        m_pProfile->GPRS3GSetting.TCPIPSetting.SecDNSAddress.field2 = (byte)reader.ReadElementContentAsInt();
                                    }

                                    if (reader.ReadToNextSibling("nField3"))
                                    {
                                        m_pProfile->GPRS3GSetting.TCPIPSetting.SecDNSAddress.field3 = (byte)reader.ReadElementContentAsInt();
                                    }
                                }
                            }
                            else
                            {
                                ret = false;
                            }
                        }
                        else
                        {
                            ret = false;
                        }
                    }
                    else
                    {
                        ret = false;
                    }
                }
            }
            else
            {
                ret = false;
            }
            // false also comes back when the Name did not match, so this result alone cannot tell
            // a different profile from an incomplete matching one.
            return ret;
        }

        /// <summary>
        /// Fills the struct from a navigator positioned on a Profile element, moving from Name
        /// through its siblings with MoveToNext(name), into a section with MoveToChild and back out
        /// with MoveToParent. MoveToNext and MoveToChild leave the navigator in place when they
        /// fail, and MoveToNext by name skips siblings with other names, so missing optional
        /// elements are passed over. Returns false only when there is no Name child; any other
        /// missing element leaves its struct field as it was and the result true.
        /// </summary>
        unsafe bool XPathReadProfile(XPathNavigator myNavigator, ALRIRIO_ENM_PROFILE* m_pProfile)
        {
            bool ret = true;

            if (myNavigator.MoveToChild("Name",""))
            {
                // szName receives the stored spelling of the name, copied with its terminating
                // zero.
                char* tmpHeapString = (char*)Marshal.StringToHGlobalUni(myNavigator.Value).ToPointer();
                char* ptr1 = tmpHeapString;
                char temp;
                char* dest = m_pProfile->szName;

                do
                {
                    temp = *ptr1;
                    *dest = temp;
                    ptr1++;
                    dest++;
                } while (temp != 0);
                Marshal.FreeHGlobal((IntPtr)tmpHeapString);


                // LAN     
                if (myNavigator.MoveToNext("LANSetting", ""))
                {
                    if (myNavigator.MoveToChild("DHCPEnabled", ""))
                    {
                        m_pProfile->LANSetting.bDHCP = myNavigator.ValueAsBoolean;
                    }

                    if (myNavigator.MoveToNext("AutoDNS", ""))
                    {
                        m_pProfile->LANSetting.bAutoDNS = myNavigator.ValueAsBoolean;
                    }

                    // The && runs the block only when both moves succeed. If IPAddress exists but
                    // has no nField0, the navigator stays on IPAddress, which is still the right
                    // level for the next MoveToNext, so no MoveToParent is needed in that case.
                    if (myNavigator.MoveToNext("IPAddress", "") &&
                        myNavigator.MoveToChild("nField0", ""))
                    {
                        byte nField = (byte)myNavigator.ValueAsInt;
                        m_pProfile->LANSetting.TCPIPSetting.IPAddress.field0 = nField;
                        if (nField > 0)
                        {
                            if (myNavigator.MoveToNext("nField1", ""))
                            {
                                m_pProfile->LANSetting.TCPIPSetting.IPAddress.field1 = (byte)myNavigator.ValueAsInt;
                            }

                            if (myNavigator.MoveToNext("nField2", ""))
                            {
                                m_pProfile->LANSetting.TCPIPSetting.IPAddress.field2 = (byte)myNavigator.ValueAsInt;
                            }

                            if (myNavigator.MoveToNext("nField3", ""))
                            {
                                m_pProfile->LANSetting.TCPIPSetting.IPAddress.field3 = (byte)myNavigator.ValueAsInt;
                            }
                        }
                        // Climbs from the last nField read back to IPAddress, so the search for
                        // SubnetMask runs among LANSetting's children.
                        myNavigator.MoveToParent();
                    }

                    if (myNavigator.MoveToNext("SubnetMask", "") &&
                        myNavigator.MoveToChild("nField0", ""))
                    {
                        byte nField = (byte)myNavigator.ValueAsInt;
                        m_pProfile->LANSetting.TCPIPSetting.SubnetMask.field0 = nField;
                        if (nField > 0)
                        {
                            if (myNavigator.MoveToNext("nField1", ""))
                            {
                                m_pProfile->LANSetting.TCPIPSetting.SubnetMask.field1 = (byte)myNavigator.ValueAsInt;
                            }

                            if (myNavigator.MoveToNext("nField2", ""))
                            {
                                m_pProfile->LANSetting.TCPIPSetting.SubnetMask.field2 = (byte)myNavigator.ValueAsInt;
                            }

                            if (myNavigator.MoveToNext("nField3", ""))
                            {
                                m_pProfile->LANSetting.TCPIPSetting.SubnetMask.field3 = (byte)myNavigator.ValueAsInt;
                            }
                        }
                        myNavigator.MoveToParent();
                    }

                    if (myNavigator.MoveToNext("DefaultGateway", "") &&
                        myNavigator.MoveToChild("nField0", ""))
                    {
                        byte nField = (byte)myNavigator.ValueAsInt;
                        m_pProfile->LANSetting.TCPIPSetting.DefaultGateway.field0 = nField;
                        if (nField > 0)
                        {
                            if (myNavigator.MoveToNext("nField1", ""))
                            {
                                m_pProfile->LANSetting.TCPIPSetting.DefaultGateway.field1 = (byte)myNavigator.ValueAsInt;
                            }

                            if (myNavigator.MoveToNext("nField2", ""))
                            {
                                m_pProfile->LANSetting.TCPIPSetting.DefaultGateway.field2 = (byte)myNavigator.ValueAsInt;
                            }

                            if (myNavigator.MoveToNext("nField3", ""))
                            {
                                m_pProfile->LANSetting.TCPIPSetting.DefaultGateway.field3 = (byte)myNavigator.ValueAsInt;
                            }
                        }
                        myNavigator.MoveToParent();
                    }

                    // The MAC block reads each of the six bytes it finds, with no zero shortcut,
                    // then returns to GatewayMACAddr.
                    if (myNavigator.MoveToNext("GatewayMACAddr", "") &&
                        myNavigator.MoveToChild("nField0", ""))
                    {
                        m_pProfile->LANSetting.TCPIPSetting.GatewayMACAddr.field0 = (byte)myNavigator.ValueAsInt;

                        if (myNavigator.MoveToNext("nField1", ""))
                        {
                            m_pProfile->LANSetting.TCPIPSetting.GatewayMACAddr.field1 = (byte)myNavigator.ValueAsInt;
                        }

                        if (myNavigator.MoveToNext("nField2", ""))
                        {
                            m_pProfile->LANSetting.TCPIPSetting.GatewayMACAddr.field2 = (byte)myNavigator.ValueAsInt;
                        }

                        if (myNavigator.MoveToNext("nField3", ""))
                        {
                            m_pProfile->LANSetting.TCPIPSetting.GatewayMACAddr.field3 = (byte)myNavigator.ValueAsInt;
                        }

                        if (myNavigator.MoveToNext("nField4", ""))
                        {
                            m_pProfile->LANSetting.TCPIPSetting.GatewayMACAddr.field4 = (byte)myNavigator.ValueAsInt;
                        }

                        if (myNavigator.MoveToNext("nField5", ""))
                        {
                            m_pProfile->LANSetting.TCPIPSetting.GatewayMACAddr.field5 = (byte)myNavigator.ValueAsInt;
                        }

                        myNavigator.MoveToParent();
                    }
                    // GatewayIPAddr reads its nField children one by one without the zero shortcut
                    // and then returns to GatewayIPAddr.
                    if (myNavigator.MoveToNext("GatewayIPAddr", ""))
                    {
                        if (myNavigator.MoveToChild("nField0", ""))
                        {
                            m_pProfile->LANSetting.TCPIPSetting.GatewayIPAddr.field0 = (byte)myNavigator.ValueAsInt;
                        }

                        if (myNavigator.MoveToNext("nField1", ""))
                        {
                            m_pProfile->LANSetting.TCPIPSetting.GatewayIPAddr.field1 = (byte)myNavigator.ValueAsInt;
                        }

                        if (myNavigator.MoveToNext("nField2", ""))
                        {
                            m_pProfile->LANSetting.TCPIPSetting.GatewayIPAddr.field2 = (byte)myNavigator.ValueAsInt;
                        }

                        if (myNavigator.MoveToNext("nField3", ""))
                        {
                            m_pProfile->LANSetting.TCPIPSetting.GatewayIPAddr.field3 = (byte)myNavigator.ValueAsInt;
                        }
                        myNavigator.MoveToParent();
                    }
                    if (myNavigator.MoveToNext("PriDNSAddress", "") &&
                        myNavigator.MoveToChild("nField0", ""))
                    {
                        byte nField = (byte)myNavigator.ValueAsInt;
                        m_pProfile->LANSetting.TCPIPSetting.PriDNSAddress.field0 = nField;
                        if (nField > 0)
                        {
                            if (myNavigator.MoveToNext("nField1", ""))
                            {
                                m_pProfile->LANSetting.TCPIPSetting.PriDNSAddress.field1 = (byte)myNavigator.ValueAsInt;
                            }

                            if (myNavigator.MoveToNext("nField2", ""))
                            {
                                m_pProfile->LANSetting.TCPIPSetting.PriDNSAddress.field2 = (byte)myNavigator.ValueAsInt;
                            }

                            if (myNavigator.MoveToNext("nField3", ""))
                            {
                                m_pProfile->LANSetting.TCPIPSetting.PriDNSAddress.field3 = (byte)myNavigator.ValueAsInt;
                            }
                        }

                        myNavigator.MoveToParent();
                    }

                    if (myNavigator.MoveToNext("SecDNSAddress", "") &&
                        myNavigator.MoveToChild("nField0", ""))
                    {
                        byte nField = (byte)myNavigator.ValueAsInt;
                        m_pProfile->LANSetting.TCPIPSetting.SecDNSAddress.field0 = nField;
                        if (nField > 0)
                        {
                            if (myNavigator.MoveToNext("nField1", ""))
                            {
                                m_pProfile->LANSetting.TCPIPSetting.SecDNSAddress.field1 = (byte)myNavigator.ValueAsInt;
                            }

                            if (myNavigator.MoveToNext("nField2", ""))
                            {
                                m_pProfile->LANSetting.TCPIPSetting.SecDNSAddress.field2 = (byte)myNavigator.ValueAsInt;
                            }

                            if (myNavigator.MoveToNext("nField3", ""))
                            {
                                m_pProfile->LANSetting.TCPIPSetting.SecDNSAddress.field3 = (byte)myNavigator.ValueAsInt;
                            }
                        }

                        myNavigator.MoveToParent();
                    }
                }
                // Moves from the LAN children up to LANSetting itself, so the next MoveToNext
                // looks among Profile's children for WLANSetting.
                myNavigator.MoveToParent();

                // WLAN 
                if (myNavigator.MoveToNext("WLANSetting", ""))
                {
                    //common
                    if (myNavigator.MoveToChild("SSIDCount", ""))
                    {
                        Int32 nAP = myNavigator.ValueAsInt;
                        m_pProfile->WLANSetting.nAP = nAP;
                        // APs are read only for a positive count. With 0 the navigator stays on
                        // SSIDCount, which is already a sibling of DHCPEnabled.
                        if (nAP > 0)
                        {
                            {
                                // tmpNavigator marks the WLAN DHCPEnabled element and is the end
                                // bound for MoveToFollowing, so the AP search cannot run past
                                // APSetting into later parts of the profile.
                                XPathNavigator tmpNavigator = myNavigator.Clone();
                                tmpNavigator.MoveToNext("DHCPEnabled", "");
                                bool bFoundAP = false;

                                if (myNavigator.MoveToNext("APSetting", ""))
                                {
                                    for (int i = 0; i < m_pProfile->WLANSetting.nAP; i++)
                                    {
                                        // From APSetting, or from the previous AP after
                                        // MoveToParent, MoveToFollowing finds the next AP in
                                        // document order before the bound. Fewer AP elements than
                                        // nAP end the loop early without changing the result.
                                        if (!myNavigator.MoveToFollowing("AP", "", tmpNavigator))
                                        {
                                            break;
                                        }

                                        // Set once the navigator has moved down to an AP, so the
                                        // code after the loop knows to climb one level back to
                                        // APSetting.
                                        bFoundAP = true;

                                        if (myNavigator.MoveToChild("SSID", ""))
                                        {
                                            tmpHeapString = (char*)Marshal.StringToHGlobalUni(myNavigator.Value).ToPointer();
                                            ptr1 = tmpHeapString;
                                            dest = m_pProfile->WLANSetting.ap[i].szSSID;

                                            do
                                            {
                                                temp = *ptr1;
                                                *dest = temp;
                                                ptr1++;
                                                dest++;
                                            } while (temp != 0);
                                            Marshal.FreeHGlobal((IntPtr)tmpHeapString);

                                            if (myNavigator.MoveToNext("isOpen", ""))
                                            {
                                                m_pProfile->WLANSetting.ap[i].bOpen = myNavigator.ValueAsBoolean;
                                            }

                                            if (myNavigator.MoveToNext("isManual", ""))
                                            {
                                                m_pProfile->WLANSetting.ap[i].bManual = myNavigator.ValueAsBoolean;
                                            }

                                            // Back from isManual, isOpen or SSID to the AP
                                            // element, from which the next MoveToFollowing starts.
                                            myNavigator.MoveToParent();
                                            
                                        }
                                    }
                                    if (bFoundAP)
                                    {
                                        // Climbs from the last AP to APSetting, a sibling of
                                        // DHCPEnabled. When no AP was found the navigator is still
                                        // on APSetting and must not move.
                                        myNavigator.MoveToParent();
                                    }
                                }
                            }
                        }
                    }

                    // The navigator now sits on SSIDCount or APSetting, both siblings of
                    // DHCPEnabled, so the WLAN flags and addresses are read the same way as the
                    // LAN ones.
                    if (myNavigator.MoveToNext("DHCPEnabled", ""))
                    {
                        m_pProfile->WLANSetting.bDHCP = myNavigator.ValueAsBoolean;
                    }

                    if (myNavigator.MoveToNext("AutoDNS", ""))
                    {
                        m_pProfile->WLANSetting.bAutoDNS = myNavigator.ValueAsBoolean;
                    }

                    if (myNavigator.MoveToNext("IPAddress", "") &&
                        myNavigator.MoveToChild("nField0", ""))
                    {
                        byte nField = (byte)myNavigator.ValueAsInt;
                        m_pProfile->WLANSetting.TCPIPSetting.IPAddress.field0 = nField;
                        if (nField > 0)
                        {
                            if (myNavigator.MoveToNext("nField1", ""))
                            {
                                m_pProfile->WLANSetting.TCPIPSetting.IPAddress.field1 = (byte)myNavigator.ValueAsInt;
                            }
                            if (myNavigator.MoveToNext("nField2", ""))
                            {
                                m_pProfile->WLANSetting.TCPIPSetting.IPAddress.field2 = (byte)myNavigator.ValueAsInt;
                            }
                            if (myNavigator.MoveToNext("nField3", ""))
                            {
                                m_pProfile->WLANSetting.TCPIPSetting.IPAddress.field3 = (byte)myNavigator.ValueAsInt;
                            }
                        }
                        myNavigator.MoveToParent();
                    }
                    if (myNavigator.MoveToNext("SubnetMask", "") &&
                        myNavigator.MoveToChild("nField0", ""))
                    {
                        byte nField = (byte)myNavigator.ValueAsInt;
                        m_pProfile->WLANSetting.TCPIPSetting.SubnetMask.field0 = nField;
                        if (nField > 0)
                        {
                            if (myNavigator.MoveToNext("nField1", ""))
                            {
                                m_pProfile->WLANSetting.TCPIPSetting.SubnetMask.field1 = (byte)myNavigator.ValueAsInt;
                            }
                            if (myNavigator.MoveToNext("nField2", ""))
                            {
                                m_pProfile->WLANSetting.TCPIPSetting.SubnetMask.field2 = (byte)myNavigator.ValueAsInt;
                            }
                            if (myNavigator.MoveToNext("nField3", ""))
                            {
                                m_pProfile->WLANSetting.TCPIPSetting.SubnetMask.field3 = (byte)myNavigator.ValueAsInt;
                            }

                        }
                        myNavigator.MoveToParent();
                    }

                    if (myNavigator.MoveToNext("DefaultGateway", "") &&
                        myNavigator.MoveToChild("nField0", ""))
                    {
                        byte nField = (byte)myNavigator.ValueAsInt;
                        m_pProfile->WLANSetting.TCPIPSetting.DefaultGateway.field0 = nField;
                        if (nField > 0)
                        {
                            if (myNavigator.MoveToNext("nField1", ""))
                            {
                                m_pProfile->WLANSetting.TCPIPSetting.DefaultGateway.field1 = (byte)myNavigator.ValueAsInt;
                            }
                            if (myNavigator.MoveToNext("nField2", ""))
                            {
                                m_pProfile->WLANSetting.TCPIPSetting.DefaultGateway.field2 = (byte)myNavigator.ValueAsInt;
                            }
                            if (myNavigator.MoveToNext("nField3", ""))
                            {
                                m_pProfile->WLANSetting.TCPIPSetting.DefaultGateway.field3 = (byte)myNavigator.ValueAsInt;
                            }
                        }
                        myNavigator.MoveToParent();
                    }

                    if (myNavigator.MoveToNext("PriDNSAddress", "") &&
                        myNavigator.MoveToChild("nField0", ""))
                    {
                        byte nField = (byte)myNavigator.ValueAsInt;
                        m_pProfile->WLANSetting.TCPIPSetting.PriDNSAddress.field0 = nField;
                        if (nField > 0)
                        {
                            if (myNavigator.MoveToNext("nField1", ""))
                            {
                                m_pProfile->WLANSetting.TCPIPSetting.PriDNSAddress.field1 = (byte)myNavigator.ValueAsInt;
                            }
                            if (myNavigator.MoveToNext("nField2", ""))
                            {
                                m_pProfile->WLANSetting.TCPIPSetting.PriDNSAddress.field2 = (byte)myNavigator.ValueAsInt;
                            }
                            if (myNavigator.MoveToNext("nField3", ""))
                            {
                                m_pProfile->WLANSetting.TCPIPSetting.PriDNSAddress.field3 = (byte)myNavigator.ValueAsInt;
                            }
                        }
                        myNavigator.MoveToParent();
                    }

                    if (myNavigator.MoveToNext("SecDNSAddress", "") &&
                        myNavigator.MoveToChild("nField0", ""))
                    {
                        byte nField = (byte)myNavigator.ValueAsInt;
                        m_pProfile->WLANSetting.TCPIPSetting.SecDNSAddress.field0 = nField;
                        if (nField > 0)
                        {
                            if (myNavigator.MoveToNext("nField1", ""))
                            {
                                m_pProfile->WLANSetting.TCPIPSetting.SecDNSAddress.field1 = (byte)myNavigator.ValueAsInt;
                            }
                            if (myNavigator.MoveToNext("nField2", ""))
                            {
                                m_pProfile->WLANSetting.TCPIPSetting.SecDNSAddress.field2 = (byte)myNavigator.ValueAsInt;
                            }
                            if (myNavigator.MoveToNext("nField3", ""))
                            {
                                m_pProfile->WLANSetting.TCPIPSetting.SecDNSAddress.field3 = (byte)myNavigator.ValueAsInt;
                            }
                        }
                        myNavigator.MoveToParent();
                    }
                }
                // Moves from the WLAN children up to WLANSetting, so the following MoveToNext
                // calls search Profile's children.
                myNavigator.MoveToParent();

                // UsePPPoE
                if (myNavigator.MoveToNext("UsePPPoE", ""))
                {
                    m_pProfile->bPPPoE = myNavigator.ValueAsBoolean;
                }

                // PPPoESetting
                if (myNavigator.MoveToNext("PPPoESetting", "") &&
                    myNavigator.MoveToChild("UseCustomizeProgram", ""))
                {
                    // bCustom decides whether CustomProgramPath is read. When it is false, the
                    // MoveToNext("ConnName") below skips the empty path element by name.
                    bool bCustom = myNavigator.ValueAsBoolean;
                    m_pProfile->PPPoESetting.bUseCustomizeProgram = bCustom;

                    if (bCustom)
                    {
                        if (myNavigator.MoveToNext("CustomProgramPath", ""))
                        {
                            tmpHeapString = (char*)Marshal.StringToHGlobalUni(
                                myNavigator.Value).ToPointer();
                            ptr1 = tmpHeapString;
                            dest = m_pProfile->PPPoESetting.szCustomProgramPath;

                            do
                            {
                                temp = *ptr1;
                                *dest = temp;
                                ptr1++;
                                dest++;
                            } while (temp != 0);
                            Marshal.FreeHGlobal((IntPtr)tmpHeapString);
                        }
                    }

                    // ConnName is copied whatever UsePPPoE says; insertProfile leaves it empty
                    // when PPPoE is off, so the struct then gets an empty string.
                    if (myNavigator.MoveToNext("ConnName", ""))
                    {
                        tmpHeapString = (char*)Marshal.StringToHGlobalUni(
                            myNavigator.Value).ToPointer();
                        ptr1 = tmpHeapString;
                        dest = m_pProfile->PPPoESetting.szConnName;

                        do
                        {
                            temp = *ptr1;
                            *dest = temp;
                            ptr1++;
                            dest++;
                        } while (temp != 0);
                        Marshal.FreeHGlobal((IntPtr)tmpHeapString);
                    }
                    // Returns to PPPoESetting, so UseWindowsFirewall is searched among Profile's
                    // children.
                    myNavigator.MoveToParent();
                }

                if (myNavigator.MoveToNext("UseWindowsFirewall", ""))
                {
                    m_pProfile->bFirewallSetting = myNavigator.ValueAsBoolean;
                }

                // ProxySetting
                if (myNavigator.MoveToNext("UseProxy", ""))
                {
                    m_pProfile->bProxy = myNavigator.ValueAsBoolean;
                }

                // AutoDetectEnabled must exist for any proxy detail to be read. If it is missing,
                // the navigator stays on ProxySetting and the whole section is passed over.
                if (myNavigator.MoveToNext("ProxySetting", "") &&
                    myNavigator.MoveToChild("AutoDetectEnabled", ""))
                {
                    m_pProfile->ProxySetting.bAutoDetect = myNavigator.ValueAsBoolean;

                    if (myNavigator.MoveToNext("UseAutoConfigScript", ""))
                    {
                        m_pProfile->ProxySetting.bUseAutoConfigScript = myNavigator.ValueAsBoolean;
                    }

                    if (m_pProfile->ProxySetting.bUseAutoConfigScript)
                    {
                        if (myNavigator.MoveToNext("AutoConfigScriptAddress", ""))
                        {
                            // The ANSI conversion matches the sbyte buffers of the proxy address
                            // fields; each byte is copied up to and including the zero byte.
                            sbyte* tmpHeapStringA = (sbyte*)Marshal.StringToHGlobalAnsi(myNavigator.Value).ToPointer();
                            sbyte* ptrA = tmpHeapStringA;
                            sbyte* destA = m_pProfile->ProxySetting.szAutoConfigScriptAddress;
                            sbyte tempA;

                            do
                            {
                                tempA = *ptrA;
                                *destA = tempA;
                                ptrA++;
                                destA++;
                            } while (tempA != 0);
                            Marshal.FreeHGlobal((IntPtr)tmpHeapStringA);
                        }
                    }

                    if (myNavigator.MoveToNext("UseProxyServer", ""))
                    {
                        m_pProfile->ProxySetting.bUseProxyServer = myNavigator.ValueAsBoolean;
                    }

                    if (m_pProfile->ProxySetting.bUseProxyServer)
                    {
                        if (myNavigator.MoveToNext("ProxyServerAddress", ""))
                        {
                            sbyte* tmpHeapStringA = (sbyte*)Marshal.StringToHGlobalAnsi(myNavigator.Value).
                                    ToPointer();
                            sbyte* ptrA = tmpHeapStringA;
                            sbyte* destA = m_pProfile->ProxySetting.szProxyServerAddress;
                            sbyte tempA;

                            do
                            {
                                tempA = *ptrA;
                                *destA = tempA;
                                ptrA++;
                                destA++;
                            } while (tempA != 0);
                            Marshal.FreeHGlobal((IntPtr)tmpHeapStringA);
                        }

                        if (myNavigator.MoveToNext("Serverport", ""))
                        {
                            // ValueAsInt parses Serverport's text. It is read only with
                            // UseProxyServer true, because insertProfile leaves it empty otherwise
                            // and an empty value would not parse.
                            m_pProfile->ProxySetting.nServerport = myNavigator.ValueAsInt;
                        }
                    }
                    // Back to ProxySetting before the shared-folder elements are searched.
                    myNavigator.MoveToParent();
                }

                // Shared Folder
                if (myNavigator.MoveToNext("UseSharedFolder", ""))
                {
                    m_pProfile->bSharedFolder = myNavigator.ValueAsBoolean;
                }

                if (m_pProfile->bSharedFolder)
                {
                    // MoveToChild below runs from wherever this leaves the navigator. When
                    // SharedFolderSetting exists that is SharedFolderSetting, and its count is
                    // found.
                    myNavigator.MoveToNext("SharedFolderSetting", "");
                    if (myNavigator.MoveToChild("SharedFolderCount", ""))
                    {
                        int sharedCount = myNavigator.ValueAsInt;
                        m_pProfile->nSharedFolderCount = sharedCount;

                        // The loop walks Folder siblings of SharedFolderCount, enters each one for
                        // SharedName and SharedFolder, and returns to it with MoveToParent; the
                        // i-th Folder fills SharedFolder[i].
                        for (int i = 0; i < sharedCount; i++)
                        {
                            if (myNavigator.MoveToNext("Folder", ""))
                            {
                                if (!myNavigator.MoveToChild("SharedName", ""))
                                {
                                    break;
                                }

                                tmpHeapString = (char*)Marshal.StringToHGlobalUni(
                                    myNavigator.Value).ToPointer();
                                ptr1 = tmpHeapString;
                                dest = m_pProfile->SharedFolder[i].szSharedName;

                                do
                                {
                                    temp = *ptr1;
                                    *dest = temp;
                                    ptr1++;
                                    dest++;
                                } while (temp != 0);
                                Marshal.FreeHGlobal((IntPtr)tmpHeapString);

                                if (!myNavigator.MoveToNext("SharedFolder", ""))
                                {
                                    break;
                                }

                                tmpHeapString = (char*)Marshal.StringToHGlobalUni(
                                    myNavigator.Value).ToPointer();
                                ptr1 = tmpHeapString;
                                dest = m_pProfile->SharedFolder[i].szSharedFolder;

                                do
                                {
                                    temp = *ptr1;
                                    *dest = temp;
                                    ptr1++;
                                    dest++;
                                } while (temp != 0);
                                Marshal.FreeHGlobal((IntPtr)tmpHeapString);

                                myNavigator.MoveToParent();
                            }
                        }
                        // Climbs from SharedFolderCount or the last Folder to SharedFolderSetting,
                        // so UsePrinter is searched among Profile's children.
                        myNavigator.MoveToParent();
                    }
                }

                // Printer
                if (myNavigator.MoveToNext("UsePrinter", ""))
                {
                    m_pProfile->bPrinter = myNavigator.ValueAsBoolean;
                }

                if (m_pProfile->bPrinter)
                {
                    // With bPrinter false, the empty DefaultPrinter is skipped by the next name
                    // search, for UseProgram.
                    if (myNavigator.MoveToNext("DefaultPrinter", ""))
                    {

                        tmpHeapString = (char*)Marshal.StringToHGlobalUni(
                            myNavigator.Value).ToPointer();
                        ptr1 = tmpHeapString;
                        dest = m_pProfile->szDefaultPrinter;

                        do
                        {
                            temp = *ptr1;
                            *dest = temp;
                            ptr1++;
                            dest++;
                        } while (temp != 0);
                        Marshal.FreeHGlobal((IntPtr)tmpHeapString);
                    }
                }

                // Launch Program
                if (myNavigator.MoveToNext("UseProgram", ""))
                {
                    m_pProfile->bLaunchProgram = myNavigator.ValueAsBoolean;
                }

                // All three conditions must hold before the count is read; with bLaunchProgram
                // false, nLaunchProgramCount keeps its earlier value.
                if (m_pProfile->bLaunchProgram &&
                    myNavigator.MoveToNext("ProgramSetting", "") &&
                    myNavigator.MoveToChild("ProgramCount", ""))
                {
                    int programCount = myNavigator.ValueAsInt;
                    m_pProfile->nLaunchProgramCount = programCount;
                    for (int i = 0; i < programCount; i++)
                    {
                        // A missing Program leaves its slot untouched. Because the navigator has
                        // not moved, the remaining iterations find nothing either.
                        if (myNavigator.MoveToNext("Program", ""))
                        {
                            tmpHeapString = (char*)Marshal.StringToHGlobalUni(
                                myNavigator.Value).ToPointer();
                            ptr1 = tmpHeapString;
                            dest = m_pProfile->LaunchProgram[i].szProgram;

                            do
                            {
                                temp = *ptr1;
                                *dest = temp;
                                ptr1++;
                                dest++;
                            } while (temp != 0);
                            Marshal.FreeHGlobal((IntPtr)tmpHeapString);
                        }
                    }
                    // Returns from ProgramCount or the last Program to ProgramSetting before the
                    // 3G elements are searched.
                    myNavigator.MoveToParent();
                }

                // 3G
                if (myNavigator.MoveToNext("Use3GGPRS", ""))
                {
                    m_pProfile->b3G_GPRS_Setting = myNavigator.ValueAsBoolean;
                }

                if (m_pProfile->b3G_GPRS_Setting)
                {
                    // The 3G details are entered only with Use3GGPRS true and a Type child
                    // present, which insertProfile writes first in that case.
                    if (myNavigator.MoveToNext("GPRS3GSetting", "") &&
                        myNavigator.MoveToChild("Type", ""))
                    {
                        // nConnTypeSetting is stored before the Apn test below, which compares it
                        // with the CStringArray_UseISP value.
                        m_pProfile->GPRS3GSetting.nConnTypeSetting = myNavigator.ValueAsInt;

                        if (myNavigator.MoveToNext("ConnName", ""))
                        {
                            tmpHeapString = (char*)Marshal.StringToHGlobalUni(myNavigator.Value).ToPointer();
                            ptr1 = tmpHeapString;
                            dest = m_pProfile->GPRS3GSetting.szConnName;

                            do
                            {
                                temp = *ptr1;
                                *dest = temp;
                                ptr1++;
                                dest++;
                            } while (temp != 0);
                            Marshal.FreeHGlobal((IntPtr)tmpHeapString);
                        }

                        if (myNavigator.MoveToNext("ModemName", ""))
                        {
                            tmpHeapString = (char*)Marshal.StringToHGlobalUni(myNavigator.Value).ToPointer();
                            ptr1 = tmpHeapString;
                            dest = m_pProfile->GPRS3GSetting.szModemName;

                            do
                            {
                                temp = *ptr1;
                                *dest = temp;
                                ptr1++;
                                dest++;
                            } while (temp != 0);
                            Marshal.FreeHGlobal((IntPtr)tmpHeapString);
                        }

                        if (myNavigator.MoveToNext("UserName", ""))
                        {
                            tmpHeapString = (char*)Marshal.StringToHGlobalUni(myNavigator.Value).ToPointer();
                            ptr1 = tmpHeapString;
                            dest = m_pProfile->GPRS3GSetting.szUserName;

                            do
                            {
                                temp = *ptr1;
                                *dest = temp;
                                ptr1++;
                                dest++;
                            } while (temp != 0);
                            Marshal.FreeHGlobal((IntPtr)tmpHeapString);
                        }

                        if (myNavigator.MoveToNext("Password", ""))
                        {
                            tmpHeapString = (char*)Marshal.StringToHGlobalUni(myNavigator.Value).ToPointer();
                            ptr1 = tmpHeapString;
                            dest = m_pProfile->GPRS3GSetting.szPassword;

                            do
                            {
                                temp = *ptr1;
                                *dest = temp;
                                ptr1++;
                                dest++;
                            } while (temp != 0);
                            Marshal.FreeHGlobal((IntPtr)tmpHeapString);
                        }

                        if (myNavigator.MoveToNext("PhoneNumber", ""))
                        {
                            tmpHeapString = (char*)Marshal.StringToHGlobalUni(myNavigator.Value).ToPointer();
                            ptr1 = tmpHeapString;
                            dest = m_pProfile->GPRS3GSetting.szPhoneNumber;

                            do
                            {
                                temp = *ptr1;
                                *dest = temp;
                                ptr1++;
                                dest++;
                            } while (temp != 0);
                            Marshal.FreeHGlobal((IntPtr)tmpHeapString);
                        }

                        // For other connection types the Apn element is skipped by the MoveToNext
                        // for DHCPEnabled, and szAPN keeps its earlier contents.
                        if (m_pProfile->GPRS3GSetting.nConnTypeSetting == (int)eCode.ConnTypeSetting.CStringArray_UseISP)
                        {
                            if (myNavigator.MoveToNext("Apn", ""))
                            {
                                tmpHeapString = (char*)Marshal.StringToHGlobalUni(myNavigator.Value).ToPointer();
                                ptr1 = tmpHeapString;
                                dest = m_pProfile->GPRS3GSetting.szAPN;

                                do
                                {
                                    temp = *ptr1;
                                    *dest = temp;
                                    ptr1++;
                                    dest++;
                                } while (temp != 0);
                                Marshal.FreeHGlobal((IntPtr)tmpHeapString);
                            }
                        }

                        if (myNavigator.MoveToNext("DHCPEnabled", ""))
                        {
                            m_pProfile->GPRS3GSetting.bDHCP = myNavigator.ValueAsBoolean;
                        }

                        if (myNavigator.MoveToNext("AutoDNS", ""))
                        {
                            m_pProfile->GPRS3GSetting.bAutoDNS = myNavigator.ValueAsBoolean;
                        }

                        // The 3G addresses follow the LAN pattern, with no MAC or gateway IP
                        // entries in this section.
                        if (myNavigator.MoveToNext("IPAddress", "") &&
                            myNavigator.MoveToChild("nField0", ""))
                        {
                            byte nField = (byte)myNavigator.ValueAsInt;
                            m_pProfile->GPRS3GSetting.TCPIPSetting.IPAddress.field0 = nField;
                            if (nField > 0)
                            {
                                if (myNavigator.MoveToNext("nField1", ""))
                                {
                                    m_pProfile->GPRS3GSetting.TCPIPSetting.IPAddress.field1 = (byte)myNavigator.ValueAsInt;
                                }

                                if (myNavigator.MoveToNext("nField2", ""))
                                {
                                    m_pProfile->GPRS3GSetting.TCPIPSetting.IPAddress.field2 = (byte)myNavigator.ValueAsInt;
                                }

                                if (myNavigator.MoveToNext("nField3", ""))
                                {
                                    m_pProfile->GPRS3GSetting.TCPIPSetting.IPAddress.field3 = (byte)myNavigator.ValueAsInt;
                                }
                            }
                            myNavigator.MoveToParent();
                        }

                        if (myNavigator.MoveToNext("SubnetMask", "") &&
                            myNavigator.MoveToChild("nField0", ""))
                        {
                            byte nField = (byte)myNavigator.ValueAsInt;
                            m_pProfile->GPRS3GSetting.TCPIPSetting.SubnetMask.field0 = nField;
                            if (nField > 0)
                            {
                                if (myNavigator.MoveToNext("nField1", ""))
                                {
                                    m_pProfile->GPRS3GSetting.TCPIPSetting.SubnetMask.field1 = (byte)myNavigator.ValueAsInt;
                                }

                                if (myNavigator.MoveToNext("nField2", ""))
                                {
                                    m_pProfile->GPRS3GSetting.TCPIPSetting.SubnetMask.field2 = (byte)myNavigator.ValueAsInt;
                                }

                                if (myNavigator.MoveToNext("nField3", ""))
                                {
                                    m_pProfile->GPRS3GSetting.TCPIPSetting.SubnetMask.field3 = (byte)myNavigator.ValueAsInt;
                                }
                            }
                            myNavigator.MoveToParent();
                        }

                        if (myNavigator.MoveToNext("DefaultGateway", "") &&
                            myNavigator.MoveToChild("nField0", ""))
                        {
                            byte nField = (byte)myNavigator.ValueAsInt;
                            m_pProfile->GPRS3GSetting.TCPIPSetting.DefaultGateway.field0 = nField;
                            if (nField > 0)
                            {
                                if (myNavigator.MoveToNext("nField1", ""))
                                {
                                    m_pProfile->GPRS3GSetting.TCPIPSetting.DefaultGateway.field1 = (byte)myNavigator.ValueAsInt;
                                }

                                if (myNavigator.MoveToNext("nField2", ""))
                                {
                                    m_pProfile->GPRS3GSetting.TCPIPSetting.DefaultGateway.field2 = (byte)myNavigator.ValueAsInt;
                                }

                                if (myNavigator.MoveToNext("nField3", ""))
                                {
                                    m_pProfile->GPRS3GSetting.TCPIPSetting.DefaultGateway.field3 = (byte)myNavigator.ValueAsInt;
                                }
                            }
                            myNavigator.MoveToParent();
                        }

                        if (myNavigator.MoveToNext("PriDNSAddress", "") &&
                            myNavigator.MoveToChild("nField0", ""))
                        {
                            byte nField = (byte)myNavigator.ValueAsInt;
                            m_pProfile->GPRS3GSetting.TCPIPSetting.PriDNSAddress.field0 = nField;
                            if (nField > 0)
                            {
                                if (myNavigator.MoveToNext("nField1", ""))
                                {
                                    m_pProfile->GPRS3GSetting.TCPIPSetting.PriDNSAddress.field1 = (byte)myNavigator.ValueAsInt;
                                }

                                if (myNavigator.MoveToNext("nField2", ""))
                                {
                                    m_pProfile->GPRS3GSetting.TCPIPSetting.PriDNSAddress.field2 = (byte)myNavigator.ValueAsInt;
                                }

                                if (myNavigator.MoveToNext("nField3", ""))
                                {
                                    m_pProfile->GPRS3GSetting.TCPIPSetting.PriDNSAddress.field3 = (byte)myNavigator.ValueAsInt;
                                }
                            }
                            myNavigator.MoveToParent();
                        }

                        if (myNavigator.MoveToNext("SecDNSAddress", "") &&
                            myNavigator.MoveToChild("nField0", ""))
                        {
                            byte nField = (byte)myNavigator.ValueAsInt;
                            m_pProfile->GPRS3GSetting.TCPIPSetting.SecDNSAddress.field0 = nField;
                            if (nField > 0)
                            {
                                if (myNavigator.MoveToNext("nField1", ""))
                                {
                                    m_pProfile->GPRS3GSetting.TCPIPSetting.SecDNSAddress.field1 = (byte)myNavigator.ValueAsInt;
                                }

                                if (myNavigator.MoveToNext("nField2", ""))
                                {
                                    m_pProfile->GPRS3GSetting.TCPIPSetting.SecDNSAddress.field2 = (byte)myNavigator.ValueAsInt;
                                }

                                if (myNavigator.MoveToNext("nField3", ""))
                                {
                                    m_pProfile->GPRS3GSetting.TCPIPSetting.SecDNSAddress.field3 = (byte)myNavigator.ValueAsInt;
                                }
                            }
                            myNavigator.MoveToParent();
                        }
                    }
                }
            }
            else
            {
                ret = false;
            }
            // true here only means a Name was found; missing sections are not reported.
            return ret;
        }

        /// <summary>
        /// Entry point used by queryProfileData. It builds an XPath document from a reader confined
        /// to one Profile, checks its Name against szProfileName ignoring case, and only on a match
        /// fills the struct through the navigator overload. A profile with no Name or a different
        /// name returns false and leaves the struct unchanged, so the caller can go on to the next
        /// Profile.
        /// </summary>
        unsafe bool XPathReadProfile(XmlReader reader, string szProfileName, ALRIRIO_ENM_PROFILE* m_pProfile)
        {
            // The subtree reader makes Profile the document element, which is why the absolute
            // paths /Profile/Name and /Profile work here.
            XPathNavigator myNavigator = new XPathDocument(reader).CreateNavigator();
            XPathNodeIterator nameIter = myNavigator.Select("/Profile/Name");

            if (!nameIter.MoveNext() ||
                string.Compare(szProfileName, nameIter.Current.Value, true) != 0)
            {
                return false;
            }

            // read the matching profile starting at its root element
            XPathNavigator profileNavigator = myNavigator.SelectSingleNode("/Profile");
            // The navigator overload starts from Profile and moves to its Name child itself. Since
            // a Name was found above, it returns true.
            return XPathReadProfile(profileNavigator, m_pProfile);
        }
        #endregion

        #region disposal
        /// <summary>
        /// Hands hLogAccess to Helper.CloseHandle. After this, writelog must not run with logging
        /// enabled, because it waits on the same handle.
        /// </summary>
        private unsafe void closeLogAccess()
        {
            Helper.CloseHandle(hLogAccess);
        }

        /// <summary>
        /// Only the disposing path closes the log handle; a call with false does nothing.
        /// </summary>
        protected virtual unsafe void Dispose(bool bDisposing)
        {

            if (bDisposing == true)
            {
                closeLogAccess();
            }
        }

        // public Dispose method
        public void Dispose()
        {
            // Calls the virtual overload with true, so a derived class that overrides
            // Dispose(bool) also runs on this path.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// Created in the constructor and used by every method that reads or writes the database,
        /// so one instance serves all calls on this object.
        /// </summary>
        private Crypto m_pCryptoObj;
        /// <summary>
        /// Gate for writelog. When false, logging returns at once, skipping both the wait on
        /// hLogAccess and the file append.
        /// </summary>
        private bool bEnableLog;

        /// <summary>
        /// Handle that writelog waits on and releases around each log append, and that Dispose
        /// closes.
        /// </summary>
        private unsafe void *hLogAccess;
        /// <summary>
        /// Path of the file writelog appends its entries to.
        /// </summary>
        private string szLogFile;

        /// <summary>
        /// Replaced on each dumpProfile call, so it holds only the latest dump text.
        /// </summary>
        private StringWriter msw;
    }
}
