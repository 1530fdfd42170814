/*
 * Three attached properties on a Label jointly set its IsVisible. HideIfEmpty hides the label
 * while its Text is null or empty. IsDynCaption hides it while DynCaptionDataText is null or
 * empty. Every change to any of the three recomputes visibility through SetVisibility, and
 * HideIfEmpty also subscribes to PropertyChanged so that later Text changes recompute it too. The
 * label is shown only when neither rule hides it.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace SOLRELIO.GalreVik.Mobile.Common.Xamlib.Behaviors
{
    public static class LabelBehavior
    {
        public static readonly BindableProperty HideIfEmptyProperty = BindableProperty.CreateAttached(
            propertyName: "HideIfEmpty",
            returnType: typeof(bool),
            declaringType: typeof(LabelBehavior),
            defaultValue: false,
            propertyChanged: OnHideIfEmptyChanged);

        public static bool GetHideIfEmpty(BindableObject view)
        {
            return (bool)view.GetValue(HideIfEmptyProperty);
        }

        public static void SetHideIfEmpty(BindableObject view, bool value)
        {
            view.SetValue(HideIfEmptyProperty, value);
        }

        static void OnHideIfEmptyChanged(BindableObject view, object oldValue, object newValue)
        {
            if (view is Label label)
            {
                // Recomputes at once, so turning the flag off also restores visibility
                // immediately.
                SetVisibility(label);
                if ((bool)newValue)
                {
                    label.PropertyChanged += Label_PropertyChanged;
                }
                else
                {
                    label.PropertyChanged -= Label_PropertyChanged;
                }
            }
        }

        static void Label_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Text changes matter; other property changes, including the IsVisible writes
            // made by SetVisibility, are ignored.
            if (sender is Label label && e.PropertyName == "Text")
            {
                SetVisibility(label);
            }
        }

        public static readonly BindableProperty IsDynCaptionProperty = BindableProperty.CreateAttached(
            propertyName: "IsDynCaption",
            returnType: typeof(bool),
            declaringType: typeof(LabelBehavior),
            defaultValue: false,
            propertyChanged: OnIsDynCaptionChanged);

        public static bool GetIsDynCaption(BindableObject view)
        {
            return (bool)view.GetValue(IsDynCaptionProperty);
        }

        public static void SetIsDynCaption(BindableObject view, bool value)
        {
            view.SetValue(IsDynCaptionProperty, value);
        }

        static void OnIsDynCaptionChanged(BindableObject view, object oldValue, object newValue)
        {
            // No event subscription is needed here, because DynCaptionDataText has its own change
            // callback that recomputes visibility.
            if (view is Label label)
            {
                SetVisibility(label);
            }
        }

        public static readonly BindableProperty DynCaptionDataTextProperty = BindableProperty.CreateAttached(
            propertyName: "DynCaptionDataText",
            returnType: typeof(string),
            declaringType: typeof(LabelBehavior),
            defaultValue: default(string),
            propertyChanged: OnDynCaptionDataTextChanged);

        public static string GetDynCaptionDataText(BindableObject view)
        {
            return (string)view.GetValue(DynCaptionDataTextProperty);
        }

        public static void SetDynCaptionDataText(BindableObject view, string value)
        {
            view.SetValue(DynCaptionDataTextProperty, value);
        }

        static void OnDynCaptionDataTextChanged(BindableObject view, object oldValue, object newValue)
        {
            if (view is Label label)
            {
                SetVisibility(label);
            }
        }

        /// <summary>
        /// Overwrites IsVisible on every call, replacing any value set elsewhere. Example:
        /// HideIfEmpty true, Text "" and IsDynCaption false give hideIfEmpty true, so the label is
        /// hidden. With Text "x", IsDynCaption true and DynCaptionDataText null, dynIsVisible is
        /// false, so the label is also hidden.
        /// </summary>
        static void SetVisibility(Label label)
        {
            var hideIfEmpty = GetHideIfEmpty(label) && string.IsNullOrEmpty(label.Text);
            var dynIsVisible = !GetIsDynCaption(label) || !string.IsNullOrEmpty(GetDynCaptionDataText(label));
            label.IsVisible = !hideIfEmpty && dynIsVisible;
        }
    }
}
