/*
 * Stand-in for the INI profile calls of the Windows host (kernel32.dll:
 * GetPrivateProfileString, GetPrivateProfileSection, WritePrivateProfileString(W),
 * WritePrivateProfileSection) and replacement for ParseIniStr of the native CommonFlow.dll,
 * which can't be had. Both read and write the real file: UTF-8 text of "[section]" and
 * "key=value" lines, names compared without case, '\' in a path taken as '/'.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#include "ini.h"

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

    stub_ini_load(path, &f);
    if (key != NULL)
    {
        char *value = NULL;
        if (section && stub_find_section(&f, section, &start, &end) >= 0 && stub_find_key(&f, start, end, key, &value) >= 0)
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
        char *list = stub_ini_list(&f, section, section ? 2 : 0, &len);
        if (len <= size)
        {
            /* Mono hands a char[] declared as U1 over as 16-bit units and keeps their low byte. */
            for (i = 0; i < len; i++)
                ((wchar16 *)str)[i] = (unsigned char)list[i];
            ret = len;
        }
        free(list);
    }
    stub_ini_free(&f);
    free(path);
    return ret;
}

/* ---- kernel32.dll ---- */

/* Copies a '\0'-separated list into a UTF-16 buffer with the final '\0'; size-2 when cut. */
static uint32_t copy_list_w(const char *list, int len, wchar16 *ret, uint32_t size)
{
    wchar16 *w = malloc(sizeof(wchar16) * (len + 1));
    int n = stub_w_from_utf8(list, len, w);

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
    char *path = stub_path_from_w(filename), *sec = stub_utf8_from_w(section), *k = stub_utf8_from_w(key);
    char *value = NULL, *list;
    ini_file f;
    uint32_t n = 0;
    int start, end, len;

    stub_ini_load(path, &f);
    if (sec == NULL || k == NULL)
    {
        list = stub_ini_list(&f, sec, sec ? 1 : 0, &len);
        n = copy_list_w(list, len, ret, size);
        free(list);
    }
    else if (size > 0)
    {
        wchar16 *w;
        if (stub_find_section(&f, sec, &start, &end) < 0 || stub_find_key(&f, start, end, k, &value) < 0)
            value = def ? stub_utf8_from_w(def) : strdup("");
        w = malloc(sizeof(wchar16) * (strlen(value) + 1));
        n = (uint32_t)stub_w_from_utf8(value, (int)strlen(value), w);
        if (n > size - 1)
            n = size - 1;
        memcpy(ret, w, sizeof(wchar16) * n);
        ret[n] = 0;
        free(w);
        free(value);
    }
    stub_ini_free(&f);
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
    char *path = stub_path_from_w(filename), *sec = stub_utf8_from_w(section), *list;
    ini_file f;
    int len;
    uint32_t n;

    stub_ini_load(path, &f);
    list = sec ? stub_ini_list(&f, sec, 2, &len) : (len = 0, malloc(1));
    if ((uint32_t)len + 1 > size)
        n = (size >= 2) ? size - 2 : 0;
    else
    {
        memcpy(ret, list, len);
        ret[len] = 0;
        n = (uint32_t)len;
    }
    free(list);
    stub_ini_free(&f);
    free(path);
    free(sec);
    return n;
}

/* A NULL key deletes the section, a NULL value the key; a missing section is added at the end. */
int WritePrivateProfileString(const wchar16 *section, const wchar16 *key, const wchar16 *value, const wchar16 *filename)
{
    char *path = stub_path_from_w(filename), *sec = stub_utf8_from_w(section), *k = stub_utf8_from_w(key), *v = stub_utf8_from_w(value);
    ini_file f;
    int start, end, header, line, ret = 0;

    if (sec != NULL)
    {
        stub_ini_load(path, &f);
        header = stub_find_section(&f, sec, &start, &end);
        if (k == NULL)
        {
            if (header >= 0)
                stub_ini_remove(&f, header, end);
        }
        else
        {
            char *text = malloc(strlen(k) + (v ? strlen(v) : 0) + 2);
            sprintf(text, "%s=%s", k, v ? v : "");
            line = (header >= 0) ? stub_find_key(&f, start, end, k, NULL) : -1;
            if (line >= 0 && v == NULL)
                stub_ini_remove(&f, line, line + 1);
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
                    stub_ini_insert(&f, f.count, head);
                    free(head);
                    start = end = f.count;
                }
                while (end > start && strspn(f.lines[end - 1], " \t") == strlen(f.lines[end - 1]))
                    end--;
                stub_ini_insert(&f, end, text);
            }
            free(text);
        }
        ret = stub_ini_save(path, &f);
        stub_ini_free(&f);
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
    char *path = stub_path_from_w(filename), *sec = stub_utf8_from_w(section);
    ini_file f;
    int start, end, header;
    uint32_t ret = 0;

    if (sec == NULL)
    {
        free(path);
        return 0;
    }
    stub_ini_load(path, &f);
    header = stub_find_section(&f, sec, &start, &end);
    if (header >= 0)
        stub_ini_remove(&f, (lines == NULL) ? header : start, end);
    if (lines != NULL)
    {
        if (header < 0)
        {
            char *head = malloc(strlen(sec) + 3);
            sprintf(head, "[%s]", sec);
            stub_ini_insert(&f, f.count, head);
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
            text = stub_utf8_from_w(one);
            stub_ini_insert(&f, start++, text);
            free(text);
            free(one);
            lines = next + 1;
        }
    }
    ret = (uint32_t)stub_ini_save(path, &f);
    stub_ini_free(&f);
    free(path);
    free(sec);
    return ret;
}
