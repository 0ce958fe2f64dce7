/*
 * Stand-in for the window and thread calls of the Windows host (kernel32.dll, user32.dll)
 * that the program declares: GetConsoleWindow, ShowWindow, RegisterDeviceNotification,
 * ReleaseCapture, TerminateThread. This machine has no window manager for a console, so
 * the console "window" is one handle whose shown state is kept here.
 */
#include <stdint.h>

#define CONSOLE_HWND ((void *)0x10)

static int g_window_shown = 1;
static int g_notify_handles = 0;

void *GetConsoleWindow(void)
{
    return CONSOLE_HWND;
}

/* Returns whether the window was visible before the call, as the Windows call does. */
int ShowWindow(void *hwnd, int cmd_show)
{
    int was_shown;

    if (hwnd != CONSOLE_HWND)
        return 0;
    was_shown = g_window_shown;
    g_window_shown = (cmd_show != 0); /* 0: SW_HIDE */
    if (cmd_show == 2)                /* 2: SW_SHOWMINIMIZED, hidden from view here */
        g_window_shown = 0;
    return was_shown;
}

/* Gives a new notification handle for a known window, NULL otherwise. */
void *RegisterDeviceNotification(void *recipient, void *filter, uint32_t flags)
{
    (void)flags;
    if (recipient == 0 || filter == 0)
        return 0;
    return (void *)(intptr_t)(0x1000 + ++g_notify_handles);
}

int ReleaseCapture(void)
{
    return 1;
}

/* No thread of the program is ever handed out as a native handle here. */
int TerminateThread(int thread, uint32_t exit_code)
{
    (void)thread;
    (void)exit_code;
    return 0;
}
