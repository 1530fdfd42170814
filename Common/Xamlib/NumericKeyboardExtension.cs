/*
 * A XAML markup extension that always supplies Keyboard.Numeric; the non-generic interface method
 * forwards to the typed one, so both give the same keyboard.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLRELIO.GalreVik.Mobile.Common.Xamlib
{
    /// <summary>
    /// Extension XAML donnant le clavier numérique : Keyboard="{xlib:NumericKeyboard}"
    /// </summary>
    public class NumericKeyboardExtension : IMarkupExtension<Keyboard>
    {
        public Keyboard ProvideValue(IServiceProvider serviceProvider)
        {
            return Keyboard.Numeric;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
