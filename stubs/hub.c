/* Stand-in for the Windows HID, SetupAPI and kernel32 entry points that JaltaRia's Native.cs
 * calls, and for the STM32 sensor hub behind them (shared/HOST.md). One shared library, placed
 * beside GalneNor.exe as hid.dll, setupapi.dll and kernel32.dll. The hub is the hub file:
 * $SENSORHUB, else sensorhub.txt in the working directory. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_LINES 512
#define LINE_SIZE 256
#define REPORT_SIZE 64
#define SENSOR_HANDLE ((intptr_t)0x91D1)
#define BOOTLOADER_HANDLE ((intptr_t)0x91D0)

static char lines[MAX_LINES][LINE_SIZE];
static int line_count;
static int attached;
static uint8_t reply[REPORT_SIZE];

static const char *hub_path(void)
{
    const char *path = getenv("SENSORHUB");
    return (path && *path) ? path : "sensorhub.txt";
}

static void load(void)
{
    FILE *f = fopen(hub_path(), "r");
    line_count = 0;
    attached = f != NULL;
    if (!f) return;
    while (line_count < MAX_LINES && fgets(lines[line_count], LINE_SIZE, f)) {
        lines[line_count][strcspn(lines[line_count], "\r\n")] = 0;
        line_count++;
    }
    fclose(f);
}

static void save(void)
{
    FILE *f = fopen(hub_path(), "w");
    if (!f) return;
    for (int i = 0; i < line_count; i++) fprintf(f, "%s\n", lines[i]);
    fclose(f);
}

/* The line whose leading words are key (then a space, a comment or the end), or -1. */
static int find(const char *key, int from)
{
    size_t n = strlen(key);
    for (int i = from; i < line_count; i++) {
        const char *l = lines[i] + strspn(lines[i], " \t");
        if (strncmp(l, key, n) == 0 && (l[n] == 0 || l[n] == ' ' || l[n] == '\t' || l[n] == '#')) return i;
    }
    return -1;
}

/* The words after key, comment dropped, or "" when the key is missing. */
static const char *get(const char *key)
{
    static char value[LINE_SIZE];
    int i = find(key, 0);
    value[0] = 0;
    if (i < 0) return value;
    const char *l = lines[i] + strspn(lines[i], " \t") + strlen(key);
    snprintf(value, sizeof value, "%s", l + strspn(l, " \t"));
    value[strcspn(value, "#")] = 0;
    return value;
}

/* Sets "key value" (value NULL removes the line) and writes the hub file back. */
static void put(const char *key, const char *value)
{
    int i = find(key, 0);
    if (!value) {
        if (i < 0) return;
        memmove(lines[i], lines[i + 1], (size_t)(line_count - i - 1) * LINE_SIZE);
        line_count--;
    } else {
        if (i < 0) {
            if (line_count == MAX_LINES) return;
            i = line_count++;
        }
        snprintf(lines[i], LINE_SIZE, "%s%s%s", key, *value ? " " : "", value);
    }
    save();
}

static int is(const char *key, const char *value) { return strcmp(get(key), value) == 0; }
static unsigned hex(const char *key) { return (unsigned)strtoul(get(key), NULL, 16); }

/* ---- sensor interface, report 0x0E ---- */

static void sensor_request(const uint8_t *req)
{
    memset(reply, 0, sizeof reply);
    memcpy(reply, req, 4);
    switch (req[1]) {
    case 0x20: /* GetVersion: the bootloader version */
        reply[4] = hex("bootloader") & 0xFF;
        reply[5] = hex("bootloader") >> 8;
        break;
    case 0x1F: /* GetProcessorType */
        reply[4] = is("processor", "L151") ? 0x4C : 0x46;
        break;
    case 0x88: /* GetSensors 0x04: the light sensor model, zero-terminated */
        for (int i = find("sensor", 0); i >= 0; i = find("sensor", i + 1)) {
            char model[LINE_SIZE];
            int index;
            if (sscanf(lines[i], " sensor %d %200s", &index, model) == 2 && index == 7)
                snprintf((char *)reply + 4, REPORT_SIZE - 4, "%s", model);
        }
        break;
    }
}

/* ---- exported entry points ---- */

typedef struct { int32_t size; uint16_t vendor_id, product_id; int16_t version; } attributes_t;

void HidD_GetHidGuid(uint8_t *guid) { memset(guid, 0, 16); }

void *SetupDiGetClassDevs(void *guid, void *enumerator, void *parent, int flags)
{
    load();
    return (void *)(intptr_t)1;
}

int SetupDiEnumDeviceInterfaces(void *set, void *info, void *guid, int index, void *data)
{
    return attached && index == 0;
}

int SetupDiGetDeviceInterfaceDetail(void *set, void *data, uint8_t *detail, int size, int *required, void *info)
{
    const char *path = is("mode", "bootloader") ? "\\\\?\\hid#vid_0483&pid_91d0#1#{hub}"
                                                 : "\\\\?\\hid#vid_0483&pid_91d1&col02#1#{hub}";
    int need = 4 + (int)strlen(path) + 1;
    if (required) *required = need;
    if (!detail || size < need) return 0;
    strcpy((char *)detail + 4, path);
    return 1;
}

int SetupDiDestroyDeviceInfoList(void *set) { return 1; }

intptr_t CreateFile(const char *name, uint32_t access, int share, void *security, int disposition, int flags, int template_file)
{
    if (strstr(name, "pid_91d0")) return BOOTLOADER_HANDLE;
    if (strstr(name, "col02")) return SENSOR_HANDLE;
    return -1;
}

int HidD_GetAttributes(intptr_t handle, attributes_t *attributes)
{
    attributes->vendor_id = 0x0483;
    attributes->product_id = (uint16_t)handle;
    attributes->version = (int16_t)(handle == BOOTLOADER_HANDLE ? hex("bootloader") : hex("firmware"));
    return 1;
}

int HidD_GetPreparsedData(intptr_t handle, void **data)
{
    *data = (void *)handle;
    return 1;
}

int HidP_GetCaps(void *data, int16_t *caps)
{
    memset(caps, 0, 64);
    caps[2] = caps[3] = caps[4] = REPORT_SIZE;
    return 0x110000; /* HIDP_STATUS_SUCCESS */
}

int HidD_FreePreparsedData(void *data) { return 1; }

int HidD_SetOutputReport(intptr_t handle, uint8_t *buffer, int length)
{
    if (length < REPORT_SIZE) return 0;
    if (handle == SENSOR_HANDLE && buffer[0] == 0x0E) sensor_request(buffer);
    else return 0;
    return 1;
}

int HidD_GetInputReport(intptr_t handle, uint8_t *buffer, int length)
{
    if (handle != SENSOR_HANDLE || length < REPORT_SIZE) return 0;
    memcpy(buffer, reply, REPORT_SIZE);
    return 1;
}
