/*
 * Stand-in for the four user32.dll functions that talraLin calls (AnimateWindow, GetWindowDC,
 * ReleaseDC, keybd_event). Under Mono, DllImport("user32.dll") resolves to a
 * libuser32.so beside the calling assembly; the build compiles this file into that library.
 * There is no Win32 window system here, so none of them does any window work.
 */
#include <stdint.h>

/* OrderColumnsFrm's open and close animation: nothing to animate; reports success. */
int AnimateWindow(void *hwnd, int time, int flags) { return 1; }

/* JetTextBox's border painting: there is no window DC, so 0 (its own code then skips the border). */
intptr_t GetWindowDC(void *hwnd) { return 0; }

/* Pairs with GetWindowDC: nothing was taken, so nothing is released; reports success. */
int ReleaseDC(void *hwnd, intptr_t hdc) { return 1; }

/* altaTecDateTimePicker's synthetic Alt+Down: no keyboard queue to post to. */
void keybd_event(unsigned char vk, unsigned char scan, unsigned int flags, uintptr_t extra) { }
