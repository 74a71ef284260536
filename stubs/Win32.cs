// Stand-in for the Win32 functions of user32.dll and kernel32.dll that the program calls (FindWindowA, ShowWindow,
// FlashWindow, MonitorFromWindow, GetSystemMetrics, PostMessageA, GetModuleHandleA, LoadIconA) and their handle types.
// They do not exist on this host; each does its work with WinForms means: the program's own open forms, Screen,
// Form.Close and the system icons. A window of another process cannot be found this way.
using System;
using System.Drawing;
using System.Windows.Forms;

public struct HWND__ { }
public struct HINSTANCE__ { }
public struct HMONITOR__ { }
public struct HICON__ { }

internal partial class Module1
{
	// A top-level window of this process with the title
	internal static unsafe HWND__* FindWindowA(long className, sbyte* windowName)
	{
		string title = new string(windowName);
		foreach (Form form in Application.OpenForms)
		{
			if (form.Text == title)
			{
				return (HWND__*)form.Handle.ToPointer();
			}
		}
		return null;
	}

	// 9 = restore
	internal static unsafe int ShowWindow(HWND__* window, int cmdShow)
	{
		Form form = Control.FromHandle(new IntPtr(window)) as Form;
		if (form == null)
		{
			return 0;
		}
		if (cmdShow == 9 && form.WindowState == FormWindowState.Minimized)
		{
			form.WindowState = FormWindowState.Normal;
		}
		form.Show();
		return 1;
	}

	internal static unsafe int FlashWindow(HWND__* window, int invert)
	{
		Form form = Control.FromHandle(new IntPtr(window)) as Form;
		if (form != null)
		{
			form.Activate();
		}
		return 0;
	}

	// The screen that shows most of the window, numbered from 1
	internal static unsafe HMONITOR__* MonitorFromWindow(HWND__* window, uint flags)
	{
		Screen screen = Screen.FromHandle(new IntPtr(window));
		return (HMONITOR__*)(Array.IndexOf(Screen.AllScreens, screen) + 1);
	}

	// 0 = width, 1 = height of the primary screen
	internal static int GetSystemMetrics(int index)
	{
		Rectangle bounds = Screen.PrimaryScreen.Bounds;
		return index == 0 ? bounds.Width : (index == 1 ? bounds.Height : 0);
	}

	// Only WM_CLOSE (0x10) is posted: the form closes once its current message is handled, also when it is disabled
	// (as on Windows; Mono ignores Close() on a disabled form)
	internal static unsafe int PostMessageA(HWND__* window, uint msg, int wParam, int lParam)
	{
		Form form = Control.FromHandle(new IntPtr(window)) as Form;
		if (form == null || msg != 0x0010)
		{
			return 0;
		}
		form.BeginInvoke(new MethodInvoker(delegate { form.Enabled = true; form.Close(); }));
		return 1;
	}

	internal static unsafe HINSTANCE__* GetModuleHandleA(sbyte* moduleName)
	{
		return (HINSTANCE__*)1;
	}

	// The program has no icon resources here: every icon is the system's application icon
	internal static unsafe HICON__* LoadIconA(HINSTANCE__* instance, sbyte* iconName)
	{
		return (HICON__*)SystemIcons.Application.Handle.ToPointer();
	}
}
