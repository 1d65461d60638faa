/*
 * Stand-in for Windows' user32.dll, which Linux doesn't have. Built as libuser32.so, where Mono looks for
 * DllImport("user32.dll"). Windows register here under a class name with a handle and a window procedure;
 * FindWindow finds a handle by class name and SendMessage calls that window's procedure.
 */
#include <stddef.h>
#include <string.h>

typedef unsigned int (*WindowProcedure)(void *hWnd, unsigned int msg, void *wParam, void *lParam);

#define MAX_WINDOWS 8
#define CLASS_NAME_LEN 64

static struct
{
    char className[CLASS_NAME_LEN];
    void *handle;
    WindowProcedure procedure;
} windows[MAX_WINDOWS];

/* Registers a window under its class name; a null handle removes the class. */
void RegisterWindow(const char *className, void *handle, WindowProcedure procedure)
{
    int slot = -1;
    for (int i = 0; i < MAX_WINDOWS; i++)
    {
        if (windows[i].handle != NULL && strcmp(windows[i].className, className) == 0)
        {
            slot = i;
            break;
        }
        if (windows[i].handle == NULL && slot < 0)
            slot = i;
    }
    if (slot < 0)
        return;
    strncpy(windows[slot].className, className, CLASS_NAME_LEN - 1);
    windows[slot].handle = handle;
    windows[slot].procedure = handle != NULL ? procedure : NULL;
}

/* The window name is not kept, so windows are found by class name alone. */
void *FindWindow(const char *className, const char *windowName)
{
    (void)windowName;
    for (int i = 0; i < MAX_WINDOWS; i++)
        if (windows[i].handle != NULL && strcmp(windows[i].className, className) == 0)
            return windows[i].handle;
    return NULL;
}

unsigned int SendMessage(void *hWnd, unsigned int msg, void *wParam, void *lParam)
{
    for (int i = 0; i < MAX_WINDOWS; i++)
        if (hWnd != NULL && windows[i].handle == hWnd)
            return windows[i].procedure(hWnd, msg, wParam, lParam);
    return 0;
}
