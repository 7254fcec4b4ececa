/* Stand-in for Windows' wininet.dll: InternetGetConnectedState only, answered from the machine's
   network interfaces. Mono finds libwininet.so beside the program for DllImport("wininet.dll"). */
#include <stddef.h>
#include <ifaddrs.h>
#include <net/if.h>
#include <sys/socket.h>

#define INTERNET_CONNECTION_LAN 0x02

int InternetGetConnectedState(int *description, int reserved)
{
	struct ifaddrs *list, *ifa;
	int connected = 0;
	(void)reserved;
	*description = 0;
	if (getifaddrs(&list) != 0)
		return 0;
	for (ifa = list; ifa != NULL; ifa = ifa->ifa_next) {
		if (ifa->ifa_addr == NULL || (ifa->ifa_flags & IFF_LOOPBACK))
			continue;
		if ((ifa->ifa_flags & IFF_UP) && (ifa->ifa_flags & IFF_RUNNING)
			&& (ifa->ifa_addr->sa_family == AF_INET || ifa->ifa_addr->sa_family == AF_INET6))
			connected = 1;
	}
	freeifaddrs(list);
	if (connected)
		*description = INTERNET_CONNECTION_LAN;
	return connected;
}
