/* Stand-in for the Windows shell library shell32.dll: SHGetFolderPath, the one function the project
   calls (SetupMisc asks for CSIDL_COMMON_STARTUP, the folder of the shortcuts started at logon). That
   folder is "Startup" in the BeyondTV data folder ($BTV_DATA, default <temp>/beyondtv, as stubs/Store.cs),
   made when asked for. Other folders are not known here. */
#include <stdio.h>
#include <stdlib.h>
#include <sys/stat.h>

#define CSIDL_COMMON_STARTUP 0x18

int SHGetFolderPath(void *hwnd, int folder, void *token, int flags, char *path)
{
    char data[4096];
    const char *dir = getenv("BTV_DATA"), *tmp = getenv("TMPDIR");
    path[0] = 0;
    if (folder != CSIDL_COMMON_STARTUP) return 0x80070057; /* E_INVALIDARG */
    if (dir && *dir) snprintf(data, sizeof data, "%s", dir);
    else snprintf(data, sizeof data, "%s/beyondtv", tmp && *tmp ? tmp : "/tmp");
    mkdir(data, 0777);
    snprintf(path, 260, "%s/Startup", data);
    mkdir(path, 0777);
    return 0;
}
