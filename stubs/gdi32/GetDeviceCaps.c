/*
 * Stand-in for Windows' gdi32 GetDeviceCaps, not Microsoft's code: answers LOGPIXELSX (88)
 * and LOGPIXELSY (90) from the X display's size in pixels and millimetres; 0 for any other
 * index or without a display. Mapped for gdi32.dll by IeDriver.dll.config (a Mono dllmap).
 */
#include <X11/Xlib.h>

int GetDeviceCaps(void *hdc, int nIndex)
{
	Display *display = XOpenDisplay(NULL);
	int iDpi = 0;
	if (display == NULL)
	{
		return 0;
	}
	int iScreen = DefaultScreen(display);
	if (nIndex == 88 && DisplayWidthMM(display, iScreen) > 0)
	{
		iDpi = (int)(DisplayWidth(display, iScreen) * 25.4 / DisplayWidthMM(display, iScreen) + 0.5);
	}
	else if (nIndex == 90 && DisplayHeightMM(display, iScreen) > 0)
	{
		iDpi = (int)(DisplayHeight(display, iScreen) * 25.4 / DisplayHeightMM(display, iScreen) + 0.5);
	}
	XCloseDisplay(display);
	return iDpi;
}
