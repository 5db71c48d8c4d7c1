/*
 * Stand-in for Windows' user32.dll, built into libuser32.so (see README).
 *
 * It exports the two calls that LORVITRA makes on window handles and answers them through Mono's
 * own Windows Forms, from inside the Mono process that loads it (Mono's embedding API):
 * Control.FromHandle finds the control of a handle, ShowWindow runs Control.SetVisibleCore on it
 * (not virtually, since ToastPopupForm overrides it to call ShowWindow) and GetWindowPlacement
 * reads the form's normal bounds and window state.
 */
#include <stdint.h>
#include <mono/metadata/image.h>
#include <mono/metadata/class.h>
#include <mono/metadata/object.h>

#define SW_HIDE 0
#define SW_SHOWNORMAL 1
#define SW_SHOWMINIMIZED 2
#define SW_SHOWMAXIMIZED 3

typedef struct { int32_t x, y; } POINT;
typedef struct { POINT topLeft, lowerRight; } RECT;
typedef struct {
    uint32_t length;
    uint32_t flags;
    uint32_t showCmd;
    POINT ptMinPosition;
    POINT ptMaxPosition;
    RECT rcNormalPosition;
} WINDOWPLACEMENT;

/* System.Drawing.Rectangle */
typedef struct { int32_t x, y, width, height; } RECTANGLE;

static MonoMethod *forms_method(const char *class_name, const char *method, int params)
{
    MonoImage *image = mono_image_loaded("System.Windows.Forms");
    MonoClass *klass = image ? mono_class_from_name(image, "System.Windows.Forms", class_name) : NULL;
    return klass ? mono_class_get_method_from_name(klass, method, params) : NULL;
}

/* Runs a method of Windows Forms; NULL when it is not there or throws */
static MonoObject *invoke(const char *class_name, const char *method, MonoObject *target, void **args, int params)
{
    MonoMethod *m = forms_method(class_name, method, params);
    MonoObject *exception = NULL;
    MonoObject *result;

    if (m == NULL)
        return NULL;
    result = mono_runtime_invoke(m, target, args, &exception);
    return exception ? NULL : result;
}

static MonoObject *control_from_handle(void *hwnd)
{
    void *args[1] = { &hwnd };
    return invoke("Control", "FromHandle", NULL, args, 1);
}

int ShowWindow(void *hwnd, int nCmdShow)
{
    MonoObject *control = control_from_handle(hwnd);
    MonoObject *visible;
    MonoBoolean was_visible, show = nCmdShow != SW_HIDE;
    void *args[1] = { &show };

    if (control == NULL)
        return 0;
    visible = invoke("Control", "get_Visible", control, NULL, 0);
    was_visible = visible ? *(MonoBoolean *)mono_object_unbox(visible) : 0;
    invoke("Control", "SetVisibleCore", control, args, 1);
    return was_visible;
}

int GetWindowPlacement(void *hwnd, WINDOWPLACEMENT *placement)
{
    MonoObject *form = control_from_handle(hwnd);
    MonoObject *state, *bounds;
    int32_t window_state;
    RECTANGLE normal;

    if (form == NULL || placement == NULL)
        return 0;
    state = invoke("Form", "get_WindowState", form, NULL, 0);
    if (state == NULL)
        return 0;
    /* FormWindowState: Normal 0, Minimized 1, Maximized 2 */
    window_state = *(int32_t *)mono_object_unbox(state);
    bounds = window_state == 0 ? invoke("Control", "get_Bounds", form, NULL, 0)
                               : invoke("Form", "get_RestoreBounds", form, NULL, 0);
    if (bounds == NULL)
        return 0;
    normal = *(RECTANGLE *)mono_object_unbox(bounds);

    placement->flags = 0;
    placement->showCmd = window_state == 1 ? SW_SHOWMINIMIZED : window_state == 2 ? SW_SHOWMAXIMIZED : SW_SHOWNORMAL;
    placement->ptMinPosition.x = placement->ptMinPosition.y = -1;
    placement->ptMaxPosition.x = placement->ptMaxPosition.y = -1;
    placement->rcNormalPosition.topLeft.x = normal.x;
    placement->rcNormalPosition.topLeft.y = normal.y;
    placement->rcNormalPosition.lowerRight.x = normal.x + normal.width;
    placement->rcNormalPosition.lowerRight.y = normal.y + normal.height;
    return 1;
}
