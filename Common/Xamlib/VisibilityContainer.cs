using Xamarin.Forms;

namespace SOLRELIO.GalreVik.Mobile.Common.Xamlib
{
    /// <summary>
    /// Conteneur dont le contenu n'est affiché que lorsque Visibility vaut CollapseIsVisible.
    /// (Pas un ContentView : les liaisons RelativeSource AncestorType=ContentView de son contenu visent la vue englobante.)
    /// </summary>
    public class VisibilityContainer : StackLayout
    {
        /// <summary>
        /// Both properties share one callback, so a change to either one recomputes IsVisible.
        /// </summary>
        public static readonly BindableProperty VisibilityProperty =
            BindableProperty.Create(
                nameof(Visibility),
                typeof(bool),
                typeof(VisibilityContainer),
                false,
                propertyChanged: OnVisibilityPropertyChanged);

        public static readonly BindableProperty CollapseIsVisibleProperty =
            BindableProperty.Create(
                nameof(CollapseIsVisible),
                typeof(bool),
                typeof(VisibilityContainer),
                true,
                propertyChanged: OnVisibilityPropertyChanged);

        /// <summary>
        /// Applies the defaults at once: Visibility false against CollapseIsVisible true starts
        /// hidden. IsVisible set directly is overwritten at the next change of either property.
        /// </summary>
        public VisibilityContainer()
        {
            UpdateIsVisible();
        }

        /// <summary>
        /// Valeur pilotant l'affichage
        /// </summary>
        public bool Visibility
        {
            get => (bool)GetValue(VisibilityProperty);
            set => SetValue(VisibilityProperty, value);
        }

        /// <summary>
        /// Valeur de Visibility pour laquelle le contenu est affiché (vrai par défaut)
        /// </summary>
        public bool CollapseIsVisible
        {
            get => (bool)GetValue(CollapseIsVisibleProperty);
            set => SetValue(CollapseIsVisibleProperty, value);
        }

        static void OnVisibilityPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((VisibilityContainer)bindable).UpdateIsVisible();
        }

        void UpdateIsVisible()
        {
            // Example: Visibility false with CollapseIsVisible false shows the content.
            IsVisible = Visibility == CollapseIsVisible;
        }
    }
}
