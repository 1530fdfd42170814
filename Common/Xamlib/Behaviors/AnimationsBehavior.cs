/*
 * Attached property that, once set true on a VisualElement, makes each focus event fade the
 * element to half opacity and back, 500 ms each way, and then put it in the Normal visual state.
 */
using Xamarin.Forms;

namespace SOLRELIO.GalreVik.Mobile.Common.Xamlib.Behaviors
{
    public static class AnimationsBehavior
    {
        public static readonly BindableProperty FadeOnFocusProperty = BindableProperty.CreateAttached(
            propertyName: "FadeOnFocus",
            returnType: typeof(bool),
            declaringType: typeof(AnimationsBehavior),
            defaultValue: false,
            propertyChanged: OnFadeOnFocusChanged);

        public static bool GetFadeOnFocus(BindableObject view)
        {
            return (bool)view.GetValue(FadeOnFocusProperty);
        }

        public static void SetFadeOnFocus(BindableObject view, bool value)
        {
            view.SetValue(FadeOnFocusProperty, value);
        }

        static void OnFadeOnFocusChanged(BindableObject view, object oldValue, object newValue)
        {
            // Bindable objects that are not VisualElements are ignored, so setting the property on
            // them has no effect.
            if (view is VisualElement element)
            {
                if ((bool)newValue)
                {
                    // The handler is attached when the value becomes true and detached when it
                    // becomes false.
                    element.Focused += Element_Focused;
                } else {
                    element.Focused -= Element_Focused;
                }
            }
        }

        /// <summary>
        /// The two fades run one after the other, because each is awaited before the next starts.
        /// </summary>
        async static void Element_Focused(object sender, FocusEventArgs e)
        {
            var element = (VisualElement)sender;
            await element.FadeTo(0.5, 500);
            await element.FadeTo(1.0, 500);
            // Runs only after both fades finish, resetting the element's visual state to Normal.
            VisualStateManager.GoToState(element, "Normal");
        }
    }
}
