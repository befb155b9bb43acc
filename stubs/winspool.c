/*
 * Stand-in for the Windows print spooler's RAW path (winspool.Drv): not the spooler, and
 * nothing is printed. Built as libwinspool.Drv.so, which Mono loads for
 * DllImport("winspool.Drv").
 *
 * A printer is a folder $WINSPOOL_DIR/<name>/; each document becomes the next free job
 * file 1.prn, 2.prn, ... in it. Opening any other name fails.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

struct printer { char folder[1024]; FILE *job; };

int OpenPrinterA(const char *szPrinter, void **hPrinter, void *pd)
{
    const char *dir = getenv("WINSPOOL_DIR");
    struct stat st;
    struct printer *p = calloc(1, sizeof *p);
    snprintf(p->folder, sizeof p->folder, "%s/%s", dir ? dir : ".", szPrinter);
    if (szPrinter[0] == '\0' || stat(p->folder, &st) != 0 || !S_ISDIR(st.st_mode)) {
        free(p);
        *hPrinter = NULL;
        return 0;
    }
    *hPrinter = p;
    return 1;
}

int StartDocPrinterA(void *hPrinter, int level, void *pDocInfo)
{
    struct printer *p = hPrinter;
    char path[1100];
    for (int n = 1;; n++) {
        snprintf(path, sizeof path, "%s/%d.prn", p->folder, n);
        if (access(path, F_OK) != 0)
            break;
    }
    p->job = fopen(path, "wb");
    return p->job != NULL;
}

int WritePrinter(void *hPrinter, const void *pBytes, int dwCount, int *dwWritten)
{
    struct printer *p = hPrinter;
    *dwWritten = (int)fwrite(pBytes, 1, (size_t)dwCount, p->job);
    return *dwWritten == dwCount;
}

int EndDocPrinter(void *hPrinter)
{
    struct printer *p = hPrinter;
    fclose(p->job);
    p->job = NULL;
    return 1;
}

int StartPagePrinter(void *hPrinter)
{
    return 1;
}

int EndPagePrinter(void *hPrinter)
{
    return 1;
}

int ClosePrinter(void *hPrinter)
{
    free(hPrinter);
    return 1;
}
