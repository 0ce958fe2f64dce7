/* Shared helpers of the stand-ins in this folder (ini.c). */
#ifndef STUB_INI_H
#define STUB_INI_H

#include <stdint.h>

typedef uint16_t wchar16;

typedef struct
{
    char **lines;
    int count;
} ini_file;

char *stub_utf8_from_w(const wchar16 *w);
int stub_w_from_utf8(const char *s, int n, wchar16 *out);
char *stub_path_from_w(const wchar16 *w);
char *stub_trim(char *s);
void stub_ini_load(const char *path, ini_file *f);
int stub_ini_save(const char *path, ini_file *f);
void stub_ini_free(ini_file *f);
void stub_ini_insert(ini_file *f, int at, const char *text);
void stub_ini_remove(ini_file *f, int from, int to);
char *stub_section_of(const char *line);
char *stub_key_of(const char *line, char **value);
int stub_find_section(ini_file *f, const char *section, int *start, int *end);
int stub_find_key(ini_file *f, int start, int end, const char *key, char **value);
void stub_list_add(char **list, int *len, const char *text);
char *stub_ini_list(ini_file *f, const char *section, int what, int *len);
char *stub_ini_value(const char *path, const char *section, const char *key);

#endif
