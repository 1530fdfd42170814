/*
 * Command and CommandParameter properties that make a View tappable through one
 * TapGestureRecognizer in its GestureRecognizers list. Setting a command reuses the first such
 * recognizer, or creates one if there is none, and assigns the command to it. Setting a parameter
 * does the same find-or-create, so the two properties can be set in either order. Clearing a
 * previously set command to null removes the recognizer.
 */
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace SOLRELIO.GalreVik.Mobile.Common.Xamlib.Behaviors
{
    public static class TapCommandBehavior
    {
        // Declaring the Command bindable propery to which the command is bound
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create("Command", typeof(ICommand), typeof(TapCommandBehavior),
            default(ICommand), BindingMode.OneWay, propertyChanged: OnCommandChanged);

        public static ICommand GetCommand(BindableObject view)
        {
            return (ICommand)view.GetValue(CommandProperty);
        }

        public static void SetCommand(BindableObject view, ICommand value)
        {
            view.SetValue(CommandProperty, value);
        }

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create("CommandParameter", typeof(object), typeof(TapCommandBehavior),
            default(object), BindingMode.OneWay, propertyChanged: OnCommandParameterChanged);

        public static object GetCommandParameter(BindableObject view)
        {
            return view.GetValue(CommandParameterProperty);
        }

        public static void SetCommandParameter(BindableObject view, object value)
        {
            view.SetValue(CommandParameterProperty, value);
        }

        static void OnCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Only a change from non-null to null removes the recognizer; setting null when no
            // command was set does nothing.
            if (oldValue != null && newValue == null)
            {
                RemoveTapGestureRecognizer(bindable);
                return;
            }

            var newCommand = (ICommand)newValue;
            if (newCommand != null)
            {
                // Replacing one command with another reuses the same recognizer, keeping any
                // parameter already set on it.
                EnsureTapGestureRecognizer(bindable).Command = newCommand;
            }
        }

        static void OnCommandParameterChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Runs even when no command is set, so a parameter set first creates the recognizer
            // that a later command then reuses.
            EnsureTapGestureRecognizer(bindable).CommandParameter = newValue;
        }

        static TapGestureRecognizer EnsureTapGestureRecognizer(BindableObject bindable)
        {
            // The cast throws InvalidCastException if the bindable object is not a View.
            var view = (View)bindable;
            // Picks the first TapGestureRecognizer on the view, including one added in markup.
            var tapGestureRecognizer = (TapGestureRecognizer)view.GestureRecognizers.FirstOrDefault(r => r is TapGestureRecognizer);
            if (tapGestureRecognizer == null)
            {
                tapGestureRecognizer = new TapGestureRecognizer();
                view.GestureRecognizers.Add(tapGestureRecognizer);
            }
            return tapGestureRecognizer;
        }

        static void RemoveTapGestureRecognizer(BindableObject bindable)
        {
            var view = (View)bindable;
            var tapGestureRecognizer = (TapGestureRecognizer)view.GestureRecognizers.FirstOrDefault(r => r is TapGestureRecognizer);
            if (tapGestureRecognizer != null)
            {
                // Removing the recognizer drops its parameter as well, so a later command gets a
                // fresh recognizer without the old parameter.
                view.GestureRecognizers.Remove(tapGestureRecognizer);
            }
        }
    }
}
