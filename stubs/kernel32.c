/* Stand-in for Windows' kernel32.dll, built as libkernel32.so so that .NET finds it on Linux.
   Only the handle functions that eNet.Helper declares. It opens no handles (the library's log
   stays off), so every handle it is given is an invalid one and each call fails, as Windows'
   does for an invalid handle. */
#include <stdint.h>

#define WAIT_FAILED 0xFFFFFFFFu

int CloseHandle(void *hObject)
{
    (void)hObject;
    return 0;
}

uint32_t WaitForSingleObject(void *hHandle, int32_t dwMilliseconds)
{
    (void)hHandle;
    (void)dwMilliseconds;
    return WAIT_FAILED;
}

int ReleaseMutex(void *hMutex)
{
    (void)hMutex;
    return 0;
}
