/* Stands in for User32.dll (Windows): FindWindow finds a top-level X11 window by its title; SendMessage WM_CLOSE asks it to
   close as a window manager does (WM_DELETE_WINDOW), so the program's own close runs. */
#include <string.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>

static Window Find(Display *d, Window w, const char *title)
{
    Window root, parent, *children, found = 0;
    unsigned int n, i;
    char *name = NULL;
    if (XFetchName(d, w, &name) && name) {
        found = strcmp(name, title) == 0 ? w : 0;
        XFree(name);
        if (found)
            return found;
    }
    if (!XQueryTree(d, w, &root, &parent, &children, &n))
        return 0;
    for (i = 0; i < n && !found; i++)
        found = Find(d, children[i], title);
    if (children)
        XFree(children);
    return found;
}

unsigned int FindWindow(const char *className, const char *title)
{
    Display *d = XOpenDisplay(NULL);
    Window w;
    if (!d)
        return 0;
    w = Find(d, DefaultRootWindow(d), title);
    XCloseDisplay(d);
    return (unsigned int)w;
}

long SendMessage(unsigned int hwnd, unsigned int msg, void *wParam, void *lParam)
{
    Display *d;
    XEvent e;
    if (!hwnd || msg != 0x10 /* WM_CLOSE */ || !(d = XOpenDisplay(NULL)))
        return 0;
    memset(&e, 0, sizeof e);
    e.xclient.type = ClientMessage;
    e.xclient.window = hwnd;
    e.xclient.message_type = XInternAtom(d, "WM_PROTOCOLS", False);
    e.xclient.format = 32;
    e.xclient.data.l[0] = XInternAtom(d, "WM_DELETE_WINDOW", False);
    e.xclient.data.l[1] = CurrentTime;
    XSendEvent(d, hwnd, False, NoEventMask, &e);
    XCloseDisplay(d);
    return 0;
}
