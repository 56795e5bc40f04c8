/* Shared by the stand-ins for user32.dll and dxva2.dll off Windows (user32.c, dxva2.c): reads the monitors, display
 * modes, VCP registers and capability strings from the description file named by WIN32_STUB_FILE, one record a line,
 * whitespace separated, first token the kind ('#' lines and kinds not listed here are ignored; text is ASCII):
 *   topology <DISPLAYCONFIG_TOPOLOGY_ID>                      1 internal, 2 clone, 4 extend, 8 external
 *   adapter <DeviceName> <StateFlags> <DeviceString...>       a display source, e.g. \\.\DISPLAY1 5 Intel UHD;
 *                                                             StateFlags 1: attached to the desktop (an HMONITOR), 4: primary
 *   monitor <key> <adapter DeviceName> <StateFlags> <OutputTechnology> <DeviceID> <DeviceString...>
 *                                                             a monitor on that adapter (after its adapter line);
 *                                                             its DeviceName is <adapter>\Monitor<n>; StateFlags 3:
 *                                                             active and attached; OutputTechnology as DISPLAYCONFIG
 *                                                             (5 HDMI, 10 DisplayPort, 0x80000000 internal)
 *   mode <adapter DeviceName> <width> <height> <frequency> <orientation>      display modes, in enumeration order
 *   current <adapter DeviceName> <width> <height> <frequency> <orientation>   the current mode
 *   vcp <key> <code, hex> <current> [<maximum>]               a VCP register; a set changes what a later get reads
 *   vcpsel <key> <code, hex> <selector code, hex> <selector value> <current> [<maximum>]
 *                                                             what <code> reads while register <selector> holds
 *                                                             <selector value> (e.g. power points F0 chosen by EF)
 *   caps <key> <capability string...>                         the MCCS capability string
 * Numbers are decimal or 0x hex. The file is read again when its path or modification time changes; VCP sets live
 * in process memory until then. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

typedef uint16_t WCHAR;

struct adapter { char name[32]; unsigned flags; char string[128]; };
struct monitor { char key[32]; int adapter; int number; unsigned flags, tech; char id[128], string[128], caps[2048]; };
struct mode { int adapter, current; unsigned width, height, frequency, orientation; };
struct reg { int monitor; unsigned code, current, maximum; int selector; unsigned selected; };

static struct {
    char path[4096];
    struct timespec mtime;
    unsigned topology;
    int adapters, monitors, modes, regs;
    struct adapter adapter[16];
    struct monitor monitor[32];
    struct mode mode[128];
    struct reg reg[512];
} df;

static inline int df_adapter(const char *name)
{
    for (int i = 0; i < df.adapters; i++)
        if (strcmp(df.adapter[i].name, name) == 0)
            return i;
    return -1;
}

static inline int df_monitor(const char *key)
{
    for (int i = 0; i < df.monitors; i++)
        if (strcmp(df.monitor[i].key, key) == 0)
            return i;
    return -1;
}

/* the next blank separated token of *p ("" at the end of the line); *p moves past it */
static inline char *df_token(char **p)
{
    char *t = *p + strspn(*p, " \t");
    char *e = t + strcspn(t, " \t");
    *p = *e ? e + 1 : e;
    *e = 0;
    return t;
}

static inline unsigned df_number(char **p) { return strtoul(df_token(p), NULL, 0); }

static inline unsigned df_hex(char **p) { return strtoul(df_token(p), NULL, 16); }

/* the rest of the line after blanks */
static inline void df_rest(char *p, char *out, size_t cap) { snprintf(out, cap, "%s", p + strspn(p, " \t")); }

static inline void df_load(void)
{
    const char *path = getenv("WIN32_STUB_FILE");
    struct stat st;
    if (!path || stat(path, &st) != 0) {
        memset(&df, 0, sizeof df);
        return;
    }
    if (strcmp(df.path, path) == 0 && df.mtime.tv_sec == st.st_mtim.tv_sec && df.mtime.tv_nsec == st.st_mtim.tv_nsec)
        return;
    memset(&df, 0, sizeof df);
    snprintf(df.path, sizeof df.path, "%s", path);
    df.mtime = st.st_mtim;
    FILE *f = fopen(path, "r");
    if (!f)
        return;
    char line[4096];
    while (fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        char *p = line, *kind = df_token(&p);
        int i;
        if (strcmp(kind, "topology") == 0) {
            df.topology = df_number(&p);
        } else if (strcmp(kind, "adapter") == 0 && df.adapters < 16) {
            struct adapter *ad = &df.adapter[df.adapters++];
            snprintf(ad->name, sizeof ad->name, "%s", df_token(&p));
            ad->flags = df_number(&p);
            df_rest(p, ad->string, sizeof ad->string);
        } else if (strcmp(kind, "monitor") == 0 && df.monitors < 32) {
            struct monitor *mo = &df.monitor[df.monitors];
            snprintf(mo->key, sizeof mo->key, "%s", df_token(&p));
            if ((mo->adapter = df_adapter(df_token(&p))) < 0)
                continue;
            for (int k = 0; k < df.monitors; k++)
                mo->number += df.monitor[k].adapter == mo->adapter;
            mo->flags = df_number(&p);
            mo->tech = df_number(&p);
            snprintf(mo->id, sizeof mo->id, "%s", df_token(&p));
            df_rest(p, mo->string, sizeof mo->string);
            df.monitors++;
        } else if ((strcmp(kind, "mode") == 0 || strcmp(kind, "current") == 0) && df.modes < 128 &&
                   (i = df_adapter(df_token(&p))) >= 0) {
            struct mode *mo = &df.mode[df.modes++];
            mo->adapter = i;
            mo->current = kind[0] == 'c';
            mo->width = df_number(&p);
            mo->height = df_number(&p);
            mo->frequency = df_number(&p);
            mo->orientation = df_number(&p);
        } else if ((strcmp(kind, "vcp") == 0 || strcmp(kind, "vcpsel") == 0) && df.regs < 512 &&
                   (i = df_monitor(df_token(&p))) >= 0) {
            struct reg *r = &df.reg[df.regs++];
            r->monitor = i;
            r->code = df_hex(&p);
            r->selector = -1;
            if (kind[3] == 's') {
                r->selector = (int)df_hex(&p);
                r->selected = df_number(&p);
            }
            r->current = df_number(&p);
            r->maximum = df_number(&p);
        } else if (strcmp(kind, "caps") == 0 && (i = df_monitor(df_token(&p))) >= 0) {
            df_rest(p, df.monitor[i].caps, sizeof df.monitor[i].caps);
        }
    }
    fclose(f);
}

/* UTF-16 to ASCII and back (strings of this file are ASCII) */
static inline void df_narrow(const WCHAR *s, char *out, size_t cap)
{
    size_t n = 0;
    while (s && s[n] && n + 1 < cap) { out[n] = (char)s[n]; n++; }
    out[n] = 0;
}

static inline void df_widen(const char *s, WCHAR *out, size_t cap)
{
    size_t n = 0;
    while (s[n] && n + 1 < cap) { out[n] = (unsigned char)s[n]; n++; }
    out[n] = 0;
}
