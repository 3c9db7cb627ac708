/*
 * Stand-in for the native installer library \Lib\AsDriverCD.dll, which can't be had here.
 * It exports the names that the DllImports in src/DLL.cs bind and does their work on plain files:
 * the item list comes from Items.txt in the current directory (one item a line, tab-separated:
 * display name, display version, description, item type, install command, reboot after install
 * 0 or 1), an install runs the item's command through the shell, a power request is appended to
 * SystemPower.txt, the log calls append to the file they are given, and a desktop snapshot is a
 * blank 1x1 BMP. Strings are UTF-16 (CharSet.Unicode), bools are 4-byte ints.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <sys/wait.h>

typedef uint16_t WCHAR16;

/* Mirrors ItemInfo.ITEM_INFO field by field. */
typedef struct {
    int32_t ItemIndex;
    int32_t ItemNumber;
    WCHAR16 wszDisplayName[1024];
    WCHAR16 wszDisplayVersion[1024];
    WCHAR16 wszDescription[1024];
    int32_t bIsInstallFailed;
    int32_t bIsSelected;
    int32_t bIsInstalled;
    int32_t bNeedUninstall;
    int32_t bRebootAfterPrePatch;
    int32_t bRebootAfterUninstall;
    int32_t bRebootAfterInstall;
    int32_t bRebootAfterPostPatch;
    WCHAR16 wszItemType[1024];
    WCHAR16 wszCatalog[1024];
    int32_t dwFileSize;
    WCHAR16 wszInstallCmd[1024];
    WCHAR16 wszUninstallCmd[1024];
    WCHAR16 wszInstallFile[1024];
    WCHAR16 wszInstallParameter[1024];
    WCHAR16 wszUninstallFile[1024];
    WCHAR16 wszUninstallParameter[1024];
    WCHAR16 wszPreExecute[1024];
    WCHAR16 wszPostExecute[1024];
    WCHAR16 wszHardwareID[1024];
    WCHAR16 wszDate[1024];
    WCHAR16 wszVersion[1024];
    WCHAR16 wszVersionPath[1024];
    int32_t dwWaitTime;
    int32_t bIgnoreHardwareCheck;
    int32_t bIgnoreVersionCheck;
} ITEM_INFO;

typedef struct {
    ITEM_INFO info;
    char *cmd;
} ITEM;

static ITEM *items;
static int item_count;
static int is_reboot;
static int is_continue = 1;

/* UTF-8 into a UTF-16 array of size units, cut to fit and always null-terminated. */
static void utf8_to_16(const char *s, WCHAR16 *out, size_t size)
{
    const unsigned char *p = (const unsigned char *)s;
    size_t n = 0;
    while (*p) {
        uint32_t c = *p++;
        int extra = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (extra)
            c &= 0x3F >> extra;
        while (extra-- > 0 && (*p & 0xC0) == 0x80)
            c = (c << 6) | (*p++ & 0x3F);
        if (c >= 0x10000) {
            if (n + 2 >= size)
                break;
            out[n++] = (WCHAR16)(0xD800 + ((c - 0x10000) >> 10));
            out[n++] = (WCHAR16)(0xDC00 + ((c - 0x10000) & 0x3FF));
        } else {
            if (n + 1 >= size)
                break;
            out[n++] = (WCHAR16)c;
        }
    }
    out[n] = 0;
}

/* A null-terminated UTF-16 string as a new UTF-8 string; null reads as empty. */
static char *utf16_to_8(const WCHAR16 *s)
{
    size_t len = 0;
    while (s && s[len])
        len++;
    char *out = malloc(len * 3 + 1), *q = out;
    for (size_t i = 0; i < len; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < len && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) {
            *q++ = (char)c;
        } else if (c < 0x800) {
            *q++ = (char)(0xC0 | c >> 6);
            *q++ = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            *q++ = (char)(0xE0 | c >> 12);
            *q++ = (char)(0x80 | (c >> 6 & 0x3F));
            *q++ = (char)(0x80 | (c & 0x3F));
        } else {
            *q++ = (char)(0xF0 | c >> 18);
            *q++ = (char)(0x80 | (c >> 12 & 0x3F));
            *q++ = (char)(0x80 | (c >> 6 & 0x3F));
            *q++ = (char)(0x80 | (c & 0x3F));
        }
    }
    *q = 0;
    return out;
}

int Dll_UnInitialize(void)
{
    for (int i = 0; i < item_count; i++)
        free(items[i].cmd);
    free(items);
    items = NULL;
    item_count = 0;
    return 1;
}

int Dll_Initialize(void)
{
    Dll_UnInitialize();
    is_reboot = 0;
    is_continue = 1;
    FILE *f = fopen("Items.txt", "r");
    if (!f)
        return 0;
    char line[8192];
    while (fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        if (!line[0])
            continue;
        char *field[6] = { "", "", "", "", "", "0" };
        char *p = line;
        for (int k = 0; k < 6 && p; k++) {
            field[k] = p;
            p = strchr(p, '\t');
            if (p)
                *p++ = 0;
        }
        items = realloc(items, (item_count + 1) * sizeof *items);
        ITEM *item = &items[item_count];
        memset(&item->info, 0, sizeof item->info);
        item->info.ItemIndex = item_count++;
        utf8_to_16(field[0], item->info.wszDisplayName, 1024);
        utf8_to_16(field[1], item->info.wszDisplayVersion, 1024);
        utf8_to_16(field[2], item->info.wszDescription, 1024);
        utf8_to_16(field[3], item->info.wszItemType, 1024);
        utf8_to_16(field[4], item->info.wszInstallCmd, 1024);
        item->info.bRebootAfterInstall = atoi(field[5]) != 0;
        item->cmd = strdup(field[4]);
    }
    fclose(f);
    return 1;
}

int Dll_GetVectorSize(void)
{
    return item_count;
}

void Dll_GetItemInfo(int32_t iItemIndex, ITEM_INFO *item_info)
{
    if (iItemIndex >= 0 && iItemIndex < item_count)
        *item_info = items[iItemIndex].info;
}

void Dll_SetCheckBox(int32_t iItemIndex, int bIsSelected)
{
    if (iItemIndex >= 0 && iItemIndex < item_count)
        items[iItemIndex].info.bIsSelected = bIsSelected;
}

int Dll_InstallItems(int32_t iItemIndex)
{
    if (iItemIndex < 0 || iItemIndex >= item_count)
        return 0;
    ITEM *item = &items[iItemIndex];
    int status = system(item->cmd);
    if (status != -1 && WIFEXITED(status) && WEXITSTATUS(status) == 0) {
        item->info.bIsInstalled = 1;
        if (item->info.bRebootAfterInstall)
            is_reboot = 1;
        return 1;
    }
    item->info.bIsInstallFailed = 1;
    is_continue = 0;
    return 0;
}

int Dll_GetIsReboot(void)
{
    return is_reboot;
}

int Dll_GetIsContinue(void)
{
    return is_continue;
}

void Dll_SystemPower(int bIsShutdown)
{
    FILE *f = fopen("SystemPower.txt", "a");
    if (f) {
        fputs(bIsShutdown ? "shutdown\n" : "restart\n", f);
        fclose(f);
    }
}

/* One log entry: the local time, the function name, the text, the return code, the line end. */
static int write_log(const WCHAR16 *path, const WCHAR16 *text, const int32_t *ret,
                     const WCHAR16 *function, int time_first, int line_end)
{
    char *name = utf16_to_8(path);
    FILE *f = fopen(name, "a");
    free(name);
    if (!f)
        return 0;
    if (time_first) {
        char stamp[32];
        time_t now = time(NULL);
        strftime(stamp, sizeof stamp, "%Y-%m-%d %H:%M:%S ", localtime(&now));
        fputs(stamp, f);
    }
    if (function) {
        char *s = utf16_to_8(function);
        fprintf(f, "%s: ", s);
        free(s);
    }
    char *s = utf16_to_8(text);
    fputs(s, f);
    free(s);
    if (ret)
        fprintf(f, " %d", *ret);
    if (line_end)
        fputs("\n", f);
    fclose(f);
    return 1;
}

int WriteLogFile(const WCHAR16 *path, const WCHAR16 *text, const WCHAR16 *function, int bTime)
{
    return write_log(path, text, NULL, function, bTime, 1);
}

int WriteLogFileN(const WCHAR16 *path, const WCHAR16 *text, const WCHAR16 *function, int bTime)
{
    return write_log(path, text, NULL, function, bTime, 0);
}

int WriteLogFileReturnCode(const WCHAR16 *path, const WCHAR16 *text, int32_t dwRet,
                           const WCHAR16 *function, int bTime)
{
    return write_log(path, text, &dwRet, function, bTime, 1);
}

int WriteLogFileReturnCodeN(const WCHAR16 *path, const WCHAR16 *text, int32_t dwRet,
                            const WCHAR16 *function, int bTime)
{
    return write_log(path, text, &dwRet, function, bTime, 0);
}

/* No desktop to capture here: a blank 1x1 24-bit BMP takes its place. */
int Dll_SnapshotDesktop(const WCHAR16 *lpwszFileName)
{
    static const unsigned char bmp[58] = {
        'B', 'M', 58, 0, 0, 0, 0, 0, 0, 0, 54, 0, 0, 0,
        40, 0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, 1, 0, 24, 0, 0, 0, 0, 0, 4, 0, 0, 0,
        0x13, 0x0B, 0, 0, 0x13, 0x0B, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0,
        0xFF, 0xFF, 0xFF, 0
    };
    char *name = utf16_to_8(lpwszFileName);
    FILE *f = fopen(name, "wb");
    free(name);
    if (!f)
        return 0;
    int ok = fwrite(bmp, 1, sizeof bmp, f) == sizeof bmp;
    return fclose(f) == 0 && ok;
}
