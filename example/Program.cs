/*
 * Writes a minimal plain profile list into the folder given and has PfMgrAPI encode it into a
 * database file. It then adds two profiles built in fixed-size structs and reads them back through
 * the name, query, find-by-SSID, dump and delete calls. Both profiles list the SSID Guest, so the
 * find step returns both.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using eNet;

// what a caller does: make a database in the folder given, keep two profiles in it, read them back
unsafe class Program
{
    /// <summary>
    /// Writes the string and a terminating null with no length check, so the buffer must hold
    /// Length + 1 chars: "Office" fills indexes 0 to 5 and puts the null at 6.
    /// </summary>
    static void Copy(char* pDest, string szValue)
    {
        for (int i = 0; i < szValue.Length; i++)
        {
            pDest[i] = szValue[i];
        }
        pDest[szValue.Length] = '\0';
    }

    static void PrintNames(PfMgrAPI pApi, char* pDb)
    {
        Collection<string> szNames = new Collection<string>();
        pApi.getAllProfileNames(pDb, szNames);
        Console.WriteLine("Profiles: " + string.Join(", ", szNames));
    }

    static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.WriteLine("usage: Example FOLDER");
            return 87;
        }
        Directory.CreateDirectory(args[0]);
        string szPlain = Path.Combine(args[0], "profiles.txt");
        string szDatabase = Path.Combine(args[0], "profiles.dat");
        // Overwriting the text on each run means the database starts with no profiles.
        File.WriteAllText(szPlain, "<ALRIRIO_ENM_PROFILES><Version>0026</Version></ALRIRIO_ENM_PROFILES>");

        using (PfMgrAPI pApi = new PfMgrAPI())
        {
            // Must come before any profile call, since those need the database file to exist.
            pApi.Encode(szPlain, szDatabase);

            // default zeroes every field, so unset strings read as empty and flags as false, and
            // Copy writes straight into the buffers inside the struct.
            ALRIRIO_ENM_PROFILE office = default;
            Copy(office.szName, "Office");
            office.WLANSetting.nAP = 2;
            Copy(office.WLANSetting.ap[0].szSSID, "CorpNet");
            Copy(office.WLANSetting.ap[1].szSSID, "Guest");
            office.WLANSetting.bDHCP = true;
            office.bPrinter = true;
            Copy(office.szDefaultPrinter, "Floor 2 LaserJet");

            ALRIRIO_ENM_PROFILE home = default;
            Copy(home.szName, "Home");
            home.WLANSetting.nAP = 1;
            Copy(home.WLANSetting.ap[0].szSSID, "Guest");
            home.LANSetting.bDHCP = true;

            // Pins the path and names so the API gets null-terminated char pointers that stay in
            // place for the whole block.
            fixed (char* pDb = szDatabase, pOffice = "Office", pGuest = "Guest")
            {
                pApi.addProfileData(pDb, &office);
                pApi.addProfileData(pDb, &home);
                PrintNames(pApi, pDb);

                ALRIRIO_ENM_PROFILE read = default;
                int ret = pApi.queryProfileData(pDb, pOffice, &read);
                Console.WriteLine("queryProfileData(Office) = {0}: printer {1}", ret, new string(read.szDefaultPrinter));

                // nItem goes in as the slot count and comes back as the number of profiles found,
                // which the loop uses.
                ALRIRIO_ENM_PROFILE* pFound = stackalloc ALRIRIO_ENM_PROFILE[2];
                int nItem = 2;
                ret = pApi.FindProfilesByAP(pDb, pGuest, pFound, &nItem);
                Console.Write("FindProfilesByAP(Guest) = {0}:", ret);
                for (int i = 0; i < nItem; i++)
                {
                    Console.Write(" " + new string(pFound[i].szName));
                }
                Console.WriteLine();

                Console.Write(pApi.dumpProfile(&read));

                pApi.deleteProfileData(pDb, pOffice);
                PrintNames(pApi, pDb);
            }
        }
        return 0;
    }
}
