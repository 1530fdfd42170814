/*
 * Declares a class with only a public parameterless constructor and no other members.
 */
using Xamarin.Forms;

namespace SOLRELIO.GalreVik.Mobile.Common.Xamlib.Converters
{
    public class ItemTappedEventArgsConverter
    {
        public ItemTappedEventArgsConverter() { }
    }
}
