/* Stand-in for user32.dll off Windows: the display device, monitor, display settings and display configuration
 * functions of DisplayHandler (009), answered from the description file named by WIN32_STUB_FILE (see displayfile.h).
 * An HMONITOR is the adapter's index + 1 for every adapter attached to the desktop. Strings are UTF-16. */
#include "displayfile.h"

typedef struct { int32_t left, top, right, bottom; } RECT;
typedef struct { int32_t cb; WCHAR DeviceName[32], DeviceString[128]; uint32_t StateFlags; WCHAR DeviceID[128], DeviceKey[128]; } DISPLAY_DEVICEW;
typedef struct { uint32_t cbSize; RECT rcMonitor, rcWork; uint32_t dwFlags; WCHAR szDevice[32]; } MONITORINFOEXW;
typedef struct {
    WCHAR dmDeviceName[32];
    uint16_t dmSpecVersion, dmDriverVersion, dmSize, dmDriverExtra;
    uint32_t dmFields;
    int32_t dmPositionX, dmPositionY;
    uint32_t dmDisplayOrientation, dmDisplayFixedOutput;
    int16_t dmColor, dmDuplex, dmYResolution, dmTTOption, dmCollate;
    WCHAR dmFormName[32];
    uint16_t dmLogPixels;
    uint32_t dmBitsPerPel, dmPelsWidth, dmPelsHeight, dmDisplayFlags, dmDisplayFrequency, rest[8];
} DEVMODEW;
typedef struct { uint32_t LowPart; int32_t HighPart; } LUID;
typedef struct {
    struct { LUID adapterId; uint32_t id, modeInfoIdx, statusFlags; } sourceInfo;
    struct { LUID adapterId; uint32_t id, modeInfoIdx, outputTechnology, rotation, scaling, refreshNumerator, refreshDenominator, scanLineOrdering; int32_t targetAvailable; uint32_t statusFlags; } targetInfo;
    uint32_t flags;
} DISPLAYCONFIG_PATH_INFO;
typedef struct { uint32_t type, size; LUID adapterId; uint32_t id; } DISPLAYCONFIG_DEVICE_INFO_HEADER;
typedef struct { DISPLAYCONFIG_DEVICE_INFO_HEADER header; WCHAR viewGdiDeviceName[32]; } DISPLAYCONFIG_SOURCE_DEVICE_NAME;
typedef struct {
    DISPLAYCONFIG_DEVICE_INFO_HEADER header;
    uint32_t flags, outputTechnology;
    uint16_t edidManufactureId, edidProductCodeId;
    uint32_t connectorInstance;
    WCHAR monitorFriendlyDeviceName[64], monitorDevicePath[128];
} DISPLAYCONFIG_TARGET_DEVICE_NAME;
typedef int32_t (*MONITORENUMPROC)(void *, void *, RECT *, intptr_t);

#define ERROR_SUCCESS 0
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ENUM_CURRENT_SETTINGS ((uint32_t)-1)

/* Adapters (lpDevice NULL) or the monitors of the adapter named lpDevice. */
int32_t EnumDisplayDevicesW(const WCHAR *lpDevice, uint32_t iDevNum, DISPLAY_DEVICEW *dd, uint32_t dwFlags)
{
    (void)dwFlags;
    char name[64], text[96];
    df_load();
    if (!lpDevice) {
        if (iDevNum >= (uint32_t)df.adapters)
            return 0;
        struct adapter *a = &df.adapter[iDevNum];
        df_widen(a->name, dd->DeviceName, 32);
        df_widen(a->string, dd->DeviceString, 128);
        dd->StateFlags = a->flags;
        dd->DeviceID[0] = dd->DeviceKey[0] = 0;
        return 1;
    }
    df_narrow(lpDevice, name, sizeof name);
    for (int i = 0; i < df.monitors; i++) {
        struct monitor *m = &df.monitor[i];
        if (m->number != (int)iDevNum || strcmp(df.adapter[m->adapter].name, name) != 0)
            continue;
        snprintf(text, sizeof text, "%s\\Monitor%d", name, m->number);
        df_widen(text, dd->DeviceName, 32);
        df_widen(m->string, dd->DeviceString, 128);
        dd->StateFlags = m->flags;
        df_widen(m->id, dd->DeviceID, 128);
        dd->DeviceKey[0] = 0;
        return 1;
    }
    return 0;
}

int32_t EnumDisplayMonitors(void *hdc, const RECT *lprcClip, MONITORENUMPROC lpfnEnum, intptr_t dwData)
{
    (void)hdc;
    (void)lprcClip;
    df_load();
    int count = df.adapters;
    for (int i = 0; i < count; i++) {
        RECT rect = { 0, 0, 0, 0 };
        if ((df.adapter[i].flags & 1) && !lpfnEnum((void *)(intptr_t)(i + 1), NULL, &rect, dwData))
            break;
    }
    return 1;
}

int32_t GetMonitorInfoW(void *hMonitor, MONITORINFOEXW *lpmi)
{
    intptr_t i = (intptr_t)hMonitor - 1;
    df_load();
    if (i < 0 || i >= df.adapters)
        return 0;
    lpmi->dwFlags = (df.adapter[i].flags & 4) ? 1 : 0;
    df_widen(df.adapter[i].name, lpmi->szDevice, 32);
    return 1;
}

/* iModeNum ENUM_CURRENT_SETTINGS: the "current" line of the adapter; otherwise its iModeNum-th "mode" line. */
int32_t EnumDisplaySettingsW(const WCHAR *lpszDeviceName, uint32_t iModeNum, DEVMODEW *dm)
{
    char name[64];
    uint32_t n = 0;
    df_load();
    df_narrow(lpszDeviceName, name, sizeof name);
    for (int i = 0; i < df.modes; i++) {
        struct mode *m = &df.mode[i];
        if (strcmp(df.adapter[m->adapter].name, name) != 0 || m->current != (iModeNum == ENUM_CURRENT_SETTINGS) ||
            (iModeNum != ENUM_CURRENT_SETTINGS && n++ != iModeNum))
            continue;
        dm->dmPelsWidth = m->width;
        dm->dmPelsHeight = m->height;
        dm->dmDisplayFrequency = m->frequency;
        dm->dmDisplayOrientation = m->orientation;
        dm->dmFields = 0x80 | 0x80000 | 0x100000 | 0x400000; /* orientation, width, height, frequency */
        return 1;
    }
    return 0;
}

/* One active path per monitor of an adapter attached to the desktop; no mode entries. */
static uint32_t path_count(void)
{
    uint32_t n = 0;
    for (int i = 0; i < df.monitors; i++)
        n += df.adapter[df.monitor[i].adapter].flags & 1;
    return n;
}

int32_t GetDisplayConfigBufferSizes(uint32_t flags, uint32_t *numPaths, uint32_t *numModes)
{
    (void)flags;
    df_load();
    *numPaths = path_count();
    *numModes = 0;
    return ERROR_SUCCESS;
}

int32_t QueryDisplayConfig(uint32_t flags, uint32_t *numPaths, DISPLAYCONFIG_PATH_INFO *paths, uint32_t *numModes,
                           void *modes, uint32_t *topologyId)
{
    (void)flags;
    (void)modes;
    df_load();
    if (*numPaths < path_count())
        return ERROR_INSUFFICIENT_BUFFER;
    uint32_t n = 0;
    for (int i = 0; i < df.monitors; i++) {
        struct monitor *m = &df.monitor[i];
        if (!(df.adapter[m->adapter].flags & 1))
            continue;
        memset(&paths[n], 0, sizeof paths[n]);
        paths[n].sourceInfo.id = (uint32_t)m->adapter;
        paths[n].targetInfo.id = (uint32_t)i;
        paths[n].targetInfo.outputTechnology = m->tech;
        paths[n].targetInfo.targetAvailable = 1;
        paths[n].flags = 1; /* DISPLAYCONFIG_PATH_ACTIVE */
        n++;
    }
    *numPaths = n;
    *numModes = 0;
    if (topologyId)
        *topologyId = df.topology;
    return ERROR_SUCCESS;
}

/* Source name: the adapter's device name; target name: the monitor's device string, technology and device id. */
int32_t DisplayConfigGetDeviceInfo(DISPLAYCONFIG_DEVICE_INFO_HEADER *header)
{
    df_load();
    if (header->type == 1 && header->id < (uint32_t)df.adapters) {
        df_widen(df.adapter[header->id].name, ((DISPLAYCONFIG_SOURCE_DEVICE_NAME *)header)->viewGdiDeviceName, 32);
        return ERROR_SUCCESS;
    }
    if (header->type == 2 && header->id < (uint32_t)df.monitors) {
        DISPLAYCONFIG_TARGET_DEVICE_NAME *target = (DISPLAYCONFIG_TARGET_DEVICE_NAME *)header;
        struct monitor *m = &df.monitor[header->id];
        target->outputTechnology = m->tech;
        df_widen(m->string, target->monitorFriendlyDeviceName, 64);
        df_widen(m->id, target->monitorDevicePath, 128);
        return ERROR_SUCCESS;
    }
    return ERROR_INVALID_PARAMETER;
}
