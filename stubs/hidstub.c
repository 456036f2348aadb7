/*
 * Stand-in for Windows' hid.dll, setupapi.dll and the kernel32 and user32 calls that
 * USBHidComponent makes, and for the logger itself, so that the library runs under Mono on Linux.
 * ELUSBRTUSBLib.dll.config maps those DLLs to this library.
 *
 * A plugged device is a FIFO in the folder named by HIDSTUB_DEVICE_DIR; its full path is the
 * device path. Each REPORT_LENGTH bytes written into it are one input report, byte 0 its type.
 * Plug = create the FIFO, unplug = delete it.
 */
#include <dirent.h>
#include <limits.h>
#include <poll.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/inotify.h>
#include <sys/stat.h>
#include <unistd.h>
#include <mono/metadata/appdomain.h>
#include <mono/metadata/assembly.h>
#include <mono/metadata/class.h>
#include <mono/metadata/object.h>
#include <mono/metadata/threads.h>

#define REPORT_LENGTH 3
#define INVALID_HANDLE_VALUE ((intptr_t)-1)
#define WM_DEVICECHANGE 0x0219
#define DEVICE_ARRIVAL 0x8000
#define DEVICE_REMOVECOMPLETE 0x8004
#define MAX_OPEN 64

/* Exported by Mono but not in its headers. A P/Invoke runs in the runtime's GC-safe mode, where
 * the collector neither waits for the thread nor scans this frame; calls that hold managed objects
 * run between these two, in GC-unsafe mode. */
void *mono_threads_enter_gc_unsafe_region(void **stackdata);
void mono_threads_exit_gc_unsafe_region(void *cookie, void **stackdata);

typedef struct { uint32_t data1; uint16_t data2, data3; uint8_t data4[8]; } GUID;

#pragma pack(push, 1)
typedef struct { int32_t cbSize; GUID InterfaceClassGuid; int32_t flags, Reserved; } SP_DEVICE_INTERFACE_DATA;
typedef struct { int16_t Usage, UsagePage, InputReportByteLength, OutputReportByteLength, rest[28]; } HIDP_CAPS;
#pragma pack(pop)

/* The interfaces seen by one SetupDiGetClassDevs call. */
typedef struct { int count; char **paths; } DeviceSet;

/* One RegisterDeviceNotification: a thread watching the device folder for hWnd. It is kept after
 * UnregisterDeviceNotification, so that a second call finds it stopped. */
typedef struct { intptr_t hwnd; MonoDomain *domain; int inotify, stop[2], stopped; } Watch;

static struct { intptr_t handle; uint32_t gchandle; } open_files[MAX_OPEN];
static pthread_mutex_t open_lock = PTHREAD_MUTEX_INITIALIZER;

static const char *device_dir(void)
{
    const char *dir = getenv("HIDSTUB_DEVICE_DIR");
    return dir ? dir : "";
}

static MonoObject *invoke(MonoClass *klass, const char *name, int params, void *obj, void **args)
{
    MonoObject *exc = NULL;
    MonoObject *result = mono_runtime_invoke(mono_class_get_method_from_name(klass, name, params), obj, args, &exc);
    return exc ? NULL : result;
}

void HidD_GetHidGuid(GUID *guid)
{
    static const GUID hid = { 0x4D1E55B2, 0xF16F, 0x11CF, { 0x88, 0xCB, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30 } };
    *guid = hid;
}

int HidD_GetPreparsedData(intptr_t file, void **data)
{
    *data = malloc(1);
    return 1;
}

int HidP_GetCaps(void *data, HIDP_CAPS *caps)
{
    memset(caps, 0, sizeof *caps);
    caps->InputReportByteLength = REPORT_LENGTH;
    return 0x00110000; /* HIDP_STATUS_SUCCESS */
}

int HidD_FreePreparsedData(void **data)
{
    free(*data);
    *data = NULL;
    return 1;
}

/* Lists the FIFOs in the device folder; a missing folder gives an empty list. */
DeviceSet *SetupDiGetClassDevs(GUID *guid, const char *enumerator, intptr_t parent, uint32_t flags)
{
    DeviceSet *set = calloc(1, sizeof *set);
    DIR *dir = opendir(device_dir());
    struct dirent *entry;
    struct stat st;
    char path[PATH_MAX];
    while (dir && (entry = readdir(dir)) != NULL) {
        snprintf(path, sizeof path, "%s/%s", device_dir(), entry->d_name);
        if (stat(path, &st) == 0 && S_ISFIFO(st.st_mode)) {
            set->paths = realloc(set->paths, (set->count + 1) * sizeof *set->paths);
            set->paths[set->count++] = strdup(path);
        }
    }
    if (dir)
        closedir(dir);
    return set;
}

int SetupDiEnumDeviceInterfaces(DeviceSet *set, uint32_t info, GUID *guid, uint32_t index, SP_DEVICE_INTERFACE_DATA *data)
{
    if ((int)index >= set->count)
        return 0;
    data->InterfaceClassGuid = *guid;
    data->flags = 1; /* SPINT_ACTIVE */
    data->Reserved = (int32_t)index;
    return 1;
}

/* Without a buffer large enough, or with a size field other than the header's size (a DWORD and
 * one character: 8 bytes in a 64-bit process, 5 in a 32-bit one), fails and sets the required size;
 * else fills DevicePath after the four-byte size field. */
int SetupDiGetDeviceInterfaceDetail(DeviceSet *set, SP_DEVICE_INTERFACE_DATA *data, char *detail, uint32_t size, uint32_t *required, void *info)
{
    const char *path = set->paths[data->Reserved];
    uint32_t need = 4 + (uint32_t)strlen(path) + 1;
    if (required)
        *required = need;
    if (!detail || size < need || *(int32_t *)detail != (sizeof(void *) == 8 ? 8 : 5))
        return 0;
    strcpy(detail + 4, path);
    return 1;
}

int SetupDiDestroyDeviceInfoList(DeviceSet *set)
{
    for (int i = 0; i < set->count; i++)
        free(set->paths[i]);
    free(set->paths);
    free(set);
    return 1;
}

/* Opens the device through Mono's own File.Open, whose handle Mono's FileStream accepts; the
 * FileStream is kept alive until CloseHandle. */
intptr_t CreateFile(const char *name, uint32_t desired_access, uint32_t share, void *security, uint32_t creation, uint32_t attributes, intptr_t template_file)
{
    void *stackdata, *cookie = mono_threads_enter_gc_unsafe_region(&stackdata);
    intptr_t handle = INVALID_HANDLE_VALUE;
    MonoClass *file = mono_class_from_name(mono_get_corlib(), "System.IO", "File");
    int32_t mode = 3, file_access = 3, file_share = 3; /* Open, ReadWrite, ReadWrite */
    void *args[] = { mono_string_new(mono_domain_get(), name), &mode, &file_access, &file_share };
    MonoObject *stream = invoke(file, "Open", 4, NULL, args); /* NULL when File.Open throws */
    if (stream) {
        MonoObject *safe = invoke(mono_class_from_name(mono_get_corlib(), "System.IO", "FileStream"), "get_SafeFileHandle", 0, stream, NULL);
        MonoObject *raw = invoke(mono_class_from_name(mono_get_corlib(), "System.Runtime.InteropServices", "SafeHandle"), "DangerousGetHandle", 0, safe, NULL);
        handle = *(intptr_t *)mono_object_unbox(raw);
        pthread_mutex_lock(&open_lock);
        for (int i = 0; i < MAX_OPEN; i++) {
            if (open_files[i].gchandle == 0) {
                open_files[i].handle = handle;
                open_files[i].gchandle = mono_gchandle_new(stream, 0);
                break;
            }
        }
        pthread_mutex_unlock(&open_lock);
    }
    mono_threads_exit_gc_unsafe_region(cookie, &stackdata);
    return handle;
}

int CloseHandle(intptr_t handle)
{
    uint32_t gchandle = 0;
    pthread_mutex_lock(&open_lock);
    for (int i = 0; i < MAX_OPEN && !gchandle; i++) {
        if (open_files[i].gchandle && open_files[i].handle == handle) {
            gchandle = open_files[i].gchandle;
            open_files[i].gchandle = 0;
        }
    }
    pthread_mutex_unlock(&open_lock);
    if (!gchandle)
        return 0;
    void *stackdata, *cookie = mono_threads_enter_gc_unsafe_region(&stackdata);
    invoke(mono_class_from_name(mono_get_corlib(), "System.IO", "Stream"), "Close", 0, mono_gchandle_get_target(gchandle), NULL);
    mono_gchandle_free(gchandle);
    mono_threads_exit_gc_unsafe_region(cookie, &stackdata);
    return 1;
}

/* Delivers WM_DEVICECHANGE for every change in the device folder through Windows Forms' own
 * XplatUI.SendMessage, which hands it to the window's thread. The thread joins the runtime only
 * while it delivers, so that it never holds up the garbage collector while it waits. */
static void *watch_devices(void *arg)
{
    Watch *watch = arg;
    char events[4096] __attribute__((aligned(8)));
    struct pollfd fds[] = { { watch->inotify, POLLIN, 0 }, { watch->stop[0], POLLIN, 0 } };
    for (;;) {
        fds[0].revents = fds[1].revents = 0;
        if (poll(fds, 2, -1) < 0)
            continue;
        if (fds[1].revents & POLLIN)
            break;
        ssize_t length = read(watch->inotify, events, sizeof events);
        MonoThread *thread = mono_thread_attach(watch->domain);
        MonoAssemblyName *name = mono_assembly_name_new("System.Windows.Forms");
        MonoClass *xplatui = mono_class_from_name(mono_assembly_get_image(mono_assembly_loaded(name)), "System.Windows.Forms", "XplatUI");
        mono_assembly_name_free(name);
        for (char *p = events; p < events + length; p += sizeof(struct inotify_event) + ((struct inotify_event *)p)->len) {
            uint32_t mask = ((struct inotify_event *)p)->mask;
            int32_t msg = WM_DEVICECHANGE;
            intptr_t wparam = (mask & (IN_CREATE | IN_MOVED_TO)) ? DEVICE_ARRIVAL : DEVICE_REMOVECOMPLETE, lparam = 0;
            void *args[] = { &watch->hwnd, &msg, &wparam, &lparam };
            invoke(xplatui, "SendMessage", 4, NULL, args);
        }
        mono_thread_detach(thread);
    }
    close(watch->inotify);
    close(watch->stop[0]);
    close(watch->stop[1]);
    return NULL;
}

Watch *RegisterDeviceNotification(intptr_t hwnd, void *filter, int flags)
{
    Watch *watch = calloc(1, sizeof *watch);
    pthread_t thread;
    watch->hwnd = hwnd;
    watch->domain = mono_domain_get();
    watch->inotify = inotify_init1(IN_CLOEXEC);
    if (inotify_add_watch(watch->inotify, device_dir(), IN_CREATE | IN_DELETE | IN_MOVED_TO | IN_MOVED_FROM) < 0 || pipe(watch->stop) != 0) {
        close(watch->inotify);
        free(watch);
        return NULL;
    }
    pthread_create(&thread, NULL, watch_devices, watch);
    pthread_detach(thread);
    return watch;
}

int UnregisterDeviceNotification(Watch *watch)
{
    if (!watch || watch->stopped)
        return 0;
    watch->stopped = 1;
    return write(watch->stop[1], "", 1) == 1;
}
