/*
 * Stand-in for the touch controller behind a HID interface (a device), reached through the
 * kernel32.dll calls WriteFile, ReadFile and GetOverlappedResult on a handle from CreateFile
 * (hid.c). It answers the command set that the program defines in CommonExt/src/Command.cs:
 *   output report [0] report ID, [1] command, [2..] data
 *   input report  [0] report ID, [1] command, [2] status (0 OK), [3] data length, [4..] data
 * Its state lives in the state file that the device config names, so that a run sees the
 * device as the run before left it:
 *   [State] TuningMode, TuningModes (how many it supports), Touch, Debug, Resets
 *   [Flash] BlockNN=<hex of the 4 KB block>, for each block that is not blank (0xFF)
 * A device without a state file starts with a blank flash but for the information area
 * (CommonExt Hex_Processor.INFO_ADDR) made from its config.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#include "ini.h"
#include "device.h"

#define REPORT_LEN 64
#define FLASH_SIZE 0x10000
#define BLOCK_SIZE 0x1000
#define INFO_ADDR 0x0100
#define INFO_LEN 25
#define RW_LEN 32

enum
{
    CMD_GET_IC_INFO = 0x20,
    CMD_GET_TUNING_MODE = 0x21,
    CMD_SET_TUNING_MODE = 0x22,
    CMD_SET_TOUCH_MODE = 0x23,
    CMD_SOFTWARE_RESET = 0x24,
    CMD_NOISE_FREQUENCY = 0x25,
    CMD_GET_PANEL_INFO = 0x26,
    CMD_GET_FRAME = 0x27,
    CMD_GET_POWER = 0x28,
    CMD_GET_BLOCK_CRC = 0x30,
    CMD_ERASE_BLOCK = 0x31,
    CMD_WRITE_FLASH = 0x32,
    CMD_READ_FLASH = 0x33,
};

typedef struct
{
    int tuning_mode, tuning_modes, touch, debug, resets;
    int dirty;
    unsigned char flash[FLASH_SIZE];
    unsigned char answer[REPORT_LEN];
    int has_answer;
} device_state;

/* ---- the state file ---- */

static int state_number(ini_file *f, const char *key, int def)
{
    char *value = NULL;
    int start, end, n = def;

    if (stub_find_section(f, "State", &start, &end) >= 0 && stub_find_key(f, start, end, key, &value) >= 0)
    {
        n = (int)strtol(value, NULL, 0);
        free(value);
    }
    return n;
}

/* "a.b.c.d" (hex) into 4 bytes. */
static void version_bytes(const char *text, unsigned char *out)
{
    const char *p = text;
    int i;

    for (i = 0; i < 4; i++)
    {
        out[i] = (unsigned char)strtol(p, (char **)&p, 16);
        if (*p == '.')
            p++;
    }
}

static device_state *device_load(stub_interface *it)
{
    device_state *d = calloc(1, sizeof(device_state));
    ini_file f;
    int start, end, i;

    stub_ini_load(it->state_path, &f);
    d->tuning_mode = state_number(&f, "TuningMode", 0);
    d->tuning_modes = state_number(&f, "TuningModes", 3);
    d->touch = state_number(&f, "Touch", 1);
    d->debug = state_number(&f, "Debug", 0);
    d->resets = state_number(&f, "Resets", 0);
    memset(d->flash, 0xFF, FLASH_SIZE);
    if (f.count == 0)
    {
        strncpy((char *)d->flash + INFO_ADDR, it->ic, 16);
        version_bytes(it->firmware_version, d->flash + INFO_ADDR + 16);
        version_bytes(it->tuning_version, d->flash + INFO_ADDR + 20);
        d->flash[INFO_ADDR + 24] = (unsigned char)it->protocol;
    }
    else if (stub_find_section(&f, "Flash", &start, &end) >= 0)
    {
        for (i = start; i < end; i++)
        {
            char *value = NULL, *key = stub_key_of(f.lines[i], &value);
            int block, j;
            if (key && sscanf(key, "Block%d", &block) == 1 && block >= 0 && block < FLASH_SIZE / BLOCK_SIZE && strlen(value) >= 2 * BLOCK_SIZE)
                for (j = 0; j < BLOCK_SIZE; j++)
                {
                    char hex[3] = { value[2 * j], value[2 * j + 1], 0 };
                    d->flash[block * BLOCK_SIZE + j] = (unsigned char)strtol(hex, NULL, 16);
                }
            free(key);
            if (key)
                free(value);
        }
    }
    stub_ini_free(&f);
    return d;
}

static void device_save(stub_interface *it, device_state *d)
{
    FILE *fp;
    int block, j;

    d->dirty = 0;
    if (*it->state_path == 0 || (fp = fopen(it->state_path, "wb")) == NULL)
        return;
    fprintf(fp, "[State]\r\nTuningMode=%d\r\nTuningModes=%d\r\nTouch=%d\r\nDebug=%d\r\nResets=%d\r\n[Flash]\r\n",
            d->tuning_mode, d->tuning_modes, d->touch, d->debug, d->resets);
    for (block = 0; block < FLASH_SIZE / BLOCK_SIZE; block++)
    {
        const unsigned char *p = d->flash + block * BLOCK_SIZE;
        for (j = 0; j < BLOCK_SIZE && p[j] == 0xFF; j++)
            ;
        if (j == BLOCK_SIZE)
            continue;
        fprintf(fp, "Block%02d=", block);
        for (j = 0; j < BLOCK_SIZE; j++)
            fprintf(fp, "%02X", p[j]);
        fprintf(fp, "\r\n");
    }
    fclose(fp);
}

static device_state *device_of(stub_interface *it)
{
    if (it->device == NULL)
        it->device = device_load(it);
    return it->device;
}

void stub_device_close(stub_interface *it)
{
    device_state *d = it->device;

    if (d == NULL)
        return;
    if (d->dirty)
        device_save(it, d);
    free(d);
    it->device = NULL;
}

/* ---- the commands ---- */

/* CRC16 CCITT, reflected (polynomial 0x8408), from 0, as DynamicTool.ReturnCRC16_byRange. */
static unsigned crc16(const unsigned char *p, int n)
{
    unsigned crc = 0;
    int bit;

    while (n-- > 0)
    {
        crc ^= *p++;
        for (bit = 0; bit < 8; bit++)
            crc = (crc & 1) ? (crc >> 1) ^ 0x8408 : crc >> 1;
    }
    return crc & 0xFFFF;
}

/* The noise that the panel picks up at a frequency (kHz) in one frame. */
static int noise_at(stub_interface *it, int type, int freq, int frame)
{
    int noise = 8 + (freq * 7 + frame * 13 + type * 5) % 5;

    if (it->noise_freq && abs(freq - it->noise_freq) <= 10)
        noise += 120 + (frame * 31 + freq) % 40;
    return noise;
}

/* ---- the panel ---- */

static int panel_x(stub_interface *it)
{
    return it->x_channels ? it->x_channels : 20;
}

static int panel_y(stub_interface *it)
{
    return it->y_channels ? it->y_channels : 12;
}

/* Whether "x,y;x,y" lists the node. */
static int node_listed(const char *list, int x, int y)
{
    int nx, ny, n;

    while (sscanf(list, "%d,%d%n", &nx, &ny, &n) == 2)
    {
        if (nx == x && ny == y)
            return 1;
        list += n;
        if (*list == ';')
            list++;
    }
    return 0;
}

/* Whether "X3;Y5" lists the line. */
static int line_listed(const char *list, char axis, int i)
{
    char a;
    int n, len;

    while (sscanf(list, " %c%d%n", &a, &n, &len) == 2)
    {
        if ((a == axis || a == axis + 32) && n == i)
            return 1;
        list += len;
        if (*list == ';')
            list++;
    }
    return 0;
}

/* The mutual raw value of a node; y == Y gives key x. Open nodes read low, a weak area lower. */
static int raw_value(stub_interface *it, int x, int y)
{
    int x0, y0, x1, y1, v;

    if (y == panel_y(it))
        return 3000 + 5 * x;
    if (node_listed(it->open_nodes, x, y))
        return 150;
    v = 3000 + (x * 7 + y * 13) % 41 - 20;
    if (sscanf(it->weak_area, "%d,%d,%d,%d", &x0, &y0, &x1, &y1) == 4 && x >= x0 && x <= x1 && y >= y0 && y <= y1)
        v -= 600;
    return v;
}

/* One value of a frame (see CommonExt Command.FrameType), -1 past its end. */
static int frame_value(stub_interface *it, int type, int index, int i)
{
    int X = panel_x(it), Y = panel_y(it);

    switch (type)
    {
    case 0: /* a raw row; row Y holds the keys */
        if (index > Y || i >= ((index == Y) ? it->keys : X))
            return -1;
        return raw_value(it, i, index);
    case 1: /* short test, X channels */
    case 2: /* short test, Y channels */
    case 4: /* leakage, X channels */
    case 5: /* leakage, Y channels */
        if (i >= ((type == 1 || type == 4) ? X : Y))
            return -1;
        if (line_listed(it->short_lines, (type == 1 || type == 4) ? 'X' : 'Y', i))
            return (type < 4) ? 800 : 805;
        return 20 + (i * 3) % 7 + ((type == 2 || type == 5) ? 2 : 0) + ((type >= 4) ? 5 : 0);
    case 3: /* peak-to-peak noise of a row */
        if (index >= Y || i >= X)
            return -1;
        return node_listed(it->noisy_nodes, i, index) ? 180 : 6 + (i + 2 * index) % 5;
    }
    return -1;
}

/* Runs one command; the answer's data go to out, their count to *len. Returns the status. */
static int device_command(stub_interface *it, device_state *d, const unsigned char *in, unsigned char *out, int *len)
{
    uint32_t addr = in[1] | (in[2] << 8) | (in[3] << 16) | ((uint32_t)in[4] << 24);
    int n = in[5], i;

    *len = 0;
    switch (in[0])
    {
    case CMD_GET_IC_INFO:
        memcpy(out, d->flash + INFO_ADDR, INFO_LEN);
        *len = INFO_LEN;
        return 0;
    case CMD_GET_TUNING_MODE:
        out[0] = (unsigned char)d->tuning_mode;
        *len = 1;
        return 0;
    case CMD_SET_TUNING_MODE:
        if (in[1] >= d->tuning_modes)
            return 1;
        d->tuning_mode = in[1];
        d->dirty = 1;
        return 0;
    case CMD_SET_TOUCH_MODE:
        if (in[1] == 0)
            d->touch = in[2] != 0;
        else if (in[1] == 1)
            d->debug = in[2] != 0;
        else
            return 1;
        d->dirty = 1;
        return 0;
    case CMD_SOFTWARE_RESET:
        /* The firmware starts again: touch on, no debug data. */
        d->resets++;
        d->touch = 1;
        d->debug = 0;
        d->dirty = 1;
        return 0;
    case CMD_NOISE_FREQUENCY:
    {
        int freq = in[2] | (in[3] << 8), frames = in[4], max = 0, sum = 0, noise;
        if (frames == 0)
            return 1;
        for (i = 0; i < frames; i++)
        {
            noise = noise_at(it, in[1], freq, i);
            sum += noise;
            if (noise > max)
                max = noise;
        }
        out[0] = (unsigned char)max;
        out[1] = (unsigned char)(max >> 8);
        out[2] = (unsigned char)(sum / frames);
        out[3] = (unsigned char)((sum / frames) >> 8);
        *len = 4;
        return 0;
    }
    case CMD_GET_PANEL_INFO:
        out[0] = (unsigned char)panel_x(it);
        out[1] = (unsigned char)panel_y(it);
        out[2] = (unsigned char)it->keys;
        *len = 3;
        return 0;
    case CMD_GET_FRAME:
        for (i = 0; i < 28; i++)
        {
            int v = frame_value(it, in[1], in[2], i);
            if (v < 0)
                break;
            out[2 * i] = (unsigned char)v;
            out[2 * i + 1] = (unsigned char)(v >> 8);
        }
        *len = 2 * i;
        return (i == 0) ? 1 : 0;
    case CMD_GET_POWER:
        out[0] = 0xA5;
        out[1] = (unsigned char)it->lvd_flag;
        out[2] = (unsigned char)(it->lvd_level ? it->lvd_level : 3);
        out[3] = (unsigned char)(it->target_vol ? it->target_vol : 33);
        out[4] = (unsigned char)it->retry;
        *len = 5;
        return 0;
    case CMD_GET_BLOCK_CRC:
    {
        unsigned crc;
        if (in[1] >= FLASH_SIZE / BLOCK_SIZE)
            return 1;
        crc = crc16(d->flash + in[1] * BLOCK_SIZE, BLOCK_SIZE);
        out[0] = (unsigned char)crc;
        out[1] = (unsigned char)(crc >> 8);
        *len = 2;
        return 0;
    }
    case CMD_ERASE_BLOCK:
        if (in[1] >= FLASH_SIZE / BLOCK_SIZE)
            return 1;
        memset(d->flash + in[1] * BLOCK_SIZE, 0xFF, BLOCK_SIZE);
        d->dirty = 1;
        return 0;
    case CMD_WRITE_FLASH:
        if (n > RW_LEN || addr + n > FLASH_SIZE)
            return 1;
        /* Programming flash only clears bits: a block must be erased before it is written. */
        for (i = 0; i < n; i++)
            d->flash[addr + i] &= in[6 + i];
        d->dirty = 1;
        return 0;
    case CMD_READ_FLASH:
        if (n > RW_LEN || addr + n > FLASH_SIZE)
            return 1;
        memcpy(out, d->flash + addr, n);
        *len = n;
        return 0;
    }
    return 0xFF;
}

/* ---- kernel32.dll ---- */

int WriteFile(void *handle, const unsigned char *buffer, uint32_t count, uint32_t *written, void *overlapped)
{
    stub_interface *it = stub_interface_of(handle);
    device_state *d;
    int len, status, keeps_dirty;

    (void)overlapped;
    if (it == NULL || count < 2)
        return 0;
    d = device_of(it);
    memset(d->answer, 0, REPORT_LEN);
    d->answer[0] = buffer[0];
    d->answer[1] = buffer[1];
    status = device_command(it, d, buffer + 1, d->answer + 4, &len);
    d->answer[2] = (unsigned char)status;
    d->answer[3] = (unsigned char)len;
    d->has_answer = 1;
    /* A firmware write goes to the state file when the writing is over, not at every report. */
    keeps_dirty = buffer[1] == CMD_WRITE_FLASH || buffer[1] == CMD_ERASE_BLOCK || buffer[1] == CMD_READ_FLASH;
    if (d->dirty && !keeps_dirty)
        device_save(it, d);
    *written = count;
    return 1;
}

int ReadFile(void *handle, unsigned char *buffer, uint32_t count, uint32_t *read, void *overlapped)
{
    stub_interface *it = stub_interface_of(handle);
    device_state *d;

    (void)overlapped;
    if (it == NULL || (d = device_of(it))->has_answer == 0)
        return 0;
    memcpy(buffer, d->answer, count < REPORT_LEN ? count : REPORT_LEN);
    *read = count < REPORT_LEN ? count : REPORT_LEN;
    d->has_answer = 0;
    return 1;
}

/* Every read completes at once, so no I/O is ever left pending. */
int GetOverlappedResult(void *handle, void *overlapped, uint32_t *transferred, int wait)
{
    (void)handle;
    (void)overlapped;
    (void)wait;
    *transferred = 0;
    return 0;
}
