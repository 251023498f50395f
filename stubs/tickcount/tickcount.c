/* Stand-in for kernel32's GetTickCount, which Mono on Linux does not have: the milliseconds of a
   monotonic clock as a 32-bit value that wraps after about 49.7 days, as the Windows call does.
   Mapped to "Kernel32.dll" by the dllmap of WELNOLIO.exe.config. */
#include <stdint.h>
#include <time.h>

uint32_t GetTickCount(void)
{
	struct timespec ts;
	clock_gettime(CLOCK_MONOTONIC, &ts);
	return (uint32_t)((uint64_t)ts.tv_sec * 1000u + (uint64_t)ts.tv_nsec / 1000000u);
}
