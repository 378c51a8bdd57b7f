/* Stand-in for the Windows libraries (Shlwapi, kernel32, user32, wininet): the entry points the client imports. */
#define _GNU_SOURCE
#include <ctype.h>
#include <fcntl.h>
#include <ifaddrs.h>
#include <net/if.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/socket.h>
#include <unistd.h>

/* Shlwapi: natural order of UTF-16 strings; digit runs compare by value, ASCII letters without case. */
int StrCmpLogicalW(const uint16_t *a, const uint16_t *b)
{
    while (*a && *b) {
        if (*a >= '0' && *a <= '9' && *b >= '0' && *b <= '9') {
            const uint16_t *ea, *eb;
            while (*a == '0') a++;
            while (*b == '0') b++;
            for (ea = a; *ea >= '0' && *ea <= '9'; ea++);
            for (eb = b; *eb >= '0' && *eb <= '9'; eb++);
            if (ea - a != eb - b) return ea - a < eb - b ? -1 : 1;
            for (; a < ea; a++, b++) if (*a != *b) return *a < *b ? -1 : 1;
        } else {
            int x = *a < 128 ? tolower(*a) : *a, y = *b < 128 ? tolower(*b) : *b;
            if (x != y) return x < y ? -1 : 1;
            a++, b++;
        }
    }
    return *a ? 1 : *b ? -1 : 0;
}

/* kernel32 paths: a backslash is a separator, as on Windows. */
static char *unix_path(char *path, size_t size, const char *file)
{
    char *p;
    snprintf(path, size, "%s", file);
    for (p = path; *p; p++) if (*p == '\\') *p = '/';
    return path;
}

static FILE *open_ini(const char *file, const char *mode)
{
    char path[4096];
    return fopen(unix_path(path, sizeof path, file), mode);
}

/* 1 if the line is a section header; *match tells whether it names app. */
static int header(const char *l, const char *app, int *match)
{
    const char *e;
    while (isspace((unsigned char)*l)) l++;
    if (*l != '[' || !(e = strchr(++l, ']'))) return 0;
    while (l < e && isspace((unsigned char)*l)) l++;
    while (e > l && isspace((unsigned char)e[-1])) e--;
    *match = strlen(app) == (size_t)(e - l) && !strncasecmp(l, app, e - l);
    return 1;
}

/* The start of the value if the line is "key = value", else NULL. */
static char *value(char *l, const char *key)
{
    char *eq = strchr(l, '='), *e = eq;
    if (!eq) return NULL;
    while (isspace((unsigned char)*l)) l++;
    while (e > l && isspace((unsigned char)e[-1])) e--;
    if (strlen(key) != (size_t)(e - l) || strncasecmp(l, key, e - l)) return NULL;
    for (l = eq + 1; isspace((unsigned char)*l); l++);
    return l;
}

unsigned GetPrivateProfileString(const char *app, const char *key, const char *def, char *buf, int size, const char *file)
{
    FILE *f = app && key ? open_ini(file, "r") : NULL;
    char *line = NULL, *v = NULL, *e;
    size_t n = 0;
    int in = 0, m;
    while (f && !v && getline(&line, &n, f) > 0)
        if (header(line, app, &m)) in = m;
        else if (in) v = value(line, key);
    if (!v) v = (char *)(def ? def : "");
    e = v + strlen(v);
    while (e > v && isspace((unsigned char)e[-1])) e--;
    if (e - v >= 2 && *v == '"' && e[-1] == '"') v++, e--;
    if (e - v > size - 1) e = v + size - 1;
    if (size > 0) memcpy(buf, v, e - v), buf[e - v] = 0;
    free(line);
    if (f) fclose(f);
    return size > 0 ? (unsigned)(e - v) : 0;
}

/* Sets key in section app (a NULL value removes it), creating the section or file if needed. */
int WritePrivateProfileString(const char *app, const char *key, const char *val, const char *file)
{
    FILE *f, *out;
    char *line = NULL, *buf = NULL;
    size_t n = 0, len = 0;
    int in = 0, done = 0, m;
    if (!app || !key) return 0;
    out = open_memstream(&buf, &len);
    if ((f = open_ini(file, "r"))) {
        while (getline(&line, &n, f) > 0) {
            if (header(line, app, &m)) {
                if (in && !done && val) fprintf(out, "%s=%s\n", key, val), done = 1;
                in = m;
            } else if (in && value(line, key)) {
                if (!done && val) fprintf(out, "%s=%s\n", key, val);
                done = 1;
                continue;
            }
            fputs(line, out);
            if (line[strlen(line) - 1] != '\n') fputc('\n', out);
        }
        fclose(f);
    }
    if (!done && val) {
        if (!in) fprintf(out, "[%s]\n", app);
        fprintf(out, "%s=%s\n", key, val);
    }
    fclose(out);
    f = open_ini(file, "w");
    m = f && fwrite(buf, 1, len, f) == len;
    if (f) m = !fclose(f) && m;
    free(line);
    free(buf);
    return m;
}

/* kernel32 file handles: the low bits of the mode pick read, write or both. */
intptr_t _lopen(const char *file, int mode)
{
    char path[4096];
    return open(unix_path(path, sizeof path, file), (mode & 3) == 2 ? O_RDWR : (mode & 3) == 1 ? O_WRONLY : O_RDONLY);
}

int CloseHandle(intptr_t h) { return close((int)h) == 0; }

/* wininet: connected when a non-loopback interface is up with an address; reported as LAN. */
int InternetGetConnectedState(int *flags, int reserved)
{
    struct ifaddrs *list, *i;
    int up = 0;
    if (getifaddrs(&list) == 0) {
        for (i = list; i; i = i->ifa_next)
            if (i->ifa_addr && (i->ifa_addr->sa_family == AF_INET || i->ifa_addr->sa_family == AF_INET6)
                && (i->ifa_flags & IFF_UP) && (i->ifa_flags & IFF_RUNNING) && !(i->ifa_flags & IFF_LOOPBACK)) up = 1;
        freeifaddrs(list);
    }
    *flags = up ? 2 : 0;
    return up;
}

/* user32: there are no Win32 windows, hotkeys, cursors or clipboard listeners here, so each call answers as a failed or empty one. */
int RegisterHotKey(void *hwnd, int id, int mods, int vk) { return 0; }
int UnregisterHotKey(void *hwnd, int id) { return 0; }
void *LoadCursorFromFile(const char *file) { return NULL; }
intptr_t SendMessage(void *hwnd, int msg, intptr_t wparam, intptr_t lparam) { return 0; }
int AddClipboardFormatListener(void *hwnd) { return 0; }
int RemoveClipboardFormatListener(void *hwnd) { return 0; }
int FindWindow(const char *cls, const char *title) { return 0; }
int GetClassLong(void *hwnd, int index) { return 0; }
int SetClassLong(void *hwnd, int index, int value) { return 0; }
int ReleaseCapture(void) { return 0; }
int EnableWindow(void *hwnd, int enable) { return 0; }
