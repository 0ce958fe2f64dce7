/*
 * Shared by the stand-ins in this folder: UTF-16/UTF-8 text and a plain INI file
 * ("[section]" and "key=value" lines, names compared without case) read into lines.
 */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#include "ini.h"

char *stub_utf8_from_w(const wchar16 *w)
{
    size_t n = 0, i, o = 0;
    char *s;

    if (w == NULL)
        return NULL;
    while (w[n])
        n++;
    s = malloc(n * 3 + 1);
    for (i = 0; i < n; i++)
    {
        uint32_t c = w[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && w[i + 1] >= 0xDC00 && w[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (w[++i] - 0xDC00);
        if (c < 0x80)
            s[o++] = (char)c;
        else if (c < 0x800)
        {
            s[o++] = (char)(0xC0 | (c >> 6));
            s[o++] = (char)(0x80 | (c & 0x3F));
        }
        else if (c < 0x10000)
        {
            s[o++] = (char)(0xE0 | (c >> 12));
            s[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            s[o++] = (char)(0x80 | (c & 0x3F));
        }
        else
        {
            s[o++] = (char)(0xF0 | (c >> 18));
            s[o++] = (char)(0x80 | ((c >> 12) & 0x3F));
            s[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            s[o++] = (char)(0x80 | (c & 0x3F));
        }
    }
    s[o] = 0;
    return s;
}

/* UTF-8 bytes (n of them, '\0' included as a character) to UTF-16 units; returns the units. */
int stub_w_from_utf8(const char *s, int n, wchar16 *out)
{
    int i = 0, o = 0;

    while (i < n)
    {
        unsigned char b = (unsigned char)s[i];
        uint32_t c;
        int extra = (b >= 0xF0) ? 3 : (b >= 0xE0) ? 2 : (b >= 0xC0) ? 1 : 0;
        c = extra ? (b & (0x3F >> extra)) : b;
        i++;
        while (extra-- > 0 && i < n)
            c = (c << 6) | ((unsigned char)s[i++] & 0x3F);
        if (c >= 0x10000)
        {
            c -= 0x10000;
            out[o++] = (wchar16)(0xD800 + (c >> 10));
            out[o++] = (wchar16)(0xDC00 + (c & 0x3FF));
        }
        else
            out[o++] = (wchar16)c;
    }
    return o;
}

char *stub_path_from_w(const wchar16 *w)
{
    char *p = stub_utf8_from_w(w), *c;

    for (c = p; c && *c; c++)
        if (*c == '\\')
            *c = '/';
    return p;
}

/* ---- the file ---- */

char *stub_trim(char *s)
{
    char *e;

    while (isspace((unsigned char)*s))
        s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1]))
        *--e = 0;
    return s;
}

void stub_ini_load(const char *path, ini_file *f)
{
    FILE *fp = fopen(path, "rb");
    char *data, *line, *next;
    long size;

    f->lines = NULL;
    f->count = 0;
    if (fp == NULL)
        return;
    fseek(fp, 0, SEEK_END);
    size = ftell(fp);
    fseek(fp, 0, SEEK_SET);
    data = malloc(size + 1);
    size = (long)fread(data, 1, size, fp);
    data[size] = 0;
    fclose(fp);

    line = data;
    if (size >= 3 && memcmp(line, "\xEF\xBB\xBF", 3) == 0)
        line += 3;
    while (*line || line < data + size)
    {
        next = strchr(line, '\n');
        if (next)
            *next = 0;
        if (*line && line[strlen(line) - 1] == '\r')
            line[strlen(line) - 1] = 0;
        f->lines = realloc(f->lines, sizeof(char *) * (f->count + 1));
        f->lines[f->count++] = strdup(line);
        if (!next)
            break;
        line = next + 1;
    }
    free(data);
}

int stub_ini_save(const char *path, ini_file *f)
{
    FILE *fp = fopen(path, "wb");
    int i;

    if (fp == NULL)
        return 0;
    for (i = 0; i < f->count; i++)
        fprintf(fp, "%s\r\n", f->lines[i]);
    fclose(fp);
    return 1;
}

void stub_ini_free(ini_file *f)
{
    int i;

    for (i = 0; i < f->count; i++)
        free(f->lines[i]);
    free(f->lines);
}

void stub_ini_insert(ini_file *f, int at, const char *text)
{
    f->lines = realloc(f->lines, sizeof(char *) * (f->count + 1));
    memmove(&f->lines[at + 1], &f->lines[at], sizeof(char *) * (f->count - at));
    f->lines[at] = strdup(text);
    f->count++;
}

void stub_ini_remove(ini_file *f, int from, int to)
{
    int i;

    for (i = from; i < to; i++)
        free(f->lines[i]);
    memmove(&f->lines[from], &f->lines[to], sizeof(char *) * (f->count - to));
    f->count -= to - from;
}

/* The section's name when the line is "[name]", else NULL (a copy to free). */
char *stub_section_of(const char *line)
{
    char *copy = strdup(line), *s = stub_trim(copy), *end, *name = NULL;

    if (*s == '[' && (end = strchr(s, ']')) != NULL)
    {
        *end = 0;
        name = strdup(stub_trim(s + 1));
    }
    free(copy);
    return name;
}

/* The key of a "key=value" line (a copy to free), NULL for blank, comment or header lines. */
char *stub_key_of(const char *line, char **value)
{
    char *copy = strdup(line), *s = stub_trim(copy), *eq, *key = NULL;

    if (*s && *s != ';' && *s != '[' && (eq = strchr(s, '=')) != NULL)
    {
        *eq = 0;
        key = strdup(stub_trim(s));
        if (value)
        {
            char *v = stub_trim(eq + 1);
            size_t n = strlen(v);
            if (n >= 2 && v[0] == '"' && v[n - 1] == '"')
            {
                v[n - 1] = 0;
                v++;
            }
            *value = strdup(v);
        }
    }
    free(copy);
    return key;
}

/* Index of the section's header, its body being lines *start to *end; -1 when missing. */
int stub_find_section(ini_file *f, const char *section, int *start, int *end)
{
    int i, found = -1;

    for (i = 0; i < f->count; i++)
    {
        char *name = stub_section_of(f->lines[i]);
        if (name == NULL)
            continue;
        if (found >= 0)
        {
            free(name);
            break;
        }
        if (strcasecmp(name, section) == 0)
            found = i;
        free(name);
    }
    if (found >= 0)
    {
        *start = found + 1;
        *end = i;
    }
    return found;
}

/* Index of the key's line inside the section's body, -1 when missing. */
int stub_find_key(ini_file *f, int start, int end, const char *key, char **value)
{
    int i;

    for (i = start; i < end; i++)
    {
        char *name = stub_key_of(f->lines[i], value);
        int same = name && strcasecmp(name, key) == 0;
        free(name);
        if (same)
            return i;
        if (name && value)
            free(*value);
    }
    return -1;
}

/* Appends text and its '\0' to a growing list. */
void stub_list_add(char **list, int *len, const char *text)
{
    int n = (int)strlen(text) + 1;

    *list = realloc(*list, *len + n + 1);
    memcpy(*list + *len, text, n);
    *len += n;
}

/* Section names (what 0), key names (what 1) or whole "key=value" lines (what 2), '\0' after each. */
char *stub_ini_list(ini_file *f, const char *section, int what, int *len)
{
    char *list = malloc(1);
    int i, start = 0, end = f->count;

    *len = 0;
    if (what != 0 && stub_find_section(f, section, &start, &end) < 0)
        return list;
    for (i = start; i < end; i++)
    {
        char *name = (what == 0) ? stub_section_of(f->lines[i]) : stub_key_of(f->lines[i], NULL);
        if (what == 2)
        {
            /* A "key=value" line comes as key=value with the spaces around '=' taken off. */
            char *copy = strdup(f->lines[i]), *line = stub_trim(copy), *eq = strchr(line, '=');
            if (name && eq)
            {
                char *text = malloc(strlen(line) + 2);
                sprintf(text, "%s=%s", name, stub_trim(eq + 1));
                stub_list_add(&list, len, text);
                free(text);
            }
            else if (*line && *line != ';' && *line != '[')
                stub_list_add(&list, len, line);
            free(copy);
        }
        else if (name)
            stub_list_add(&list, len, name);
        free(name);
    }
    return list;
}


/* The value of section/key in the file at path (a copy to free), NULL when missing. */
char *stub_ini_value(const char *path, const char *section, const char *key)
{
    ini_file f;
    char *value = NULL;
    int start, end;

    stub_ini_load(path, &f);
    if (stub_find_section(&f, section, &start, &end) < 0 || stub_find_key(&f, start, end, key, &value) < 0)
        value = NULL;
    stub_ini_free(&f);
    return value;
}
