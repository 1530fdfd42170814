#pragma warning disable 1591

namespace GarmeLio.Views {
    
    
    public partial class LoginPage : global::Xamarin.Forms.ContentPage {
        
        public LoginPage() {
            this.InitializeComponent();
            this.UserNameEntry.Completed += new System.EventHandler((object sender, System.EventArgs e) => {
                    PasswordEntry.Focus();
                });
            PasswordEntry.Completed += new System.EventHandler((object sender, System.EventArgs e) => {
                    ((ViewModels.LoginViewModel)BindingContext).SignInCommand.Execute();
                });
        }
    }
}
#pragma warning restore 1591
