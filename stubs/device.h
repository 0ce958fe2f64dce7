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
} stub_interface;

/* The interface that an open handle is on, NULL for no open handle. */
stub_interface *stub_interface_of(void *handle);

#endif
