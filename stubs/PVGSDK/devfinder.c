/*
 * Stand-in for DevFinder.dll (011 DevFinder, used by MDeviceAssist to search the LAN for servers).
 * The real library multicasts a query and collects the devices that answer; this plain one "finds"
 * the devices listed in devfinder.txt beside the library (or the file named by DEVFINDER_DATA), one
 * "type|ip|port" a line, type as 011's DeviceTypes (0 all, 1 PVG, 2 VS800, 3 MD). A search for a
 * type reports each listed device of that type (all of them for 0) to the callback. Only the
 * functions 011 declares are exported, under the entry-point names it declares.
 */
#include "datafile.h"

#define ERR_NOT_INIT -20003
#define ERR_PARAM -20008

typedef void (*SearchFn)(const char *ip, int port, int devType, int context);

static int initialized;

int NETPOSA_DF_Init(const char *multiIp, int serverPort, int devType) { initialized = 1; return 0; }
int NETPOSA_DF_Fini(void) { initialized = 0; return 0; }
int NETPOSA_DF_SetAsServer(const char *ip) { return initialized ? 0 : ERR_NOT_INIT; }

int NETPOSA_DF_SearchNetServer(int devType, SearchFn fn, int context)
{
    char path[1024], line[256], ip[64];
    int type, port, found = 0;
    if (!initialized) return ERR_NOT_INIT;
    if (!fn) return ERR_PARAM;
    data_path(path, sizeof path, "DEVFINDER_DATA", "devfinder.txt", (void *)NETPOSA_DF_SearchNetServer);
    FILE *f = fopen(path, "r");
    if (!f) return 0;
    while (fgets(line, sizeof line, f))
        if (line[0] != '#' && sscanf(line, "%d|%63[^|]|%d", &type, ip, &port) == 3 && (devType == 0 || devType == type)) {
            fn(ip, port, type, context);
            found++;
        }
    fclose(f);
    return found;
}
