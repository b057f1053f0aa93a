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

/* A kept value: n bytes as hex words. */
static void put_bytes(const char *key, const uint8_t *bytes, int n)
{
    char value[LINE_SIZE] = "";
    for (int i = 0; i < n; i++) snprintf(value + strlen(value), sizeof value - strlen(value), "%s%02X", i ? " " : "", bytes[i]);
    put(key, value);
}

/* Reads up to n kept bytes; the rest are left as they are. */
static void get_bytes(const char *key, uint8_t *bytes, int n)
{
    const char *kept = get(key);
    for (int i = 0; i < n && *kept; i++) bytes[i] = (uint8_t)strtoul(kept, (char **)&kept, 16);
}

static int is(const char *key, const char *value) { return strcmp(get(key), value) == 0; }
static unsigned hex(const char *key) { return (unsigned)strtoul(get(key), NULL, 16); }

/* ---- sensor interface, report 0x0E ---- */

static int output_turn[8];

/* ManufacturingClass 0x67: byte 2 the command, byte 3 the operation id; the reply has the status
 * 1 in byte 4 and the data from byte 5. */
static void manufacturing_request(const uint8_t *req)
{
    char key[16];
    uint8_t command = req[2];
    reply[4] = 1;
    if (command >= 0x90 && command <= 0x95) { /* the next "output n" reading, as GetSensorOutput reads it */
        int n = command - 0x90, count = 0, values[4] = { 0 };
        for (int i = find("output", 0); i >= 0; i = find("output", i + 1)) {
            int index;
            if (sscanf(lines[i], " output %d", &index) == 1 && index == n) count++;
        }
        for (int i = find("output", 0), k = 0; count > 0 && i >= 0; i = find("output", i + 1)) {
            int index;
            if (sscanf(lines[i], " output %d %d %d %d %d", &index, &values[0], &values[1], &values[2], &values[3]) >= 1 &&
                index == n && k++ == output_turn[n] % count)
                break;
        }
        output_turn[n]++;
        if (n == 4) { /* barometer: a 4-byte and a 2-byte value */
            memcpy(reply + 5, &values[0], 4);
            reply[9] = values[1] & 0xFF;
            reply[10] = (values[1] >> 8) & 0xFF;
        } else if (n == 5) { /* light sensor: four 2-byte values */
            for (int v = 0; v < 4; v++) {
                reply[5 + 2 * v] = values[v] & 0xFF;
                reply[6 + 2 * v] = (values[v] >> 8) & 0xFF;
            }
        } else { /* motion sensors: three 4-byte values */
            memcpy(reply + 5, values, 12);
        }
        return;
    }
    snprintf(key, sizeof key, "set 67-%02X", command & 0x7F);
    if (command < 0x80) put_bytes(key, req + 5, 16); /* a set: keep bytes 5-20 */
    else get_bytes(key, reply + 5, 16);             /* the same command with bit 7: what was kept */
}

/* SensorClass 0x30: byte 2 the sensor or feature, byte 3 the operation. A setting is kept under
 * the operation that reads it back, which answers with it from byte 4: a flag (and for an enable
 * bytes 4-7 of the request), or bytes 4-7 of a value. */
static void settings_request(const uint8_t *req)
{
    static const int pairs[][3] = { { -1, 186, 171 }, { -1, 202, 172 }, { -1, 189, 219 }, { -1, 32, 33 }, { 3, 16, 17 } };
    int feature = req[2], operation = req[3], reader = -1, flag = -1;
    uint8_t value[5] = { 0 };
    char key[24];
    if (operation <= 1) { reader = 2; flag = operation; }
    else if (operation == 3 || operation == 4) { reader = 5; flag = operation == 4; }
    else if (feature == 1 && (operation == 0x10 || operation == 0x11)) { reader = 0x12; flag = operation == 0x11; }
    else if (operation == 173 || operation == 218) { reader = 221; flag = operation == 173; }
    for (int i = 0; i < 5; i++)
        if ((pairs[i][0] < 0 || pairs[i][0] == feature) && pairs[i][1] == operation) reader = pairs[i][2];
    if (reader >= 0) {
        snprintf(key, sizeof key, "set 30-%02X-%02X", feature, reader);
        get_bytes(key, value, 5);
        if (flag < 0) memcpy(value, req + 4, 4);
        else value[0] = (uint8_t)flag;
        if (flag == 1) memcpy(value + 1, req + 4, 4);
        put_bytes(key, value, flag < 0 ? 4 : 5);
    }
    snprintf(key, sizeof key, "set 30-%02X-%02X", feature, operation);
    get_bytes(key, reply + 4, 5);
}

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
    case 0x67:
        manufacturing_request(req);
        break;
    case 0x30:
        settings_request(req);
        break;
    case 0x0F: { /* byte 2: 0x80 hides, 0x00 unhides physical sensor byte 3; 0x81, 0x01 the hid sensor */
        char key[32];
        snprintf(key, sizeof key, "hidden %s %d", (req[2] & 1) ? "hid" : "physical", req[3]);
        put(key, (req[2] & 0x80) ? "" : NULL);
        break;
    }
    case 0x63: /* SwitchMode: the hub restarts in its bootloader */
        put("mode", "bootloader");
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

/* ---- bootloader interface, report id 0: UpdateClass.HidUpdaterCommand_t and BootloaderState_t ---- */

enum { DEFAULT_STATE = 1, INCORRECT_DATA_INDEX = 3, INCORRECT_CRC = 7, CRC_CALCULATED = 8 };
static uint8_t image[111 * 1024];
static int image_size, next_page = 1, next_packet = 1, state = DEFAULT_STATE;
static uint16_t image_crc;

/* The CRC that UpdateClass.CalculateOldCRC computes: polynomial 0x8005, message bits most
 * significant first, then zero bits until 15 shifts have found no data. */
static uint16_t old_crc(const uint8_t *data, int size)
{
    uint16_t crc = 0;
    uint8_t remaining = 0, message = 0, bit = 7;
    int read = 0, position = 0;
    while (remaining < 15) {
        if (crc < 0x8000) {
            crc = (uint16_t)(crc << 1);
            if (position < size && !read) {
                message = data[position++];
                read = 1;
            } else if (position == size && !read) {
                remaining++;
            }
            if (read && bit != 255) crc = (uint16_t)(crc + ((message >> bit--) & 1));
            if (read && bit == 255) {
                bit = 7;
                read = 0;
            }
        } else {
            crc ^= 0x8005;
        }
    }
    return crc;
}

static void bootloader_request(const uint8_t *req)
{
    char version[8];
    switch (req[1]) {
    case 1: { /* SendFirmwareImageData: page, packet (1-18), data and checksum */
        int size = req[3] == 18 ? 21 : 59;
        uint8_t sum = 0;
        if (req[2] != next_page || req[3] != next_packet || image_size + size > (int)sizeof image) {
            state = INCORRECT_DATA_INDEX;
            break;
        }
        for (int i = 0; i <= size; i++) sum += req[4 + i];
        if (sum != 0) {
            state = INCORRECT_CRC;
            break;
        }
        memcpy(image + image_size, req + 4, (size_t)size);
        image_size += size;
        if (++next_packet > 18) {
            next_packet = 1;
            next_page++;
        }
        break;
    }
    case 2: /* EraseFlash */
        image_size = 0;
        next_page = next_packet = 1;
        state = DEFAULT_STATE;
        break;
    case 3: /* ReturnCrc */
        image_crc = old_crc(image, image_size);
        state = CRC_CALCULATED;
        break;
    case 4: /* SwitchToSensorMode */
        put("mode", "sensor");
        break;
    case 5: /* LockFlash: the image becomes the firmware, its first two bytes the version */
        if (image_size < 2) break;
        snprintf(version, sizeof version, "%02X%02X", image[1], image[0]);
        put("firmware", version);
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
    else if (handle == BOOTLOADER_HANDLE && buffer[0] == 0) bootloader_request(buffer);
    else return 0;
    return 1;
}

int HidD_GetInputReport(intptr_t handle, uint8_t *buffer, int length)
{
    if (handle != SENSOR_HANDLE || length < REPORT_SIZE) return 0;
    memcpy(buffer, reply, REPORT_SIZE);
    return 1;
}

/* The bootloader state, with the CRC once it is calculated; a state other than Default is
 * reported once. */
int HidD_GetFeature(intptr_t handle, uint8_t *buffer, int length)
{
    if (handle != BOOTLOADER_HANDLE || length < 4) return 0;
    buffer[1] = (uint8_t)state;
    if (state == CRC_CALCULATED) {
        buffer[2] = image_crc & 0xFF;
        buffer[3] = image_crc >> 8;
    }
    state = DEFAULT_STATE;
    return 1;
}
