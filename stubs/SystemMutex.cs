// Stands in for the session-wide named mutex of Win32 (CreateMutex) behind System.Threading.Mutex: Mono keeps a named
// mutex inside its process, so a second start of the program would not see the first. Here the name (per X display,
// as a Windows session) is a file in the temp folder locked with flock(); the system drops the lock when the process ends.
using System;
using System.IO;
using System.Runtime.InteropServices;

internal partial class Module1
{
	[DllImport("libc", EntryPoint = "open")]
	private static extern int libcOpen(string path, int flags, int mode);

	[DllImport("libc", EntryPoint = "flock")]
	private static extern int libcFlock(int fd, int operation);

	// True when no other process holds the name; this process then holds it until it ends
	internal static bool TakeSystemMutexName(string name)
	{
		string session = (Environment.GetEnvironmentVariable("DISPLAY") ?? "") + " " + name;
		string path = Path.Combine(Path.GetTempPath(), "Capture-mutex-" + session.Replace('/', '_') + ".lock");
		int fd = libcOpen(path, 0x42 /* O_RDWR | O_CREAT */, 438 /* 0666 */);
		// Win32 lets a second process open an existing mutex name. A second open of this file also
		// succeeds, and only the flock() call fails for it.
		return fd < 0 || libcFlock(fd, 6 /* LOCK_EX | LOCK_NB */) == 0;
	}
}
