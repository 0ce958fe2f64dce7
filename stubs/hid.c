/*
 * Stand-in for the device side of the Windows host: setupapi.dll (the HID class and its
 * interfaces), HID.dll and the kernel32.dll file calls on a device handle. The devices are
 * emulated touch controllers read from a plain config file: devices.ini beside this library,
 * or the file that ITS_STUB_DEVICES names. Each section is one HID interface:
 *   Path          the interface's device path
 *   VID, PID      HIDD_ATTRIBUTES
 *   InputLength, OutputLength, FeatureLength, Usage, UsagePage   HIDP_CAPS
 *   HardwareID, CompatibleID    the registry properties of its node in the HID class
 *   LocationPath  the USB port chain it hangs on (none for HID over I2C)
 *   State         the device's state file, beside the config unless absolute
 *   IC, FirmwareVersion, TuningVersion, Protocol   the firmware information of a device that
 *                 has no state file yet
 *   NoiseFreq     the frequency (kHz) where the panel picks up noise
 *   XChannels, YChannels, Keys   the panel (20 x 12, no keys when not given)
 *   OpenNodes, NoisyNodes ("x,y;x,y"), ShortLines ("X3;Y5"), WeakArea ("x0,y0,x1,y1")   its faults
 *   LVDFlag, LVDLevel, TargetVol, Retry   what its power rail reports
 * The config is read anew at every scan and open, so a change between scans is a plug-in or
 * plug-out. What a device answers to the program's commands is in device.c.
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#include "ini.h"
#include "device.h"

#define INVALID_HANDLE ((void *)(intptr_t)-1)
#define DIGCF_DEVICEINTERFACE 0x10
#define SPDRP_HARDWAREID 0x01
#define SPDRP_COMPATIBLEIDS 0x02
#define SPDRP_LOCATION_PATHS 0x23
#define HIDP_STATUS_SUCCESS 0x00110000

/* GUID_DEVINTERFACE_HID and GUID_DEVCLASS_HIDCLASS, as laid out in memory. */
static const unsigned char HID_INTERFACE_GUID[16] = { 0xB2, 0x55, 0x1E, 0x4D, 0x6F, 0xF1, 0xCF, 0x11, 0x88, 0xCB, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30 };
static const unsigned char HID_CLASS_GUID[16] = { 0xA0, 0x17, 0x5A, 0x74, 0xD3, 0x74, 0xD0, 0x11, 0xB6, 0xFE, 0x00, 0xA0, 0xC9, 0x0F, 0x57, 0xDA };

typedef struct
{
    uint32_t cbSize;
    unsigned char InterfaceClassGuid[16];
    uint32_t Flags;
    uintptr_t Reserved;
} SP_DEVICE_INTERFACE_DATA;

typedef struct
{
    uint32_t cbSize;
    unsigned char ClassGuid[16];
    uint32_t DevInst;
    uint64_t Reserved;
} SP_DEVINFO_DATA;

typedef struct
{
    uint32_t Size;
    uint16_t VendorID;
    uint16_t ProductID;
    uint16_t VersionNumber;
} HIDD_ATTRIBUTES;

typedef struct
{
    uint16_t Usage;
    uint16_t UsagePage;
    uint16_t InputReportByteLength;
    uint16_t OutputReportByteLength;
    uint16_t FeatureReportByteLength;
} HIDP_CAPS_HEAD;

/* A snapshot of the configured interfaces, as a device info set or an open handle holds it. */
typedef struct
{
    int count;
    stub_interface *items;
} info_set;

/* ---- the config ---- */

static char *config_path(void)
{
    const char *env = getenv("ITS_STUB_DEVICES");
    Dl_info info;
    char *path, *slash;

    if (env && *env)
        return strdup(env);
    dladdr((void *)config_path, &info);
    path = malloc(strlen(info.dli_fname) + 16);
    strcpy(path, info.dli_fname);
    slash = strrchr(path, '/');
    strcpy(slash ? slash + 1 : path, "devices.ini");
    return path;
}

static char *value_of(ini_file *f, int start, int end, const char *key)
{
    char *value = NULL;

    if (stub_find_key(f, start, end, key, &value) < 0)
        return strdup("");
    return value;
}

static int number_of(ini_file *f, int start, int end, const char *key)
{
    char *value = value_of(f, start, end, key);
    int n = (int)strtol(value, NULL, 0);

    free(value);
    return n;
}

static void load_interfaces(info_set *set)
{
    char *path = config_path(), *folder = strdup(path), *slash = strrchr(folder, '/');
    ini_file f;
    int i;

    if (slash)
        slash[1] = 0;
    else
        folder[0] = 0;
    stub_ini_load(path, &f);
    set->count = 0;
    set->items = NULL;
    for (i = 0; i < f.count; i++)
    {
        char *name = stub_section_of(f.lines[i]), *state;
        int start, end;
        stub_interface *it;

        if (name == NULL)
            continue;
        stub_find_section(&f, name, &start, &end);
        set->items = realloc(set->items, sizeof(stub_interface) * (set->count + 1));
        it = &set->items[set->count++];
        it->path = value_of(&f, start, end, "Path");
        it->vid = (uint16_t)number_of(&f, start, end, "VID");
        it->pid = (uint16_t)number_of(&f, start, end, "PID");
        it->input_length = (uint16_t)number_of(&f, start, end, "InputLength");
        it->output_length = (uint16_t)number_of(&f, start, end, "OutputLength");
        it->feature_length = (uint16_t)number_of(&f, start, end, "FeatureLength");
        it->usage = (uint16_t)number_of(&f, start, end, "Usage");
        it->usage_page = (uint16_t)number_of(&f, start, end, "UsagePage");
        it->hardware_id = value_of(&f, start, end, "HardwareID");
        it->compatible_id = value_of(&f, start, end, "CompatibleID");
        it->location_path = value_of(&f, start, end, "LocationPath");
        it->ic = value_of(&f, start, end, "IC");
        it->firmware_version = value_of(&f, start, end, "FirmwareVersion");
        it->tuning_version = value_of(&f, start, end, "TuningVersion");
        it->protocol = number_of(&f, start, end, "Protocol");
        it->noise_freq = number_of(&f, start, end, "NoiseFreq");
        it->x_channels = number_of(&f, start, end, "XChannels");
        it->y_channels = number_of(&f, start, end, "YChannels");
        it->keys = number_of(&f, start, end, "Keys");
        it->open_nodes = value_of(&f, start, end, "OpenNodes");
        it->noisy_nodes = value_of(&f, start, end, "NoisyNodes");
        it->short_lines = value_of(&f, start, end, "ShortLines");
        it->weak_area = value_of(&f, start, end, "WeakArea");
        it->lvd_flag = number_of(&f, start, end, "LVDFlag");
        it->lvd_level = number_of(&f, start, end, "LVDLevel");
        it->target_vol = number_of(&f, start, end, "TargetVol");
        it->retry = number_of(&f, start, end, "Retry");
        it->device = NULL;
        state = value_of(&f, start, end, "State");
        it->state_path = malloc(strlen(folder) + strlen(state) + 1);
        sprintf(it->state_path, "%s%s", (*state && *state != '/') ? folder : "", state);
        free(state);
        free(name);
    }
    stub_ini_free(&f);
    free(folder);
    free(path);
}

static void free_interface(stub_interface *it)
{
    free(it->path);
    free(it->hardware_id);
    free(it->compatible_id);
    free(it->location_path);
    free(it->state_path);
    free(it->ic);
    free(it->firmware_version);
    free(it->tuning_version);
    free(it->open_nodes);
    free(it->noisy_nodes);
    free(it->short_lines);
    free(it->weak_area);
}

static void free_set(info_set *set)
{
    int i;

    for (i = 0; i < set->count; i++)
        free_interface(&set->items[i]);
    free(set->items);
    free(set);
}

/* The node's instance ID, from the interface path "\\?\hid#<hardware>#<instance>#{guid}". */
static char *instance_id(const char *path)
{
    char *copy = strdup(path), *parts[4] = { 0 }, *id, *p;
    int n = 0;

    for (p = strtok(copy, "#"); p && n < 4; p = strtok(NULL, "#"))
        parts[n++] = p;
    id = malloc(strlen(path) + 8);
    sprintf(id, "HID\\%s\\%s", n > 1 ? parts[1] : "", n > 2 ? parts[2] : "");
    for (p = id; *p; p++)
        *p = (char)toupper((unsigned char)*p);
    free(copy);
    return id;
}

/* ---- setupapi.dll ---- */

void *SetupDiGetClassDevs(const unsigned char *guid, void *enumerator, void *parent, uint32_t flags)
{
    info_set *set = malloc(sizeof(info_set));
    const unsigned char *wanted = (flags & DIGCF_DEVICEINTERFACE) ? HID_INTERFACE_GUID : HID_CLASS_GUID;

    (void)enumerator;
    (void)parent;
    if (guid != NULL && memcmp(guid, wanted, 16) == 0)
        load_interfaces(set);
    else
    {
        set->count = 0;
        set->items = NULL;
    }
    return set;
}

int SetupDiDestroyDeviceInfoList(void *set)
{
    if (set == NULL || set == INVALID_HANDLE)
        return 0;
    free_set(set);
    return 1;
}

int SetupDiEnumDeviceInterfaces(void *set, void *info, const unsigned char *guid, uint32_t index, SP_DEVICE_INTERFACE_DATA *data)
{
    info_set *s = set;

    (void)info;
    if (s == NULL || index >= (uint32_t)s->count)
        return 0;
    memcpy(data->InterfaceClassGuid, guid, 16);
    data->Flags = 1; /* SPINT_ACTIVE */
    data->Reserved = index + 1;
    return 1;
}

/* The detail data is a DWORD cbSize and the path in the system's char (UTF-8 under Mono). */
int SetupDiGetDeviceInterfaceDetail(void *set, SP_DEVICE_INTERFACE_DATA *data, void *detail, uint32_t size, uint32_t *required, void *info)
{
    info_set *s = set;
    const char *path;
    uint32_t need;

    (void)info;
    if (s == NULL || data->Reserved == 0 || data->Reserved > (uintptr_t)s->count)
        return 0;
    path = s->items[data->Reserved - 1].path;
    need = 4 + (uint32_t)strlen(path) + 1;
    if (required)
        *required = need;
    if (detail == NULL || size < need)
        return 0;
    strcpy((char *)detail + 4, path);
    return 1;
}

int SetupDiClassGuidsFromNameA(const char *name, unsigned char *guids, uint32_t size, uint32_t *required)
{
    if (name == NULL || strcasecmp(name, "HIDClass") != 0)
    {
        *required = 0;
        return 0;
    }
    *required = 1;
    if (size < 1)
        return 0;
    memcpy(guids, HID_CLASS_GUID, 16);
    return 1;
}

int SetupDiEnumDeviceInfo(void *set, int index, SP_DEVINFO_DATA *data)
{
    info_set *s = set;

    if (s == NULL || index < 0 || index >= s->count)
        return 0;
    memcpy(data->ClassGuid, HID_CLASS_GUID, 16);
    data->DevInst = (uint32_t)index + 1;
    return 1;
}

static int copy_text(const char *text, char *buffer, int size)
{
    if (*text == 0 || (int)strlen(text) + 1 > size)
        return 0;
    strcpy(buffer, text);
    return 1;
}

int SetupDiGetDeviceRegistryPropertyA(void *set, SP_DEVINFO_DATA *data, uint32_t property, uint32_t *type, char *buffer, int size, uint32_t *required)
{
    info_set *s = set;
    stub_interface *it;

    (void)type;
    (void)required;
    if (s == NULL || data->DevInst == 0 || data->DevInst > (uint32_t)s->count)
        return 0;
    it = &s->items[data->DevInst - 1];
    switch (property)
    {
    case SPDRP_HARDWAREID:
        return copy_text(it->hardware_id, buffer, size);
    case SPDRP_COMPATIBLEIDS:
        return copy_text(it->compatible_id, buffer, size);
    case SPDRP_LOCATION_PATHS:
        return copy_text(it->location_path, buffer, size);
    }
    return 0;
}

int SetupDiGetDeviceInstanceIdA(void *set, SP_DEVINFO_DATA *data, char *buffer, int size, uint32_t *required)
{
    info_set *s = set;
    char *id;
    int ok;

    (void)required;
    if (s == NULL || data->DevInst == 0 || data->DevInst > (uint32_t)s->count)
        return 0;
    id = instance_id(s->items[data->DevInst - 1].path);
    ok = copy_text(id, buffer, size);
    free(id);
    return ok;
}

/* ---- kernel32.dll: a handle on an interface ---- */

typedef struct open_handle
{
    stub_interface it;
    struct open_handle *next;
} open_handle;

static open_handle *g_handles = NULL;

stub_interface *stub_interface_of(void *handle)
{
    open_handle *h;

    for (h = g_handles; h; h = h->next)
        if ((void *)h == handle)
            return &h->it;
    return NULL;
}

void *CreateFile(const char *name, uint32_t access, uint32_t share, void *security, uint32_t creation, uint32_t flags, void *template_file)
{
    info_set set;
    open_handle *h = NULL;
    int i;

    (void)access;
    (void)share;
    (void)security;
    (void)creation;
    (void)flags;
    (void)template_file;
    load_interfaces(&set);
    for (i = 0; i < set.count; i++)
    {
        if (h == NULL && name && strcasecmp(set.items[i].path, name) == 0)
        {
            h = malloc(sizeof(open_handle));
            h->it = set.items[i];
            h->next = g_handles;
            g_handles = h;
        }
        else
            free_interface(&set.items[i]);
    }
    free(set.items);
    return h ? (void *)h : INVALID_HANDLE;
}

int CloseHandle(void *handle)
{
    open_handle **p;

    for (p = &g_handles; *p; p = &(*p)->next)
        if ((void *)*p == handle)
        {
            open_handle *h = *p;
            *p = h->next;
            stub_device_close(&h->it);
            free_interface(&h->it);
            free(h);
            return 1;
        }
    return 0;
}

uint32_t GetLastError(void)
{
    return 0;
}

/* ---- HID.dll ---- */

void HidD_GetHidGuid(unsigned char *guid)
{
    memcpy(guid, HID_INTERFACE_GUID, 16);
}

int HidD_GetAttributes(void *handle, HIDD_ATTRIBUTES *attributes)
{
    stub_interface *it = stub_interface_of(handle);

    if (it == NULL)
        return 0;
    attributes->Size = sizeof(HIDD_ATTRIBUTES);
    attributes->VendorID = it->vid;
    attributes->ProductID = it->pid;
    attributes->VersionNumber = 0x0100;
    return 1;
}

/* The preparsed data is the handle itself. */
int HidD_GetPreparsedData(void *handle, void **data)
{
    *data = stub_interface_of(handle) ? handle : NULL;
    return *data != NULL;
}

int HidD_FreePreparsedData(void *data)
{
    return stub_interface_of(data) != NULL;
}

int HidP_GetCaps(void *data, HIDP_CAPS_HEAD *caps)
{
    stub_interface *it = stub_interface_of(data);

    if (it == NULL)
        return 0;
    caps->Usage = it->usage;
    caps->UsagePage = it->usage_page;
    caps->InputReportByteLength = it->input_length;
    caps->OutputReportByteLength = it->output_length;
    caps->FeatureReportByteLength = it->feature_length;
    return HIDP_STATUS_SUCCESS;
}
