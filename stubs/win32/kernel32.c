/* Stand-in for the kernel32 functions the code P/Invokes: the INI file calls
 * (GetPrivateProfileString, WritePrivateProfileString, WriteProfileString) do the real work on
 * UTF-8 text files. Windows paths are taken as given, with '\' read as '/'. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef struct { char **lines; int n; } ini_t;

static void ini_path(const char *in, char *out, size_t size)
{
    size_t i;
    for (i = 0; in[i] && i + 1 < size; i++)
        out[i] = in[i] == '\\' ? '/' : in[i];
    out[i] = 0;
}

static void ini_load(const char *file, ini_t *ini)
{
    char path[4096], buf[8192];
    FILE *f;
    ini->lines = NULL;
    ini->n = 0;
    ini_path(file, path, sizeof path);
    f = fopen(path, "r");
    if (!f)
        return;
    while (fgets(buf, sizeof buf, f)) {
        buf[strcspn(buf, "\r\n")] = 0;
        ini->lines = realloc(ini->lines, sizeof(char *) * (ini->n + 1));
        ini->lines[ini->n++] = strdup(buf);
    }
    fclose(f);
}

static int ini_save(const char *file, ini_t *ini)
{
    char path[4096];
    FILE *f;
    int i;
    ini_path(file, path, sizeof path);
    f = fopen(path, "w");
    if (!f)
        return 0;
    for (i = 0; i < ini->n; i++)
        fprintf(f, "%s\r\n", ini->lines[i]);
    fclose(f);
    return 1;
}

static void ini_free(ini_t *ini)
{
    int i;
    for (i = 0; i < ini->n; i++)
        free(ini->lines[i]);
    free(ini->lines);
}

static const char *skip_blank(const char *s)
{
    while (*s == ' ' || *s == '\t')
        s++;
    return s;
}

/* 1 when the line is the header of the section */
static int is_section(const char *line, const char *section)
{
    const char *s = skip_blank(line);
    size_t n = strlen(section);
    return *s == '[' && strncasecmp(s + 1, section, n) == 0 && s[n + 1] == ']';
}

/* length of the key name on the line (without blanks), 0 when the line holds no key */
static size_t key_len(const char *line)
{
    const char *s = skip_blank(line), *eq = strchr(s, '=');
    if (*s == '[' || *s == ';' || !eq)
        return 0;
    while (eq > s && (eq[-1] == ' ' || eq[-1] == '\t'))
        eq--;
    return eq - s;
}

static int is_key(const char *line, const char *key)
{
    size_t n = key_len(line);
    return n && n == strlen(key) && strncasecmp(skip_blank(line), key, n) == 0;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *ret, int size, const char *file)
{
    ini_t ini;
    const char *val = def ? def : "";
    int i, in = 0;
    ini_load(file, &ini);
    for (i = 0; i < ini.n; i++) {
        if (skip_blank(ini.lines[i])[0] == '[') {
            in = is_section(ini.lines[i], section);
            continue;
        }
        if (in && is_key(ini.lines[i], key)) {
            val = skip_blank(strchr(ini.lines[i], '=') + 1);
            break;
        }
    }
    if (size > 0) {
        strncpy(ret, val, size - 1);
        ret[size - 1] = 0;
    }
    i = size > 0 ? (int)strlen(ret) : 0;
    ini_free(&ini);
    return i;
}

/* a NULL value deletes the key, a NULL key the whole section */
long WritePrivateProfileString(const char *section, const char *key, const char *val, const char *file)
{
    ini_t ini;
    int i, in = 0, last = -1, sec = -1, done = 0;
    long ok;
    char *line;
    ini_load(file, &ini);
    for (i = 0; i < ini.n && !done; i++) {
        if (skip_blank(ini.lines[i])[0] == '[') {
            if (in)
                break;
            in = is_section(ini.lines[i], section);
            if (in)
                sec = last = i;
            continue;
        }
        if (!in)
            continue;
        if (ini.lines[i][0])
            last = i;
        if (key && is_key(ini.lines[i], key)) {
            free(ini.lines[i]);
            if (val) {
                ini.lines[i] = malloc(strlen(key) + strlen(val) + 2);
                sprintf(ini.lines[i], "%s=%s", key, val);
            } else {
                memmove(ini.lines + i, ini.lines + i + 1, sizeof(char *) * (ini.n - i - 1));
                ini.n--;
            }
            done = 1;
        }
    }
    if (!done && !key && sec >= 0) {
        for (i = sec; i <= last; i++)
            free(ini.lines[i]);
        memmove(ini.lines + sec, ini.lines + last + 1, sizeof(char *) * (ini.n - last - 1));
        ini.n -= last + 1 - sec;
    } else if (!done && key && val) {
        ini.lines = realloc(ini.lines, sizeof(char *) * (ini.n + 2));
        if (sec < 0) {
            line = malloc(strlen(section) + 3);
            sprintf(line, "[%s]", section);
            ini.lines[ini.n++] = line;
            last = ini.n - 1;
        }
        memmove(ini.lines + last + 2, ini.lines + last + 1, sizeof(char *) * (ini.n - last - 1));
        line = malloc(strlen(key) + strlen(val) + 2);
        sprintf(line, "%s=%s", key, val);
        ini.lines[last + 1] = line;
        ini.n++;
    }
    ok = ini_save(file, &ini);
    ini_free(&ini);
    return ok;
}

/* win.ini lies in the Windows folder that WINDIR names */
int WriteProfileString(const char *section, const char *key, const char *val)
{
    char file[4096];
    const char *dir = getenv("WINDIR");
    if (!dir)
        return 0;
    snprintf(file, sizeof file, "%s/win.ini", dir);
    return (int)WritePrivateProfileString(section, key, val, file);
}
