using System;
using System.Runtime.InteropServices;

namespace eNet
{
    // Win32 functions by their own names; stubs/ holds stand-ins where Windows' DLLs are missing
    unsafe class Helper
    {
        [DllImport("kernel32")]
        public static extern bool CloseHandle(void* hObject);

        [DllImport("kernel32")]
        public static extern uint WaitForSingleObject(void* hHandle, int dwMilliseconds);

        [DllImport("kernel32")]
        public static extern bool ReleaseMutex(void* hMutex);

        [DllImport("shell32")]
        public static extern int SHGetFolderPathW(IntPtr hwndOwner, int nFolder, IntPtr hToken, uint dwFlags, char* pszPath);

        [DllImport("msvcrt")]
        public static extern void* malloc(UIntPtr size);
    }
}
