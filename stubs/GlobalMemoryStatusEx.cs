// Stand-in for the Win32 kernel32.dll function GlobalMemoryStatusEx and its MEMORYSTATUSEX struct (only the leading
// fields up to the available physical memory), which the RAM recorder uses to size its buffers. It does not exist on
// this host; the physical memory figures come from Mono's performance counters.
using System.Diagnostics;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct MEMORYSTATUSEX
{
	public uint dwLength;
	public uint dwMemoryLoad;
	public ulong ullTotalPhys;
	public ulong ullAvailPhys;
}

internal partial class Module1
{
	internal static unsafe int GlobalMemoryStatusEx(MEMORYSTATUSEX* buffer)
	{
		using (PerformanceCounter total = new PerformanceCounter("Mono Memory", "Total Physical Memory"))
		using (PerformanceCounter avail = new PerformanceCounter("Mono Memory", "Available Physical Memory"))
		{
			buffer->ullTotalPhys = (ulong)total.RawValue;
			buffer->ullAvailPhys = (ulong)avail.RawValue;
		}
		return 1;
	}
}
