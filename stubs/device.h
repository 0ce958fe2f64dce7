/* The emulated touch controller behind an open HID interface (hid.c, device.c). */
#ifndef STUB_DEVICE_H
#define STUB_DEVICE_H

#include <stdint.h>

typedef struct
{
    char *path;
    uint16_t vid, pid;
    uint16_t input_length, output_length, feature_length, usage, usage_page;
    char *hardware_id, *compatible_id, *location_path, *state_path;
    /* What a device with no state file yet starts with (its firmware's information area). */
    char *ic, *firmware_version, *tuning_version;
    int protocol;
    /* The panel: the frequency (kHz) where it picks up noise, 0 for none; its channels and keys;
       the nodes ("x,y;...") that are open, noisy, the lines ("X3;Y5") that are shorted, the area
       ("x0,y0,x1,y1") that is weak. */
    int noise_freq, x_channels, y_channels, keys;
    char *open_nodes, *noisy_nodes, *short_lines, *weak_area;
    /* The power rail: LVD flag and level, target voltage, retries. */
    int lvd_flag, lvd_level, target_vol, retry;
    /* The device behind an open handle: its state and the answer waiting to be read (device.c). */
    void *device;
} stub_interface;

/* The interface that an open handle is on, NULL for no open handle. */
stub_interface *stub_interface_of(void *handle);

/* Writes back and frees what the device behind an open handle holds. */
void stub_device_close(stub_interface *it);

#endif
