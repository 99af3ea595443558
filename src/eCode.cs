namespace eNet
{
    // codes shared with the library's callers
    public class eCode
    {
        // SHGetFolderPath folder ids
        public const int CSIDL_WINDOWS = 0x0024;
        public const int CSIDL_PROGRAM_FILES = 0x0026;

        // GPRS3GSetting.nConnTypeSetting: the APN is kept only for this connection type
        public enum ConnTypeSetting
        {
            CStringArray_UseISP
        }
    }
}
