/* Stands in for Windows' user32.dll on X11 for this project: the few window
   message calls that WMP10 and RemoteSkin make, between Mono WinForms
   programs on one X display.
   Build: gcc -shared -fPIC -o libuser32.so user32.c -lX11
   Mono finds libuser32.so for DllImport("user32.dll") beside the assemblies.

   A Mono handle is the X id of a control's "client" window; its X parent is
   Mono's "whole" window, which stands for the Windows window: it carries the
   text (_NET_WM_NAME) and is what SetParent and SetWindowPos move.
   A posted message is a ClientMessage "_SWF_PostMessageAtom" that Mono's X11
   driver hands to the control's WndProc. */
#include <string.h>
#include <X11/Xlib.h>
#include <X11/Xatom.h>

#define WM_SETTEXT 0x000C
#define SWP_NOSIZE 0x0001
#define SWP_NOMOVE 0x0002

static Display *dpy = NULL;
static int nErrors = 0;

static int onError(Display *d, XErrorEvent *e)
{
  nErrors++;
  return 0;
}

/* Opens the display once; every call runs between begin() and end() so that
   an X error of a zero or dead window is counted here and ends nothing. */
static XErrorHandler oldHandler;

static int begin(unsigned long w)
{
  if (w == 0)
    return 0;
  if (dpy == NULL)
    dpy = XOpenDisplay(NULL);
  if (dpy == NULL)
    return 0;
  oldHandler = XSetErrorHandler(onError);
  nErrors = 0;
  return 1;
}

static int end(void)
{
  XSync(dpy, False);
  XSetErrorHandler(oldHandler);
  return nErrors == 0;
}

/* Mono's whole window of handle w: its parent, unless that is the root. */
static Window whole(Window w)
{
  Window root, parent = 0, *children = NULL;
  unsigned int n;

  if (!XQueryTree(dpy, w, &root, &parent, &children, &n))
    return w;
  if (children != NULL)
    XFree(children);
  if (parent == 0 || parent == root)
    return w;
  return parent;
}

static void post(Window w, unsigned int msg, long wParam, long lParam)
{
  XEvent ev;

  memset(&ev, 0, sizeof(ev));
  ev.xclient.type = ClientMessage;
  ev.xclient.window = w;
  ev.xclient.message_type = XInternAtom(dpy, "_SWF_PostMessageAtom", False);
  ev.xclient.format = 32;
  ev.xclient.data.l[0] = (long)w;
  ev.xclient.data.l[1] = (long)msg;
  ev.xclient.data.l[2] = wParam;
  ev.xclient.data.l[3] = lParam;
  XSendEvent(dpy, w, False, NoEventMask, &ev);
}

int IsWindow(unsigned long hwnd)
{
  XWindowAttributes a;
  int ok;

  if (!begin(hwnd))
    return 0;
  ok = XGetWindowAttributes(dpy, hwnd, &a);
  return end() && ok;
}

int PostMessage(unsigned long hwnd, unsigned int msg, int wParam, int lParam)
{
  if (!begin(hwnd))
    return 0;
  post(hwnd, msg, wParam, lParam);
  return end();
}

/* WM_SETTEXT: lParam is a UTF-8 string; it is written as the window's text
   and WM_SETTEXT is posted so that the owner takes it into its Text.
   Other messages are posted: nothing here waits for an answer. */
long SendMessage(unsigned long hwnd, unsigned int msg, int wParam, long lParam)
{
  const char *s = (const char *)lParam;

  if (!begin(hwnd))
    return 0;
  if (msg == WM_SETTEXT)
  {
    if (s == NULL)
      s = "";
    XChangeProperty(dpy, whole(hwnd), XInternAtom(dpy, "_NET_WM_NAME", False),
      XInternAtom(dpy, "UTF8_STRING", False), 8, PropModeReplace,
      (const unsigned char *)s, (int)strlen(s));
    post(hwnd, msg, wParam, 0);
  }
  else
    post(hwnd, msg, wParam, (int)lParam);
  return end();
}

int GetWindowText(unsigned long hwnd, char *buf, int max)
{
  Atom type;
  int format, n = 0;
  unsigned long count, after;
  unsigned char *data = NULL;

  if (buf == NULL || max < 1)
    return 0;
  buf[0] = 0;
  if (!begin(hwnd))
    return 0;
  if (XGetWindowProperty(dpy, whole(hwnd), XInternAtom(dpy, "_NET_WM_NAME", False),
    0, 1 << 20, False, AnyPropertyType, &type, &format, &count, &after, &data) == Success
    && data != NULL)
  {
    n = count < (unsigned long)(max - 1) ? (int)count : max - 1;
    memcpy(buf, data, n);
    buf[n] = 0;
  }
  if (data != NULL)
    XFree(data);
  end();
  return n;
}

unsigned long SetParent(unsigned long child, unsigned long newParent)
{
  Window w, root, parent = 0, *children = NULL;
  unsigned int n;

  if (!begin(child))
    return 0;
  w = whole(child);
  root = DefaultRootWindow(dpy);
  if (XQueryTree(dpy, w, &root, &parent, &children, &n) && children != NULL)
    XFree(children);
  XReparentWindow(dpy, w, newParent != 0 ? newParent : root, 0, 0);
  return end() ? parent : 0;
}

int SetWindowPos(unsigned long hwnd, unsigned long after, int x, int y,
  int cx, int cy, unsigned int flags)
{
  Window w;

  if (!begin(hwnd))
    return 0;
  w = whole(hwnd);
  if (!(flags & SWP_NOMOVE))
    XMoveWindow(dpy, w, x, y);
  if (!(flags & SWP_NOSIZE) && cx > 0 && cy > 0)
    XResizeWindow(dpy, w, cx, cy);
  return end();
}
