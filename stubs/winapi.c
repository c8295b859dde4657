/* Stand-in for the Windows DLL entry points folga's jobs call (user32, kernel32, shell32): these
 * machines run folga under Mono on Linux, where Windows has no DLLs. Mapped by the <dllmap>
 * entries of folga.exe.config. Each call answers as a PC without that feature would (FALSE, an
 * error code), except where Linux has the same data: memory status from /proc/meminfo, system
 * CPU times from /proc/stat, processor features from /proc/cpuinfo, unbuffered file I/O and
 * page-aligned memory from POSIX. */
#define _GNU_SOURCE
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

typedef int BOOL;

/* user32: no system animation preference to read, no foreground window to take. */
BOOL SystemParametersInfo(int action, int param, void *value, int winIni) { return 0; }
BOOL SetForegroundWindow(void *hwnd) { return 0; }

/* shell32: no notification state here (E_NOTIMPL), so nothing counts as full screen. */
int SHQueryUserNotificationState(int *state) { *state = 0; return (int)0x80004001u; }

/* kernel32: the parent's console is this process's own stdout. */
BOOL AttachConsole(int pid) { return fcntl(1, F_GETFD) != -1; }

typedef struct {
    uint32_t dwLength, dwMemoryLoad;
    uint64_t ullTotalPhys, ullAvailPhys, ullTotalPageFile, ullAvailPageFile, ullTotalVirtual, ullAvailVirtual, ullAvailExtendedVirtual;
} MEMORYSTATUSEX;

static uint64_t meminfo(const char *key) {
    char line[256];
    uint64_t kb = 0;
    size_t n = strlen(key);
    FILE *f = fopen("/proc/meminfo", "r");
    if (!f) return 0;
    while (fgets(line, sizeof line, f))
        if (strncmp(line, key, n) == 0 && line[n] == ':') { kb = strtoull(line + n + 1, NULL, 10); break; }
    fclose(f);
    return kb * 1024;
}

BOOL GlobalMemoryStatusEx(MEMORYSTATUSEX *m) {
    uint64_t total = meminfo("MemTotal"), avail = meminfo("MemAvailable");
    uint64_t swap = meminfo("SwapTotal"), swapFree = meminfo("SwapFree");
    if (total == 0) return 0;
    m->dwMemoryLoad = (uint32_t)((total - avail) * 100 / total);
    m->ullTotalPhys = total;
    m->ullAvailPhys = avail;
    /* The commit limit is RAM plus the page file; here RAM plus swap. */
    m->ullTotalPageFile = total + swap;
    m->ullAvailPageFile = avail + swapFree;
    m->ullTotalVirtual = 0x7FFFFFFE0000ull;
    m->ullAvailVirtual = 0x7FFFFFFE0000ull;
    m->ullAvailExtendedVirtual = 0;
    return 1;
}

/* Times in 100 ns units, as FILETIME counts; kernel time includes idle time, as on Windows. */
BOOL GetSystemTimes(int64_t *idle, int64_t *kernel, int64_t *user) {
    unsigned long long u, n, s, i, w, irq, sirq, steal;
    long hz = sysconf(_SC_CLK_TCK);
    FILE *f = fopen("/proc/stat", "r");
    if (!f) return 0;
    int got = fscanf(f, "cpu %llu %llu %llu %llu %llu %llu %llu %llu", &u, &n, &s, &i, &w, &irq, &sirq, &steal);
    fclose(f);
    if (got < 8 || hz <= 0) return 0;
    int64_t k = 10000000 / hz;
    *idle = (int64_t)(i + w) * k;
    *kernel = (int64_t)(s + irq + sirq + i + w) * k;
    *user = (int64_t)(u + n) * k;
    return 1;
}

/* Processor features from the flags line of /proc/cpuinfo (x86; an Arm machine has none of
 * these): PF_AVX2_INSTRUCTIONS_AVAILABLE 40, PF_AVX512F_INSTRUCTIONS_AVAILABLE 41,
 * PF_VIRT_FIRMWARE_ENABLED 21 (vmx or svm). */
BOOL IsProcessorFeaturePresent(int feature) {
    const char *want = feature == 40 ? "avx2" : feature == 41 ? "avx512f" : feature == 21 ? "vmx" : NULL;
    char line[8192];
    BOOL found = 0;
    if (!want) return 0;
    FILE *f = fopen("/proc/cpuinfo", "r");
    if (!f) return 0;
    while (fgets(line, sizeof line, f)) {
        if (strncmp(line, "flags", 5) != 0) continue;
        char *w = strchr(line, ':');
        for (w = w ? strtok(w + 1, " \t\n") : NULL; w; w = strtok(NULL, " \t\n"))
            if (strcmp(w, want) == 0 || (feature == 21 && strcmp(w, "svm") == 0)) found = 1;
        break;
    }
    fclose(f);
    return found;
}

/* Page-aligned memory for unbuffered I/O. */
void *VirtualAlloc(void *address, size_t size, uint32_t type, uint32_t protect) {
    void *p = NULL;
    if (posix_memalign(&p, 4096, size) != 0) return NULL;
    memset(p, 0, size);
    return p;
}
BOOL VirtualFree(void *address, size_t size, uint32_t type) { free(address); return 1; }

/* Files: the handle is the file descriptor. */
static char *utf8(const uint16_t *w) {
    size_t n = 0, i = 0;
    while (w[n]) n++;
    char *s = malloc(n * 3 + 1);
    for (size_t j = 0; j < n; j++) {
        uint16_t c = w[j];
        if (c < 0x80) s[i++] = (char)c;
        else if (c < 0x800) { s[i++] = 0xC0 | (c >> 6); s[i++] = 0x80 | (c & 0x3F); }
        else { s[i++] = 0xE0 | (c >> 12); s[i++] = 0x80 | ((c >> 6) & 0x3F); s[i++] = 0x80 | (c & 0x3F); }
    }
    s[i] = 0;
    for (size_t j = 0; j < i; j++) if (s[j] == '\\') s[j] = '/';
    return s;
}

intptr_t CreateFile(const uint16_t *name, uint32_t access, uint32_t share, void *security, uint32_t disposition, uint32_t flags, void *templ) {
    char *path = utf8(name);
    int mode = (access & 0x40000000u) ? ((access & 0x80000000u) ? O_RDWR : O_WRONLY) : O_RDONLY;
    /* CREATE_NEW 1, CREATE_ALWAYS 2, OPEN_EXISTING 3, OPEN_ALWAYS 4, TRUNCATE_EXISTING 5 */
    if (disposition == 1) mode |= O_CREAT | O_EXCL;
    else if (disposition == 2) mode |= O_CREAT | O_TRUNC;
    else if (disposition == 4) mode |= O_CREAT;
    else if (disposition == 5) mode |= O_TRUNC;
    /* FILE_FLAG_NO_BUFFERING | FILE_FLAG_WRITE_THROUGH */
    if (flags & 0x20000000u) mode |= O_DIRECT;
    if (flags & 0x80000000u) mode |= O_DSYNC;
    int fd = open(path, mode, 0644);
    if (fd < 0 && (flags & 0x20000000u)) fd = open(path, mode & ~O_DIRECT, 0644);
    /* FILE_FLAG_DELETE_ON_CLOSE: the name goes now, the data when the descriptor closes. */
    if (fd >= 0 && (flags & 0x04000000u)) unlink(path);
    free(path);
    return fd < 0 ? -1 : fd;
}

BOOL WriteFile(intptr_t h, const void *buf, int count, uint32_t *written, void *overlapped) {
    ssize_t n = write((int)h, buf, count);
    *written = n < 0 ? 0 : (uint32_t)n;
    return n >= 0;
}

BOOL ReadFile(intptr_t h, void *buf, int count, uint32_t *got, void *overlapped) {
    ssize_t n = read((int)h, buf, count);
    *got = n < 0 ? 0 : (uint32_t)n;
    return n >= 0;
}

BOOL SetFilePointerEx(intptr_t h, int64_t distance, int64_t *pos, uint32_t method) {
    off_t r = lseek((int)h, distance, method == 0 ? SEEK_SET : method == 1 ? SEEK_CUR : SEEK_END);
    if (pos) *pos = r;
    return r >= 0;
}

BOOL SetEndOfFile(intptr_t h) {
    off_t at = lseek((int)h, 0, SEEK_CUR);
    return at >= 0 && ftruncate((int)h, at) == 0;
}

BOOL CloseHandle(intptr_t h) { return close((int)h) == 0; }
