/*
 * Stand-in for the INI profile calls of the Windows host (kernel32.dll:
 * GetPrivateProfileString, GetPrivateProfileSection, WritePrivateProfileString(W),
 * WritePrivateProfileSection) and replacement for ParseIniStr of the native CommonFlow.dll,
 * which can't be had. Both read and write the real file: UTF-8 text of "[section]" and
 * "key=value" lines, names compared without case, '\' in a path taken as '/'.
 */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef uint16_t wchar16;

typedef struct
{
    char **lines;
    int count;
} ini_file;

/* ---- text conversions ---- */

static char *utf8_from_w(const wchar16 *w)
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
static int w_from_utf8(const char *s, int n, wchar16 *out)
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
    char *p = utf8_from_w(w), *c;

    for (c = p; c && *c; c++)
        if (*c == '\\')
            *c = '/';
    return p;
}

/* ---- the file ---- */

static char *trim(char *s)
{
    char *e;

    while (isspace((unsigned char)*s))
        s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1]))
        *--e = 0;
    return s;
}

static void ini_load(const char *path, ini_file *f)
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

static int ini_save(const char *path, ini_file *f)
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

static void ini_free(ini_file *f)
{
    int i;

    for (i = 0; i < f->count; i++)
        free(f->lines[i]);
    free(f->lines);
}

static void ini_insert(ini_file *f, int at, const char *text)
{
    f->lines = realloc(f->lines, sizeof(char *) * (f->count + 1));
    memmove(&f->lines[at + 1], &f->lines[at], sizeof(char *) * (f->count - at));
    f->lines[at] = strdup(text);
    f->count++;
}

static void ini_remove(ini_file *f, int from, int to)
{
    int i;

    for (i = from; i < to; i++)
        free(f->lines[i]);
    memmove(&f->lines[from], &f->lines[to], sizeof(char *) * (f->count - to));
    f->count -= to - from;
}

/* The section's name when the line is "[name]", else NULL (a copy to free). */
static char *section_of(const char *line)
{
    char *copy = strdup(line), *s = trim(copy), *end, *name = NULL;

    if (*s == '[' && (end = strchr(s, ']')) != NULL)
    {
        *end = 0;
        name = strdup(trim(s + 1));
    }
    free(copy);
    return name;
}

/* The key of a "key=value" line (a copy to free), NULL for blank, comment or header lines. */
static char *key_of(const char *line, char **value)
{
    char *copy = strdup(line), *s = trim(copy), *eq, *key = NULL;

    if (*s && *s != ';' && *s != '[' && (eq = strchr(s, '=')) != NULL)
    {
        *eq = 0;
        key = strdup(trim(s));
        if (value)
        {
            char *v = trim(eq + 1);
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
static int find_section(ini_file *f, const char *section, int *start, int *end)
{
    int i, found = -1;

    for (i = 0; i < f->count; i++)
    {
        char *name = section_of(f->lines[i]);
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
static int find_key(ini_file *f, int start, int end, const char *key, char **value)
{
    int i;

    for (i = start; i < end; i++)
    {
        char *name = key_of(f->lines[i], value);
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
static void list_add(char **list, int *len, const char *text)
{
    int n = (int)strlen(text) + 1;

    *list = realloc(*list, *len + n + 1);
    memcpy(*list + *len, text, n);
    *len += n;
}

/* Section names (what 0), key names (what 1) or whole "key=value" lines (what 2), '\0' after each. */
static char *ini_list(ini_file *f, const char *section, int what, int *len)
{
    char *list = malloc(1);
    int i, start = 0, end = f->count;

    *len = 0;
    if (what != 0 && find_section(f, section, &start, &end) < 0)
        return list;
    for (i = start; i < end; i++)
    {
        char *name = (what == 0) ? section_of(f->lines[i]) : key_of(f->lines[i], NULL);
        if (what == 2)
        {
            /* A "key=value" line comes as key=value with the spaces around '=' taken off. */
            char *copy = strdup(f->lines[i]), *line = trim(copy), *eq = strchr(line, '=');
            if (name && eq)
            {
                char *text = malloc(strlen(line) + 2);
                sprintf(text, "%s=%s", name, trim(eq + 1));
                list_add(&list, len, text);
                free(text);
            }
            else if (*line && *line != ';' && *line != '[')
                list_add(&list, len, line);
            free(copy);
        }
        else if (name)
            list_add(&list, len, name);
        free(name);
    }
    return list;
}

/* ---- CommonFlow.dll ---- */

/*
 * With a key, the value's UTF-8 bytes go into a byte buffer and their count is returned, -1
 * when the section or key is not there. Without a key the caller hands a char buffer of size
 * chars: the section names (no section either) or the section's lines, each ended by '\0',
 * one char per byte; -1 when they don't fit, so that the caller grows the buffer and asks again.
 */
int ParseIniStr(const wchar16 *filename, const char *section, const char *key, void *str, int size)
{
    char *path = stub_path_from_w(filename);
    ini_file f;
    int ret = -1, start, end;

    ini_load(path, &f);
    if (key != NULL)
    {
        char *value = NULL;
        if (section && find_section(&f, section, &start, &end) >= 0 && find_key(&f, start, end, key, &value) >= 0)
        {
            ret = (int)strlen(value);
            if (ret > size)
                ret = size;
            memcpy(str, value, ret);
            free(value);
        }
    }
    else
    {
        int len, i;
        char *list = ini_list(&f, section, section ? 2 : 0, &len);
        if (len <= size)
        {
            /* Mono hands a char[] declared as U1 over as 16-bit units and keeps their low byte. */
            for (i = 0; i < len; i++)
                ((wchar16 *)str)[i] = (unsigned char)list[i];
            ret = len;
        }
        free(list);
    }
    ini_free(&f);
    free(path);
    return ret;
}

/* ---- kernel32.dll ---- */

/* Copies a '\0'-separated list into a UTF-16 buffer with the final '\0'; size-2 when cut. */
static uint32_t copy_list_w(const char *list, int len, wchar16 *ret, uint32_t size)
{
    wchar16 *w = malloc(sizeof(wchar16) * (len + 1));
    int n = w_from_utf8(list, len, w);

    if (size < 2)
        n = 0;
    else if ((uint32_t)n + 1 > size)
    {
        memcpy(ret, w, sizeof(wchar16) * (size - 2));
        ret[size - 2] = 0;
        ret[size - 1] = 0;
        free(w);
        return size - 2;
    }
    memcpy(ret, w, sizeof(wchar16) * n);
    ret[n] = 0;
    free(w);
    return (uint32_t)n;
}

uint32_t GetPrivateProfileString(const wchar16 *section, const wchar16 *key, const wchar16 *def, wchar16 *ret, uint32_t size, const wchar16 *filename)
{
    char *path = stub_path_from_w(filename), *sec = utf8_from_w(section), *k = utf8_from_w(key);
    char *value = NULL, *list;
    ini_file f;
    uint32_t n = 0;
    int start, end, len;

    ini_load(path, &f);
    if (sec == NULL || k == NULL)
    {
        list = ini_list(&f, sec, sec ? 1 : 0, &len);
        n = copy_list_w(list, len, ret, size);
        free(list);
    }
    else if (size > 0)
    {
        wchar16 *w;
        if (find_section(&f, sec, &start, &end) < 0 || find_key(&f, start, end, k, &value) < 0)
            value = def ? utf8_from_w(def) : strdup("");
        w = malloc(sizeof(wchar16) * (strlen(value) + 1));
        n = (uint32_t)w_from_utf8(value, (int)strlen(value), w);
        if (n > size - 1)
            n = size - 1;
        memcpy(ret, w, sizeof(wchar16) * n);
        ret[n] = 0;
        free(w);
        free(value);
    }
    ini_free(&f);
    free(path);
    free(sec);
    free(k);
    return n;
}

/*
 * The section's lines, each ended by '\0', and a final '\0'; size-2 when they don't fit, 0 for
 * a missing section. Mono reads the buffer back with PtrToStringAuto, which is UTF-8 on this
 * system, so the lines are written in UTF-8.
 */
uint32_t GetPrivateProfileSection(const wchar16 *section, char *ret, uint32_t size, const wchar16 *filename)
{
    char *path = stub_path_from_w(filename), *sec = utf8_from_w(section), *list;
    ini_file f;
    int len;
    uint32_t n;

    ini_load(path, &f);
    list = sec ? ini_list(&f, sec, 2, &len) : (len = 0, malloc(1));
    if ((uint32_t)len + 1 > size)
        n = (size >= 2) ? size - 2 : 0;
    else
    {
        memcpy(ret, list, len);
        ret[len] = 0;
        n = (uint32_t)len;
    }
    free(list);
    ini_free(&f);
    free(path);
    free(sec);
    return n;
}

/* A NULL key deletes the section, a NULL value the key; a missing section is added at the end. */
int WritePrivateProfileString(const wchar16 *section, const wchar16 *key, const wchar16 *value, const wchar16 *filename)
{
    char *path = stub_path_from_w(filename), *sec = utf8_from_w(section), *k = utf8_from_w(key), *v = utf8_from_w(value);
    ini_file f;
    int start, end, header, line, ret = 0;

    if (sec != NULL)
    {
        ini_load(path, &f);
        header = find_section(&f, sec, &start, &end);
        if (k == NULL)
        {
            if (header >= 0)
                ini_remove(&f, header, end);
        }
        else
        {
            char *text = malloc(strlen(k) + (v ? strlen(v) : 0) + 2);
            sprintf(text, "%s=%s", k, v ? v : "");
            line = (header >= 0) ? find_key(&f, start, end, k, NULL) : -1;
            if (line >= 0 && v == NULL)
                ini_remove(&f, line, line + 1);
            else if (line >= 0)
            {
                free(f.lines[line]);
                f.lines[line] = strdup(text);
            }
            else if (v != NULL)
            {
                if (header < 0)
                {
                    char *head = malloc(strlen(sec) + 3);
                    sprintf(head, "[%s]", sec);
                    ini_insert(&f, f.count, head);
                    free(head);
                    start = end = f.count;
                }
                while (end > start && strspn(f.lines[end - 1], " \t") == strlen(f.lines[end - 1]))
                    end--;
                ini_insert(&f, end, text);
            }
            free(text);
        }
        ret = ini_save(path, &f);
        ini_free(&f);
    }
    free(path);
    free(sec);
    free(k);
    free(v);
    return ret;
}

int WritePrivateProfileStringW(const wchar16 *section, const wchar16 *key, const wchar16 *value, const wchar16 *filename)
{
    return WritePrivateProfileString(section, key, value, filename);
}

/* Replaces the section's lines with the "key=value\0...\0\0" list; a NULL list deletes it. */
uint32_t WritePrivateProfileSection(const wchar16 *section, const wchar16 *lines, const wchar16 *filename)
{
    char *path = stub_path_from_w(filename), *sec = utf8_from_w(section);
    ini_file f;
    int start, end, header;
    uint32_t ret = 0;

    if (sec == NULL)
    {
        free(path);
        return 0;
    }
    ini_load(path, &f);
    header = find_section(&f, sec, &start, &end);
    if (header >= 0)
        ini_remove(&f, (lines == NULL) ? header : start, end);
    if (lines != NULL)
    {
        if (header < 0)
        {
            char *head = malloc(strlen(sec) + 3);
            sprintf(head, "[%s]", sec);
            ini_insert(&f, f.count, head);
            free(head);
            start = f.count;
        }
        while (*lines)
        {
            const wchar16 *next = lines;
            wchar16 *one;
            char *text;
            while (*next)
                next++;
            one = malloc(sizeof(wchar16) * (next - lines + 1));
            memcpy(one, lines, sizeof(wchar16) * (next - lines + 1));
            text = utf8_from_w(one);
            ini_insert(&f, start++, text);
            free(text);
            free(one);
            lines = next + 1;
        }
    }
    ret = (uint32_t)ini_save(path, &f);
    ini_free(&f);
    free(path);
    free(sec);
    return ret;
}
