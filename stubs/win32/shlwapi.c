/* Stand-in for shlwapi.dll off Windows: SHLoadIndirectString only (strings are UTF-16, CharSet.Unicode).
 * "@{...}" strings resolve from the lines "indirect <source string> <resolved text to end of line>" of the
 * description file named by WIN32_STUB_FILE (UTF-8; lines of other kinds are ignored); any other string is
 * returned unchanged. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t WCHAR;
#define S_OK 0
#define E_NOT_FOUND ((int32_t)0x80070490)           /* HRESULT_FROM_WIN32(ERROR_NOT_FOUND) */
#define E_INSUFFICIENT_BUFFER ((int32_t)0x8007007A) /* HRESULT_FROM_WIN32(ERROR_INSUFFICIENT_BUFFER) */
#define E_INVALIDARG ((int32_t)0x80070057)

/* UTF-8 to UTF-16 with terminator; the length, or -1 when it does not fit into cap chars */
static int to_utf16(const char *s, WCHAR *out, int cap)
{
    const unsigned char *p = (const unsigned char *)s;
    int n = 0;
    while (*p) {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        c &= more == 3 ? 0x07 : more == 2 ? 0x0F : more == 1 ? 0x1F : 0x7F;
        for (; more > 0 && (*p & 0xC0) == 0x80; more--)
            c = (c << 6) | (*p++ & 0x3F);
        if (n + (c >= 0x10000 ? 2 : 1) >= cap)
            return -1;
        if (c >= 0x10000) {
            c -= 0x10000;
            out[n++] = (WCHAR)(0xD800 | (c >> 10));
            out[n++] = (WCHAR)(0xDC00 | (c & 0x3FF));
        } else {
            out[n++] = (WCHAR)c;
        }
    }
    out[n] = 0;
    return n;
}

static int same(const WCHAR *a, const WCHAR *b)
{
    while (*a && *a == *b) { a++; b++; }
    return *a == *b;
}

int32_t SHLoadIndirectString(const WCHAR *pszSource, WCHAR *pszOutBuf, int32_t cchOutBuf, void **ppvReserved)
{
    (void)ppvReserved;
    if (!pszSource || !pszOutBuf)
        return E_INVALIDARG;
    if (pszSource[0] != '@' || pszSource[1] != '{') {
        int32_t n = 0;
        while (pszSource[n]) n++;
        if (n >= cchOutBuf)
            return E_INSUFFICIENT_BUFFER;
        memcpy(pszOutBuf, pszSource, (n + 1) * sizeof(WCHAR));
        return S_OK;
    }
    const char *path = getenv("WIN32_STUB_FILE");
    FILE *f = path ? fopen(path, "r") : NULL;
    if (!f)
        return E_NOT_FOUND;
    int32_t hr = E_NOT_FOUND;
    char *line = NULL;
    size_t size = 0;
    while (hr == E_NOT_FOUND && getline(&line, &size, f) != -1) {
        line[strcspn(line, "\r\n")] = 0;
        char *p = line + strspn(line, " \t");
        size_t len = strcspn(p, " \t");
        if (len != 8 || strncmp(p, "indirect", 8) != 0)
            continue;
        char *source = p + len + strspn(p + len, " \t");
        len = strcspn(source, " \t");
        char *text = source + len + strspn(source + len, " \t");
        source[len] = 0;
        WCHAR *key = malloc((strlen(source) + 1) * sizeof(WCHAR));
        if (to_utf16(source, key, (int)strlen(source) + 1) >= 0 && same(key, pszSource))
            hr = to_utf16(text, pszOutBuf, cchOutBuf) >= 0 ? S_OK : E_INSUFFICIENT_BUFFER;
        free(key);
    }
    free(line);
    fclose(f);
    return hr;
}
