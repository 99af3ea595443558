/* Stand-in for Windows' shell32.dll, built as libshell32.so so that .NET finds it on Linux.
   SHGetFolderPathW answers from the environment variables in which Windows also keeps these
   folders: WINDIR for CSIDL_WINDOWS, ProgramFiles for CSIDL_PROGRAM_FILES. The path is written
   as UTF-16 into the caller's buffer of MAX_PATH characters. */
#include <iconv.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define CSIDL_WINDOWS 0x0024
#define CSIDL_PROGRAM_FILES 0x0026
#define MAX_PATH 260
#define S_OK ((int32_t)0)
#define E_FAIL ((int32_t)0x80004005)

int32_t SHGetFolderPathW(void *hwndOwner, int32_t nFolder, void *hToken, uint32_t dwFlags, uint16_t *pszPath)
{
    const char *szValue = NULL;
    (void)hwndOwner;
    (void)hToken;
    (void)dwFlags;

    pszPath[0] = 0;
    if (nFolder == CSIDL_WINDOWS)
    {
        szValue = getenv("WINDIR");
    }
    else if (nFolder == CSIDL_PROGRAM_FILES)
    {
        szValue = getenv("ProgramFiles");
    }
    if (szValue == NULL)
    {
        return E_FAIL;
    }

    iconv_t cd = iconv_open("UTF-16LE", "UTF-8");
    if (cd == (iconv_t)-1)
    {
        return E_FAIL;
    }
    char *pIn = (char *)szValue;
    size_t nInLeft = strlen(szValue);
    char *pOut = (char *)pszPath;
    size_t nOutLeft = (MAX_PATH - 1) * sizeof(uint16_t);
    size_t nResult = iconv(cd, &pIn, &nInLeft, &pOut, &nOutLeft);
    iconv_close(cd);
    if (nResult == (size_t)-1)
    {
        pszPath[0] = 0;
        return E_FAIL;
    }
    *(uint16_t *)pOut = 0;
    return S_OK;
}
