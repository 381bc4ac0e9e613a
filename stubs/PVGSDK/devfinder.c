/*
 * Stand-in for the LAN finders in .\MDSDK\: DevFinder.dll (011 DevFinder, MDeviceAssist.SearchDevice
 * finds platform servers with it) and MDFinder.dll (011 MDFinder, initialised at login by MServer,
 * MDeviceAssist.SearchDeviceMDN finds MD decoders with it); 011's dllmap loads both from this one
 * library. The real ones ask the LAN; this plain one "finds" the devices listed in devfinder.txt
 * beside the library (or the file named by DEVFINDER_DATA), one "type|ip|port" a line, type as 011's
 * DeviceTypes (1 PVG, 2 VS800, 3 MD). Only the functions 011 declares are exported, under the
 * entry-point names it declares.
 */
#include "datafile.h"

#define ERR_NOT_INIT -20003
#define ERR_PARAM -20008
#define TYPE_MD 3

typedef void (*SearchFn)(const char *ip, int port, int devType, int context);
typedef int (*DiscoverFn)(int param, const char *type, const char *ip, int port, const char *version);

static int devFinderReady, mdFinderReady;

/* Reports each listed device of the type wanted (any for 0) to one of the two callbacks. */
static int search(int wanted, SearchFn onSearch, DiscoverFn onDiscover, int context)
{
    char path[1024], line[256], ip[64];
    int type, port, found = 0;
    data_path(path, sizeof path, "DEVFINDER_DATA", "devfinder.txt", (void *)search);
    FILE *f = fopen(path, "r");
    if (!f) return 0;
    while (fgets(line, sizeof line, f))
        if (line[0] != '#' && sscanf(line, "%d|%63[^|]|%d", &type, ip, &port) == 3 && (wanted == 0 || wanted == type)) {
            if (onSearch) onSearch(ip, port, type, context);
            else onDiscover(context, "MD", ip, port, "stand-in");
            found++;
        }
    fclose(f);
    return found;
}

int JALNONOR_DF_Init(const char *multiIp, int serverPort, int devType) { devFinderReady = 1; return 0; }
int JALNONOR_DF_Fini(void) { devFinderReady = 0; return 0; }
int JALNONOR_DF_SetAsServer(const char *ip) { return devFinderReady ? 0 : ERR_NOT_INIT; }

int JALNONOR_DF_SearchNetServer(int devType, SearchFn fn, int context)
{
    if (!devFinderReady) return ERR_NOT_INIT;
    return fn ? search(devType, fn, NULL, context) : ERR_PARAM;
}

int MD_Init(void) { mdFinderReady = 1; return 0; }
int MD_UnInit(void) { mdFinderReady = 0; return 0; }

int MD_DiscoverDevice(DiscoverFn fn, int param)
{
    if (!mdFinderReady) return ERR_NOT_INIT;
    return fn ? search(TYPE_MD, NULL, fn, param) : ERR_PARAM;
}
