/* Stand-in for Windows' user32.dll: the calls the bridge's WinAmp plugin makes. The player is
   always running here, so its window is always found. */
void *FindWindow(const char *className, const char *windowName)
{
	return (void *)1;
}

int ShowWindowAsync(void *hwnd, int command)
{
	return 1;
}

int PostMessage(void *hwnd, unsigned int message, unsigned long wParam, long lParam)
{
	return 1;
}
