namespace GarmeLio.Views {
    
    
    public partial class LoginPage : global::Xamarin.Forms.ContentPage {
        
        public LoginPage() {
            // InitializeComponent must run first so the named entries exist before handlers
            // attach.
            this.InitializeComponent();
            this.UserNameEntry.Completed += (sender, e) => {
                    PasswordEntry.Focus();
                };
            // The cast throws unless BindingContext is a LoginViewModel when return is pressed.
            PasswordEntry.Completed += (sender, e) => {
                    ((ViewModels.LoginViewModel)BindingContext).SignInCommand.Execute();
                };
        }
    }
}
