/* Stand-in for the Windows host's USER32.DLL and shell32.dll: only the calls that frmUpdate makes.
   There is no system menu or window manager to ask, so those calls do nothing and say so;
   SHFileOperation's FO_DELETE really deletes the folder and what is in it. */
#define _XOPEN_SOURCE 500
#include <ftw.h>
#include <stdio.h>
#include <string.h>

/* The layout in which Mono hands over frmUpdate's SHFILEOPSTRUCT. */
typedef struct
{
    void *OwnerWindow;
    int wFunc;
    const char *pFrom;
    const char *TargetPath;
    int fFlags;
    int fAnyOperationsAborted;
    void *hNameMappings;
    const char *lpszProgressTitle;
} SHFILEOPSTRUCT;

int GetSystemMenu(int hwnd, int bRevert)
{
    return 0;
}

int RemoveMenu(int hMenu, int nPosition, int wFlags)
{
    return 0;
}

int SetForegroundWindow(int hWnd)
{
    return 0;
}

static int RemoveEntry(const char *path, const struct stat *st, int flag, struct FTW *ftw)
{
    return remove(path);
}

/* FO_DELETE (3) of one path; the Windows backslashes are read as separators. 0 when done. */
int SHFileOperation(SHFILEOPSTRUCT *op)
{
    char path[4096];
    if (op->wFunc != 3 || op->pFrom == NULL || strlen(op->pFrom) >= sizeof path)
    {
        return 1;
    }
    strcpy(path, op->pFrom);
    for (char *c = path; *c; c++)
    {
        if (*c == '\\')
        {
            *c = '/';
        }
    }
    return nftw(path, RemoveEntry, 16, FTW_DEPTH | FTW_PHYS) == 0 ? 0 : 1;
}
