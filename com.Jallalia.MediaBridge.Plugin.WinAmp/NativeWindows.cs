using System;
using System.Runtime.InteropServices;

namespace com.Jallalia.MediaBridge.Plugin.WinAmp
{
	/// <summary>
	/// user32 imports used to find the player window, hide it and post it a close message.
	/// </summary>
	internal class NativeWindows
	{
		[DllImport("user32.dll")]
		public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

		[DllImport("user32.dll")]
		public static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

		[DllImport("user32.dll")]
		public static extern bool PostMessage(IntPtr hWnd, uint Msg, UIntPtr wParam, IntPtr lParam);
	}
}
