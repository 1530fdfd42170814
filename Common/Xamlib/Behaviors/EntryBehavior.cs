/*
 * Attached properties for Entry controls. OnFocus picks an action that runs shortly after the
 * entry gains focus: clear the text or select all of it. The focus handler is attached when
 * OnFocus changes to anything other than None and detached when it changes back to None. The
 * handler reads the current OnFocus value each time it runs. Decimals and IsSigned only store an
 * int and a bool; this class has no change handler for either.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SOLRELIO.GalreVik.Mobile.Common.Xamlib.Behaviors
{
    public static class EntryBehavior
    {
        public static readonly BindableProperty OnFocusProperty = BindableProperty.CreateAttached(
            propertyName: "OnFocusProperty",
            returnType: typeof(OnFocusAction),
            declaringType: typeof(EntryBehavior),
            defaultValue: OnFocusAction.None,
            propertyChanged: OnOnFocusChanged);

        public static OnFocusAction GetOnFocus(BindableObject view)
        {
            return (OnFocusAction)view.GetValue(OnFocusProperty);
        }

        public static void SetOnFocus(BindableObject view, OnFocusAction value)
        {
            view.SetValue(OnFocusProperty, value);
        }

        static void OnOnFocusChanged(BindableObject view, object oldValue, object newValue)
        {
            if (view is Entry element)
            {
                // Only Entry controls are handled; other bindable objects are ignored.
                if ((OnFocusAction)newValue != OnFocusAction.None)
                {
                    element.Focused += Element_Focused;
                } else {
                    element.Focused -= Element_Focused;
                }
            }
        }

        async static void Element_Focused(object sender, FocusEventArgs e)
        {
            // Waits 100 ms before touching the entry, so the edits run after the focus event
            // handler has returned.
            await Task.Delay(100);
            var element = (Entry)sender;
            switch (GetOnFocus(element))
            {
                case OnFocusAction.Clear:
                    // Clear sets Text to null, not to an empty string.
                    element.Text = null;
                    break;

                case OnFocusAction.SelectAll:
                    // Null or empty text skips selection. Otherwise the selection starts at 0 and
                    // covers the whole text, e.g. "abc" selects three characters.
                    if (element.Text?.Length > 0)
                    {
                        element.CursorPosition = 0;
                        element.SelectionLength = element.Text.Length;
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Default 0; nothing in this class reads it.
        /// </summary>
        public static readonly BindableProperty DecimalsProperty = BindableProperty.CreateAttached(
            propertyName: "DecimalsProperty",
            returnType: typeof(int),
            declaringType: typeof(EntryBehavior),
            defaultValue: 0);

        public static int GetDecimals(BindableObject view)
        {
            return (int)view.GetValue(DecimalsProperty);
        }

        public static void SetDecimals(BindableObject view, int value)
        {
            view.SetValue(DecimalsProperty, value);
        }

        /// <summary>
        /// Default false; like Decimals, it has no change callback.
        /// </summary>
        public static readonly BindableProperty IsSignedProperty = BindableProperty.CreateAttached(
            propertyName: "IsSignedProperty",
            returnType: typeof(bool),
            declaringType: typeof(EntryBehavior),
            defaultValue: false);

        public static bool GetIsSigned(BindableObject view)
        {
            return (bool)view.GetValue(IsSignedProperty);
        }

        public static void SetIsSigned(BindableObject view, bool value)
        {
            view.SetValue(IsSignedProperty, value);
        }
    }
}
