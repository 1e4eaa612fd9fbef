/* Stand-in for the two user32 calls the project makes: SetWindowLong registers a window
   procedure for a handle, and SendMessage delivers a message to the procedure registered for
   that handle (0 when there is none). Built into libuser32.so, which Mono loads for user32.dll. */
#include <stdint.h>

typedef int (*window_procedure)(int hwnd, int msg, int wparam, int lparam);

#define GWL_WNDPROC (-4)
#define MAX_WINDOWS 64

static struct { int hwnd; window_procedure procedure; } windows[MAX_WINDOWS];
static int window_count;

intptr_t SetWindowLong(int hwnd, int index, intptr_t value)
{
    int i;
    if (index != GWL_WNDPROC)
        return 0;
    for (i = 0; i < window_count; i++) {
        if (windows[i].hwnd == hwnd) {
            intptr_t previous = (intptr_t)windows[i].procedure;
            windows[i].procedure = (window_procedure)value;
            return previous;
        }
    }
    if (window_count == MAX_WINDOWS)
        return 0;
    windows[window_count].hwnd = hwnd;
    windows[window_count].procedure = (window_procedure)value;
    window_count++;
    return 0;
}

int SendMessage(int hwnd, int msg, int wparam, int lparam)
{
    int i;
    for (i = 0; i < window_count; i++) {
        if (windows[i].hwnd == hwnd && windows[i].procedure)
            return windows[i].procedure(hwnd, msg, wparam, lparam);
    }
    return 0;
}
