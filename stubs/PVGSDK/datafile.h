/* Shared by the native stand-ins here: the path of a stand-in's data file, the file named by the
 * environment variable env if set, else the file called name beside the library holding self. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static void data_path(char *path, size_t size, const char *env, const char *name, void *self)
{
    const char *set = getenv(env);
    Dl_info info;
    if (set) { snprintf(path, size, "%s", set); return; }
    dladdr(self, &info);
    snprintf(path, size, "%s", info.dli_fname);
    char *slash = strrchr(path, '/');
    snprintf(slash ? slash + 1 : path, size - (size_t)(slash ? slash + 1 - path : 0), "%s", name);
}
