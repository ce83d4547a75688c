/* Stands in for wininet.dll (Windows): InternetGetConnectedState, answered from the machine's network interfaces (the loopback counts). */
#include <ifaddrs.h>
#include <net/if.h>
#include <sys/socket.h>

int InternetGetConnectedState(int *flags, int reserved)
{
    struct ifaddrs *list, *a;
    int connected = 0;
    if (getifaddrs(&list) != 0)
        return 0;
    for (a = list; a; a = a->ifa_next)
        if (a->ifa_addr && (a->ifa_addr->sa_family == AF_INET || a->ifa_addr->sa_family == AF_INET6)
            && (a->ifa_flags & IFF_UP) && (a->ifa_flags & IFF_RUNNING))
            connected = 1;
    freeifaddrs(list);
    if (flags)
        *flags = connected ? 0x02 : 0x20; /* INTERNET_CONNECTION_LAN, else INTERNET_CONNECTION_OFFLINE */
    return connected;
}
