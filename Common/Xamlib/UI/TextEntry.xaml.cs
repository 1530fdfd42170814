/*
 * Wraps an Entry in a labelled control that copies its text into a two-way bindable Text property,
 * shows a caption as both placeholder and label, and displays validation messages. Typed text
 * flows from the inner Entry through EditEntry_TextChanged into Text, while a Text set by a
 * binding flows back into the Entry through OnTextPropertyChanged. The caption label is shown only
 * once text is present, so while the field is empty the caption appears as the placeholder
 * instead. The Error property drives the error label, and a binding context that is an
 * IValidatableBindableBase is subscribed to for error changes.
 */
using Prism.Validation;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLRELIO.GalreVik.Mobile.Common.Xamlib.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TextEntry : ContentView
    {
        public static readonly BindableProperty CaptionProperty =
            BindableProperty.Create(
                nameof(Caption),
                typeof(string),
                typeof(TextEntry),
                propertyChanged: OnCaptionPropertyChanged);

        /// <summary>
        /// Puts the same string in the label and the placeholder, so the caption reads as a hint
        /// while the field is empty and as a title once text appears.
        /// </summary>
        static void OnCaptionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is TextEntry textEntry)
            {
                textEntry.CaptionLabel.Text = (string)newValue;
                textEntry.EditEntry.Placeholder = (string)newValue;
            }
        }

        public string Caption
        {
            get => (string)GetValue(CaptionProperty);
            set => SetValue(CaptionProperty, value);
        }

        /// <summary>
        /// Two-way by default so that text typed into the inner Entry reaches the bound source
        /// without the binding declaring a mode.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(
                nameof(Text),
                typeof(string),
                typeof(TextEntry),
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: OnTextPropertyChanged);

        static void OnTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is TextEntry textEntry)
            {
                textEntry.EditEntry.Text = (string)newValue;
            }
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public static readonly BindableProperty TextTransformProperty =
            BindableProperty.Create(
                nameof(TextTransform),
                typeof(TextTransform),
                typeof(TextEntry),
                propertyChanged: OnTextTransformPropertyChanged);

        static void OnTextTransformPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        public TextTransform TextTransform
        {
            get => (TextTransform)GetValue(TextTransformProperty);
            set => SetValue(TextTransformProperty, value);
        }

        public static readonly BindableProperty ErrorProperty =
            BindableProperty.Create(
                nameof(Error),
                typeof(ReadOnlyCollection<string>),
                typeof(TextEntry),
                propertyChanged: OnErrorPropertyChanged);

        static void OnErrorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is TextEntry textEntry)
            {
                // A null value fails this test, so the error label keeps whatever it last showed.
                if (newValue is ReadOnlyCollection<string> errors)
                {
                    // Only the first message is shown; for example the list Required, Too short
                    // displays Required, and an empty list gives null, which hides the label.
                    var errorText = errors.FirstOrDefault();

                    textEntry.ErrorLabel.IsVisible = !string.IsNullOrEmpty(errorText);
                    textEntry.ErrorLabel.Text = errorText;
                }
            }
        }

        public ReadOnlyCollection<string> Error
        {
            get => (ReadOnlyCollection<string>)GetValue(ErrorProperty);
            set => SetValue(ErrorProperty, value);
        }

        private IValidatableBindableBase _validatable;

        public TextEntry()
        {
            InitializeComponent();

            EditEntry.TextChanged += EditEntry_TextChanged;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Detaches from the previous context before taking the new one, so a replaced view
            // model no longer raises events into this control.
            if (_validatable != null)
                _validatable.ErrorsChanged -= Validatable_ErrorsChanged;
            _validatable = BindingContext as IValidatableBindableBase;
            if (_validatable != null)
                _validatable.ErrorsChanged += Validatable_ErrorsChanged;
        }

        void Validatable_ErrorsChanged(object sender, System.ComponentModel.DataErrorsChangedEventArgs e)
        {
        }

        private void EditEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is Entry)
            {
                // Setting Text raises OnTextPropertyChanged, which writes the same string back
                // into the Entry; because that value is unchanged, no further TextChanged follows
                // and the round trip ends.
                Text = e.NewTextValue;
                CaptionLabel.IsVisible = !string.IsNullOrEmpty(e.NewTextValue);
            }
        }
    }
}
