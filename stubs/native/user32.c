/*
 * 代替 (stand-in): Windows のデスクトップ (user32.dll) を X11 で置き換える。
 *   GetForegroundWindow      : X の入力フォーカスを持つウィンドウ (名前を持つ祖先まで遡る)
 *   GetWindowTextW           : そのウィンドウの _NET_WM_NAME、無ければ WM_NAME を UTF-16 で返す
 *   GetWindowThreadProcessId : そのウィンドウの X クライアントの pid (X-Resource 拡張, libXRes)
 * Mono は "user32.dll" をこのライブラリ (libuser32.dll.so) として探す。
 */
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <X11/extensions/XRes.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

static Display *open_display(void)
{
    static Display *display;
    if (display == NULL)
        display = XOpenDisplay(NULL);
    return display;
}

/* ウィンドウ名を UTF-8 で返す (呼び出し側で XFreeStringList)。無ければ NULL */
static char **window_name(Display *display, Window window)
{
    XTextProperty property;
    char **list = NULL;
    int count = 0;
    Atom net_wm_name = XInternAtom(display, "_NET_WM_NAME", False);

    if (!XGetTextProperty(display, window, &property, net_wm_name) || property.value == NULL)
    {
        if (!XGetWMName(display, window, &property) || property.value == NULL)
            return NULL;
    }
    if (Xutf8TextPropertyToTextList(display, &property, &list, &count) < Success || count < 1)
        list = NULL;
    XFree(property.value);
    return list;
}

void *GetForegroundWindow(void)
{
    Display *display = open_display();
    Window window, root, parent, *children;
    unsigned int child_count;
    int revert;

    if (display == NULL)
        return NULL;
    XGetInputFocus(display, &window, &revert);
    while (window != None && window != PointerRoot)
    {
        char **name = window_name(display, window);
        if (name != NULL)
        {
            XFreeStringList(name);
            return (void *)(uintptr_t)window;
        }
        if (!XQueryTree(display, window, &root, &parent, &children, &child_count))
            break;
        if (children != NULL)
            XFree(children);
        if (parent == root)
            return (void *)(uintptr_t)window;
        window = parent;
    }
    return NULL;
}

int GetWindowTextW(void *hwnd, uint16_t *text, int max_count)
{
    Display *display = open_display();
    char **name;
    const unsigned char *p;
    int length = 0;

    if (text == NULL || max_count < 1)
        return 0;
    text[0] = 0;
    if (display == NULL || hwnd == NULL || (name = window_name(display, (Window)(uintptr_t)hwnd)) == NULL)
        return 0;

    /* UTF-8 → UTF-16 */
    for (p = (const unsigned char *)name[0]; *p != 0 && length < max_count - 1;)
    {
        uint32_t c;
        int extra = *p >= 0xF0 ? 3 : *p >= 0xE0 ? 2 : *p >= 0xC0 ? 1 : 0;
        c = extra == 0 ? *p : *p & (0x3F >> extra);
        for (p++; extra > 0 && (*p & 0xC0) == 0x80; extra--, p++)
            c = (c << 6) | (*p & 0x3F);
        if (c >= 0x10000)
        {
            if (length + 2 > max_count - 1)
                break;
            c -= 0x10000;
            text[length++] = (uint16_t)(0xD800 | (c >> 10));
            text[length++] = (uint16_t)(0xDC00 | (c & 0x3FF));
        }
        else
            text[length++] = (uint16_t)c;
    }
    text[length] = 0;
    XFreeStringList(name);
    return length;
}

uint32_t GetWindowThreadProcessId(void *hwnd, uint32_t *process_id)
{
    Display *display = open_display();
    XResClientIdSpec spec;
    XResClientIdValue *values = NULL;
    long count = 0, i;
    uint32_t pid = 0;

    if (display != NULL && hwnd != NULL)
    {
        spec.client = (XID)(uintptr_t)hwnd;
        spec.mask = XRES_CLIENT_ID_PID_MASK;
        if (XResQueryClientIds(display, 1, &spec, &count, &values) == Success)
        {
            for (i = 0; i < count && pid == 0; i++)
            {
                pid_t found = XResGetClientPid(&values[i]);
                if (found > 0)
                    pid = (uint32_t)found;
            }
            XResClientIdsDestroy(count, values);
        }
    }
    if (process_id != NULL)
        *process_id = pid;
    return pid;
}
