/*
 * Stand-in for Windows' user32.dll on the X display, which stands in for the Windows desktop.
 *
 * cWinAPI and cKeyboard call user32's FindWindow, FindWindowEx, SetWindowText, SendMessage and
 * SendInput. Mono looks "User32.dll" up as libUser32.dll.so and "user32.dll" as libuser32.dll.so;
 * built under both names and put on LD_LIBRARY_PATH, this library does their work on the display
 * named by DISPLAY: a window is an X window, its title is WM_NAME and its class WM_CLASS; WM_SETTEXT
 * and SetWindowText set WM_NAME; WM_COPYDATA hands the data to the window as its X property
 * WM_COPYDATA; SendInput presses and releases keys with the XTest extension. A window handle
 * arrives as an int or an IntPtr: an X window id fits in 32 bits.
 */
#include <stdint.h>
#include <string.h>
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <X11/Xutil.h>
#include <X11/keysym.h>
#include <X11/extensions/XTest.h>

#define WM_SETTEXT 0x000C
#define WM_COPYDATA 0x004A
#define INPUT_KEYBOARD 1
#define KEYEVENTF_KEYUP 0x2

/* The library's COPYDATASTRUCT as Mono marshals it. */
typedef struct
{
    intptr_t dwData;
    int cbData;
    const char *lpData;
} COPYDATASTRUCT;

static int (*previous_handler)(Display *, XErrorEvent *);
static int failed;

/* A window that is gone, or a bad handle, makes the call fail instead of ending the program. */
static int note_error(Display *display, XErrorEvent *error)
{
    failed = 1;
    return 0;
}

static Display *open_display(void)
{
    Display *display = XOpenDisplay(NULL);

    if (display)
    {
        failed = 0;
        previous_handler = XSetErrorHandler(note_error);
    }
    return display;
}

/* Waits until the server has done the requests; returns 1 when none of them failed. */
static int close_display(Display *display)
{
    XSync(display, False);
    XSetErrorHandler(previous_handler);
    XCloseDisplay(display);
    return !failed;
}

static int has_title(Display *display, Window window, const char *title)
{
    Atom type;
    int format, same;
    unsigned long count, left;
    unsigned char *value = NULL;

    if (XGetWindowProperty(display, window, XA_WM_NAME, 0, 65536, False, AnyPropertyType, &type,
                           &format, &count, &left, &value) != Success || !value)
        return 0;
    same = format == 8 && count == strlen(title) && memcmp(value, title, count) == 0;
    XFree(value);
    return same;
}

static int has_class(Display *display, Window window, const char *class_name)
{
    XClassHint hint;
    int same;

    if (!XGetClassHint(display, window, &hint))
        return 0;
    same = strcmp(hint.res_name, class_name) == 0 || strcmp(hint.res_class, class_name) == 0;
    XFree(hint.res_name);
    XFree(hint.res_class);
    return same;
}

/* Depth first under parent: the first window past *after (0: from the start) that matches. */
static Window find(Display *display, Window parent, Window *after, const char *class_name,
                   const char *title)
{
    Window root, up, *children = NULL, found = 0;
    unsigned int count = 0, i;

    if (!XQueryTree(display, parent, &root, &up, &children, &count))
        return 0;
    for (i = 0; i < count && !found; i++)
    {
        if (*after == 0 && (!class_name || has_class(display, children[i], class_name))
            && (!title || has_title(display, children[i], title)))
        {
            found = children[i];
        }
        else
        {
            if (children[i] == *after)
                *after = 0;
            found = find(display, children[i], after, class_name, title);
        }
    }
    if (children)
        XFree(children);
    return found;
}

static void set_title(Display *display, Window window, const char *text)
{
    XChangeProperty(display, window, XA_WM_NAME, XA_STRING, 8, PropModeReplace,
                    (const unsigned char *)text, strlen(text));
}

intptr_t FindWindowEx(uint32_t parent, uint32_t after, const char *class_name, const char *title)
{
    Display *display = open_display();
    Window start = after, found;

    if (!display)
        return 0;
    found = find(display, parent ? parent : DefaultRootWindow(display), &start, class_name, title);
    close_display(display);
    return found;
}

intptr_t FindWindow(const char *class_name, const char *title)
{
    return FindWindowEx(0, 0, class_name, title);
}

int SetWindowText(uint32_t window, const char *text)
{
    Display *display = open_display();

    if (!display)
        return 0;
    set_title(display, window, text);
    return close_display(display);
}

intptr_t SendMessage(uint32_t window, uint32_t message, intptr_t wparam, const void *lparam)
{
    Display *display;
    const COPYDATASTRUCT *data = lparam;

    if ((message != WM_SETTEXT && message != WM_COPYDATA) || !(display = open_display()))
        return 0;
    if (message == WM_SETTEXT)
        set_title(display, window, lparam);
    else
        XChangeProperty(display, window, XInternAtom(display, "WM_COPYDATA", False), XA_STRING, 8,
                        PropModeReplace, (const unsigned char *)data->lpData,
                        data->cbData > 0 ? data->cbData - 1 : 0);
    return close_display(display);
}

/* Windows' INPUT: the union follows type at the pointer's alignment. */
typedef struct
{
    int dx, dy, mouseData, dwFlags, time;
    uintptr_t dwExtraInfo;
} MOUSEINPUT;

typedef struct
{
    unsigned short wVk, wScan;
    int dwFlags, time;
    uintptr_t dwExtraInfo;
} KEYBDINPUT;

typedef struct
{
    int type;
    union
    {
        MOUSEINPUT mi;
        KEYBDINPUT ki;
    } u;
} INPUT;

/* Keyboard inputs only, letters and digits; as on Windows, a size other than INPUT's sends none. */
unsigned int SendInput(unsigned int count, const INPUT *inputs, int size)
{
    Display *display;
    unsigned int sent = 0, i;
    unsigned short key;
    KeySym keysym;
    KeyCode code;

    if (size != sizeof(INPUT) || !(display = open_display()))
        return 0;
    for (i = 0; i < count; i++)
    {
        key = inputs[i].u.ki.wVk;
        keysym = key >= 'A' && key <= 'Z' ? XK_a + key - 'A'
               : key >= '0' && key <= '9' ? XK_0 + key - '0' : NoSymbol;
        code = keysym == NoSymbol ? 0 : XKeysymToKeycode(display, keysym);
        if (inputs[i].type == INPUT_KEYBOARD && code
            && XTestFakeKeyEvent(display, code, !(inputs[i].u.ki.dwFlags & KEYEVENTF_KEYUP), CurrentTime))
            sent++;
    }
    return close_display(display) ? sent : 0;
}
