/*
 * Stand-in for the USB190 marker printer and its vendor driver USBPrintDll.dll: not the
 * vendor's driver, and no printer is driven. Built as libUSBPrintDll.so, which Mono loads
 * for DllImport("USBPrintDll.dll").
 *
 * The folder is $USBPRINTDLL_DIR, read at each call:
 *   printers      the plugged-in printers, one name a line (a name may stand twice)
 *   <name>.prn    every byte written to that printer, appended
 *   <name>.status the two status bytes as four hex digits ("0000", ready, when missing)
 * EEP values written by "~WN00@eep,w,<addr>,<value>" are kept by printer name for the
 * process and answered to "~WN00@eep,r,<addr>".
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_HANDLES 1024
#define MAX_EEP 1024

struct handle { int open; char name[256]; char last[256]; };
struct eep { char name[256]; char addr[32]; char value[5]; };

static struct handle handles[MAX_HANDLES];
static int handle_count = 0;
static struct eep eeps[MAX_EEP];
static int eep_count = 0;

static void folder_path(char *path, size_t size, const char *name, const char *ext)
{
    const char *dir = getenv("USBPRINTDLL_DIR");
    snprintf(path, size, "%s/%s%s", dir ? dir : ".", name, ext);
}

/* Reads the listed printer names into names; returns how many there are. */
static int read_printers(char names[][256], int max)
{
    char path[1024], line[256];
    int count = 0;
    folder_path(path, sizeof path, "printers", "");
    FILE *f = fopen(path, "r");
    if (!f)
        return 0;
    while (count < max && fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = '\0';
        if (line[0] != '\0')
            strcpy(names[count++], line);
    }
    fclose(f);
    return count;
}

static struct handle *open_handle(int hDev)
{
    if (hDev < 1 || hDev > handle_count || !handles[hDev - 1].open)
        return NULL;
    return &handles[hDev - 1];
}

static struct eep *find_eep(const char *name, const char *addr, int create)
{
    for (int i = 0; i < eep_count; i++)
        if (strcmp(eeps[i].name, name) == 0 && strcmp(eeps[i].addr, addr) == 0)
            return &eeps[i];
    if (!create || eep_count == MAX_EEP)
        return NULL;
    struct eep *e = &eeps[eep_count++];
    snprintf(e->name, sizeof e->name, "%s", name);
    snprintf(e->addr, sizeof e->addr, "%s", addr);
    strcpy(e->value, "0000");
    return e;
}

int EnumUSBPrinter(unsigned char *cPrinterName)
{
    char names[64][256];
    int count = read_printers(names, 64);
    char *out = (char *)cPrinterName;
    out[0] = '\0';
    for (int i = 0; i < count; i++) {
        strcat(out, names[i]);
        strcat(out, "@");
    }
    return count;
}

int OpenUSBPrinter(unsigned char *cPrinterName)
{
    char names[64][256];
    int count = read_printers(names, 64), best = -1;
    size_t bestLength = 0;
    /* The name may arrive without a terminator: take the longest listed name it starts with. */
    for (int i = 0; i < count; i++) {
        size_t length = strlen(names[i]);
        if (length > bestLength && memcmp(cPrinterName, names[i], length) == 0) {
            best = i;
            bestLength = length;
        }
    }
    if (best < 0 || handle_count == MAX_HANDLES)
        return -1;
    struct handle *h = &handles[handle_count++];
    h->open = 1;
    strcpy(h->name, names[best]);
    h->last[0] = '\0';
    return handle_count;
}

int WriteUSBPrinter(int hDev, unsigned char *buffer, unsigned int length, unsigned int *relWrite)
{
    struct handle *h = open_handle(hDev);
    char path[1024];
    if (!h)
        return -1;
    folder_path(path, sizeof path, h->name, ".prn");
    FILE *f = fopen(path, "ab");
    if (!f)
        return -1;
    fwrite(buffer, 1, length, f);
    fclose(f);
    *relWrite = length;

    size_t keep = length < sizeof h->last - 1 ? length : sizeof h->last - 1;
    memcpy(h->last, buffer, keep);
    h->last[keep] = '\0';

    /* Each line "~WN00@eep,w,<addr>,<value>" stores the value at addr. */
    char *text = malloc(length + 1), *line, *save;
    memcpy(text, buffer, length);
    text[length] = '\0';
    for (line = strtok_r(text, "\r\n", &save); line; line = strtok_r(NULL, "\r\n", &save)) {
        char addr[32], value[32];
        struct eep *e;
        if (sscanf(line, "~WN00@eep,w,%31[^,],%31s", addr, value) == 2 && (e = find_eep(h->name, addr, 1)))
            snprintf(e->value, sizeof e->value, "%s", value);
    }
    free(text);
    return 1;
}

int ReadUSBPrinter(int hDev, unsigned char *buffer, unsigned int length, unsigned int *relRead)
{
    struct handle *h = open_handle(hDev);
    char addr[32], path[1024], hex[5] = "0000";
    if (!h)
        return -1;
    if (sscanf(h->last, "~WN00@eep,r,%31[^,\r\n]", addr) == 1) {
        /* An EEP query is answered with the four ASCII hex digits stored at addr. */
        struct eep *e = find_eep(h->name, addr, 0);
        memcpy(buffer, e ? e->value : "0000", 4);
        *relRead = 4;
        return 1;
    }
    /* Anything else is answered with the two status bytes. */
    folder_path(path, sizeof path, h->name, ".status");
    FILE *f = fopen(path, "r");
    if (f) {
        if (fscanf(f, "%4s", hex) != 1)
            strcpy(hex, "0000");
        fclose(f);
    }
    unsigned int status = (unsigned int)strtoul(hex, NULL, 16);
    buffer[0] = (unsigned char)(status >> 8);
    buffer[1] = (unsigned char)(status & 0xff);
    *relRead = 2;
    return 1;
}

int SetSinglePrnTimeout(int hDev, unsigned int dwWriteTimeOut, unsigned int dwReadTimeOut)
{
    return 1;
}

void SetSplitASB(int hDev, int bIsSplitASB)
{
}

void CloseUSBPrinter(int hDev)
{
    struct handle *h = open_handle(hDev);
    if (h)
        h->open = 0;
}
