/* Stand-in for dxva2.dll off Windows: physical monitors, VCP get/set and the capability string of DisplayHandler (009),
 * answered from the description file named by WIN32_STUB_FILE (see displayfile.h). The physical monitors of an
 * HMONITOR (adapter index + 1) are the monitors of that adapter; a physical monitor handle is the monitor's line
 * number among the monitor lines + 1. A VCP set changes the register in process memory; a get reads it. */
#include "displayfile.h"

typedef struct { void *hPhysicalMonitor; WCHAR szPhysicalMonitorDescription[128]; } PHYSICAL_MONITOR;

static int physical_monitor(void *handle)
{
    intptr_t i = (intptr_t)handle - 1;
    df_load();
    return i >= 0 && i < df.monitors ? (int)i : -1;
}

static struct reg *find_register(int monitor, unsigned code)
{
    for (int i = 0; i < df.regs; i++)
        if (df.reg[i].monitor == monitor && df.reg[i].code == code && df.reg[i].selector < 0)
            return &df.reg[i];
    return NULL;
}

int32_t GetNumberOfPhysicalMonitorsFromHMONITOR(void *hMonitor, uint32_t *count)
{
    intptr_t adapter = (intptr_t)hMonitor - 1;
    df_load();
    if (adapter < 0 || adapter >= df.adapters)
        return 0;
    *count = 0;
    for (int i = 0; i < df.monitors; i++)
        *count += df.monitor[i].adapter == adapter;
    return 1;
}

int32_t GetPhysicalMonitorsFromHMONITOR(void *hMonitor, uint32_t size, PHYSICAL_MONITOR *monitors)
{
    intptr_t adapter = (intptr_t)hMonitor - 1;
    uint32_t n = 0;
    df_load();
    if (adapter < 0 || adapter >= df.adapters)
        return 0;
    for (int i = 0; i < df.monitors && n < size; i++) {
        if (df.monitor[i].adapter != adapter)
            continue;
        monitors[n].hPhysicalMonitor = (void *)(intptr_t)(i + 1);
        df_widen(df.monitor[i].string, monitors[n].szPhysicalMonitorDescription, 128);
        n++;
    }
    return 1;
}

/* A "vcpsel" line of the code whose selector register holds its value wins over the plain register. */
int32_t GetVCPFeatureAndVCPFeatureReply(void *hMonitor, uint8_t code, uint32_t *codeType, uint32_t *current, uint32_t *maximum)
{
    int m = physical_monitor(hMonitor);
    if (m < 0)
        return 0;
    for (int i = 0; i < df.regs; i++) {
        struct reg *r = &df.reg[i];
        struct reg *selector = r->monitor == m && r->code == code && r->selector >= 0 ? find_register(m, (unsigned)r->selector) : NULL;
        if (selector && selector->current == r->selected) {
            *current = r->current;
            *maximum = r->maximum;
            if (codeType)
                *codeType = 1; /* MC_SET_PARAMETER */
            return 1;
        }
    }
    struct reg *r = find_register(m, code);
    if (!r)
        return 0;
    *current = r->current;
    *maximum = r->maximum;
    if (codeType)
        *codeType = 1;
    return 1;
}

int32_t SetVCPFeature(void *hMonitor, uint8_t code, uint32_t value)
{
    int m = physical_monitor(hMonitor);
    struct reg *r = m < 0 ? NULL : find_register(m, code);
    if (!r)
        return 0;
    r->current = value;
    return 1;
}

int32_t GetCapabilitiesStringLength(void *hMonitor, uint32_t *length)
{
    int m = physical_monitor(hMonitor);
    if (m < 0 || !df.monitor[m].caps[0])
        return 0;
    *length = (uint32_t)strlen(df.monitor[m].caps) + 1;
    return 1;
}

int32_t CapabilitiesRequestAndCapabilitiesReply(void *hMonitor, char *capabilities, uint32_t length)
{
    int m = physical_monitor(hMonitor);
    if (m < 0 || !df.monitor[m].caps[0] || length <= strlen(df.monitor[m].caps))
        return 0;
    strcpy(capabilities, df.monitor[m].caps);
    return 1;
}
