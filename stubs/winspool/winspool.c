/* Stand-in for winspool.drv: EnumPrinters, OpenPrinterA, GetPrinterA, ClosePrinter answered from CUPS. */
#include <cups/cups.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef struct { uint32_t Flags; char *pDescription, *pName, *pComment; } PRINTER_INFO_1;
typedef struct {
    char *pServerName, *pPrinterName, *pShareName, *pPortName, *pDriverName, *pComment, *pLocation;
    void *pDevMode;
    char *pSepFile, *pPrintProcessor, *pDatatype, *pParameters;
    void *pSecurityDescriptor;
    uint32_t Attributes, Priority, DefaultPriority, StartTime, UntilTime, Status, cJobs, AveragePPM;
} PRINTER_INFO_2;

typedef struct { const char *name, *uri, *info, *location, *model; int state, jobs, shared; uint32_t status; } rec_t;

static const char *wanted[] = { "printer-name", "device-uri", "printer-info", "printer-location", "printer-make-and-model",
                                "printer-state", "printer-state-reasons", "queued-job-count", "printer-is-shared" };
static const struct { const char *reason; uint32_t bit; } reasons[] = {
    { "paused", 0x1 }, { "media-jam", 0x8 }, { "media-empty", 0x10 }, { "media-needed", 0x10 }, { "offline", 0x80 },
    { "toner-low", 0x20000 }, { "toner-empty", 0x40000 }, { "door-open", 0x400000 } };

/* "\\host[:port]\queue" -> host and queue; a name without "\\" is a queue of the CUPS_SERVER server (host ""). */
static const char *split(const char *name, char *host, size_t size)
{
    const char *end;
    *host = 0;
    if (!name || strncmp(name, "\\\\", 2)) return name ? name : "";
    name += 2;
    end = strchr(name, '\\');
    snprintf(host, size, "%.*s", end ? (int)(end - name) : (int)strlen(name), name);
    return end ? end + 1 : "";
}

/* CUPS-Get-Printers on host ("" = CUPS_SERVER); NULL when the server can't be reached. */
static ipp_t *query(const char *host)
{
    http_t *http = NULL;
    ipp_t *req, *resp;
    char h[256], *colon;
    if (*host) {
        snprintf(h, sizeof h, "%s", host);
        cupsServer();
        colon = strrchr(h, ':');
        if (colon) *colon++ = 0;
        if (!(http = httpConnect2(h, colon ? atoi(colon) : ippPort(), NULL, AF_UNSPEC, cupsEncryption(), 1, 30000, NULL)))
            return NULL;
    }
    req = ippNewRequest(IPP_OP_CUPS_GET_PRINTERS);
    ippAddStrings(req, IPP_TAG_OPERATION, IPP_TAG_KEYWORD, "requested-attributes", sizeof wanted / sizeof *wanted, NULL, wanted);
    resp = cupsDoRequest(http, req, "/");
    if (http) httpClose(http);
    if (resp && ippGetStatusCode(resp) > IPP_STATUS_OK_CONFLICTING && ippGetStatusCode(resp) != IPP_STATUS_ERROR_NOT_FOUND) {
        ippDelete(resp);
        resp = NULL;
    }
    return resp;
}

/* The printers of a response (only the one named queue when queue isn't NULL); returns their count. */
static int records(ipp_t *resp, const char *queue, rec_t **out)
{
    ipp_attribute_t *a = ippFirstAttribute(resp);
    rec_t r, *list = NULL;
    int n = 0, i;
    size_t k;
    while (a) {
        while (a && ippGetGroupTag(a) != IPP_TAG_PRINTER) a = ippNextAttribute(resp);
        if (!a) break;
        memset(&r, 0, sizeof r);
        r.name = r.uri = r.info = r.location = r.model = "";
        for (; a && ippGetGroupTag(a) == IPP_TAG_PRINTER; a = ippNextAttribute(resp)) {
            const char *name = ippGetName(a);
            if (!strcmp(name, "printer-name")) r.name = ippGetString(a, 0, NULL);
            else if (!strcmp(name, "device-uri")) r.uri = ippGetString(a, 0, NULL);
            else if (!strcmp(name, "printer-info")) r.info = ippGetString(a, 0, NULL);
            else if (!strcmp(name, "printer-location")) r.location = ippGetString(a, 0, NULL);
            else if (!strcmp(name, "printer-make-and-model")) r.model = ippGetString(a, 0, NULL);
            else if (!strcmp(name, "printer-state")) r.state = ippGetInteger(a, 0);
            else if (!strcmp(name, "queued-job-count")) r.jobs = ippGetInteger(a, 0);
            else if (!strcmp(name, "printer-is-shared")) r.shared = ippGetBoolean(a, 0);
            else if (!strcmp(name, "printer-state-reasons"))
                for (i = 0; i < ippGetCount(a); i++)
                    for (k = 0; k < sizeof reasons / sizeof *reasons; k++)
                        if (!strncmp(ippGetString(a, i, NULL), reasons[k].reason, strlen(reasons[k].reason)))
                            r.status |= reasons[k].bit;
        }
        if (r.state == IPP_PSTATE_PROCESSING) r.status |= 0x400;     /* PRINTER_STATUS_PRINTING */
        if (r.state == IPP_PSTATE_STOPPED) r.status |= 0x1;          /* PRINTER_STATUS_PAUSED */
        if (queue && strcasecmp(queue, r.name)) continue;
        list = realloc(list, (n + 1) * sizeof r);
        list[n++] = r;
    }
    *out = list;
    return n;
}

/* Copies s to buf + *off when it fits in size; always advances *off. */
static char *put(unsigned char *buf, size_t size, size_t *off, const char *s)
{
    char *p = (char *)buf + *off;
    size_t len = strlen(s) + 1;
    *off += len;
    if (!buf || *off > size) return NULL;
    memcpy(p, s, len);
    return p;
}

/* Lays n printers out at level 1 or 2 in buf, structures first and strings after; returns the bytes needed. */
static size_t fill(int level, const char *host, const rec_t *r, int n, unsigned char *buf, size_t size)
{
    size_t off = (size_t)n * (level == 1 ? sizeof(PRINTER_INFO_1) : sizeof(PRINTER_INFO_2));
    char name[512], server[260], text[1024];
    int i;
    if (buf && off <= size) memset(buf, 0, off);
    if (!buf || off > size) buf = NULL;
    snprintf(server, sizeof server, "\\\\%s", host);
    for (i = 0; i < n; i++) {
        snprintf(name, sizeof name, "%s%s%s", *host ? server : "", *host ? "\\" : "", r[i].name);
        if (level == 1) {
            PRINTER_INFO_1 *p = buf ? (PRINTER_INFO_1 *)buf + i : NULL, q;
            snprintf(text, sizeof text, "%s,%s,%s", name, r[i].model, r[i].location);
            q.Flags = 0x00800000;                                       /* PRINTER_ENUM_ICON8: a printer */
            q.pDescription = put(buf, size, &off, text);
            q.pName = put(buf, size, &off, name);
            q.pComment = put(buf, size, &off, r[i].info);
            if (p) *p = q;
        } else {
            PRINTER_INFO_2 *p = buf ? (PRINTER_INFO_2 *)buf + i : NULL, q;
            memset(&q, 0, sizeof q);
            q.pServerName = *host ? put(buf, size, &off, server) : NULL;
            q.pPrinterName = put(buf, size, &off, name);
            q.pShareName = r[i].shared ? put(buf, size, &off, r[i].name) : NULL;
            q.pPortName = put(buf, size, &off, r[i].uri);
            q.pDriverName = put(buf, size, &off, r[i].model);
            q.pComment = put(buf, size, &off, r[i].info);
            q.pLocation = put(buf, size, &off, r[i].location);
            q.Attributes = (r[i].shared ? 0x8 : 0) | (*host ? 0x10 : 0x40);  /* SHARED, NETWORK / LOCAL */
            q.Status = r[i].status;
            q.cJobs = r[i].jobs;
            if (p) *p = q;
        }
    }
    return off;
}

/* Answers for the printers of server (or the one queue); sets errno to the Windows error on failure. */
static int answer(const char *server, const char *queue, int level, unsigned char *buf, uint32_t size, uint32_t *needed, uint32_t *returned)
{
    rec_t *r = NULL;
    ipp_t *resp;
    int n;
    *needed = 0;
    if (returned) *returned = 0;
    if (level != 1 && level != 2) { errno = 124; return 0; }            /* ERROR_INVALID_LEVEL */
    if (!(resp = query(server))) { errno = 1722; return 0; }            /* RPC_S_SERVER_UNAVAILABLE */
    n = records(resp, queue, &r);
    if (queue && !n) errno = 1801;                                      /* ERROR_INVALID_PRINTER_NAME */
    else if ((*needed = fill(level, server, r, n, NULL, 0)) > size) errno = 122;  /* ERROR_INSUFFICIENT_BUFFER */
    else {
        fill(level, server, r, n, buf, size);
        if (returned) *returned = n;
    }
    free(r);
    ippDelete(resp);
    return (!queue || n) && *needed <= size;
}

int EnumPrinters(uint32_t flags, const char *name, uint32_t level, unsigned char *buf, uint32_t size, uint32_t *needed, uint32_t *returned)
{
    char host[256];
    split(name, host, sizeof host);
    return answer(host, NULL, level, buf, size, needed, returned);
}

int OpenPrinterA(const char *name, void **handle, void *defaults)
{
    char host[256];
    const char *queue = split(name, host, sizeof host);
    uint32_t needed;
    answer(host, queue, 1, NULL, 0, &needed, NULL);                    /* needs bytes only when the queue is there */
    *handle = needed ? strdup(name) : NULL;
    return needed > 0;
}

int GetPrinterA(void *handle, int level, unsigned char *buf, int size, int *needed)
{
    char host[256];
    const char *queue = split(handle, host, sizeof host);
    return answer(host, queue, level, buf, size < 0 ? 0 : size, (uint32_t *)needed, NULL);
}

int ClosePrinter(void *handle)
{
    free(handle);
    return 1;
}
