/*
 * Drives a simulated device through start-up, connection settings, sign-in and the home page,
 * asserting only on the text of its screen. The settings preset given to each Device decides which
 * page start-up lands on, and each Device is disposed by its using statement.
 */
using Xunit;

namespace GarmeLio.Tests
{
    /// <summary>Start, app settings, sign in, home.</summary>
    public class StartSignInTests
    {
        [Fact]
        public void Start_signs_in_again_or_asks_for_what_is_missing()
        {
            using (var device = new Device(Device.Settings.SignedIn))
                Assert.Contains("=== Mouvement de stocks ===", device.Screen);
            using (var device = new Device(Device.Settings.Server))
                Assert.Contains("=== Se connecter ===", device.Screen);
            using (var device = new Device(Device.Settings.None))
                Assert.Contains("=== Paramètres de connexion ===", device.Screen);
            // Even with a stored sign-in, the extra arguments raise the minimum app version to
            // 9.0, and start-up is then expected to end on a communication error instead of the
            // home page.
            using (var device = new Device(Device.Settings.SignedIn, "--AppVersionMin", "9.0"))
                Assert.Contains("Erreur de communication", device.Screen);
        }

        [Fact]
        public void App_settings_are_checked_then_saved()
        {
            using var device = new Device(Device.Settings.None);
            Assert.Contains("L'adresse du serveur n'est pas renseignée.", device.Screen);

            // An address on port 9 is expected to be unreachable, so the settings page stays open
            // with a connection error; the same fields are then reused with the device's own Url.
            device.Type("(Adresse du serveur)", "http://127.0.0.1:9");
            device.Type("(Dossier)", "DEMO");
            device.Tap("button OK");
            Assert.Contains("=== Paramètres de connexion ===", device.Screen);
            Assert.Contains("Impossible de joindre le serveur", device.Screen);

            device.Type("(Adresse du serveur)", device.Url);
            device.Tap("button OK");
            Assert.Contains("=== Se connecter ===", device.Screen);
            // The sign-in page is expected to show the server address joined to the folder DEMO
            // typed earlier, so the folder survives the second OK.
            Assert.Contains(device.Url + "/DEMO", device.Screen);
        }

        [Fact]
        public void Sign_in_with_the_return_keys()
        {
            using var device = new Device(Device.Settings.Server);
            // Enter presses the return key in a field: on the user name it moves focus to the
            // password, and on the password it submits.
            device.Enter("(Nom d'utilisateur)", "demo");
            Assert.Contains("(Mot de passe) (focused)", device.Screen);
            device.Enter("(Mot de passe)", "faux");
            Assert.Contains("Nom d'utilisateur ou mot de passe incorrect.", device.Screen);

            device.Enter("(Mot de passe)", "demo");
            Assert.Contains("=== Mouvement de stocks ===", device.Screen);
            Assert.Contains("Démo GalreVik", device.Screen);
            Assert.Contains("GarmeLio 1.0.0", device.Screen);
            Assert.Contains("] demo", device.Screen);
        }

        [Fact]
        public void Home_starts_and_signs_out_after_confirmation()
        {
            using var device = new Device();
            device.Tap("menu Se déconnecter");
            // Answering Non keeps the user on home; only Oui signs out.
            device.Do("answer Non");
            Assert.Contains("=== Mouvement de stocks ===", device.Screen);
            device.Tap("menu Se déconnecter");
            device.Do("answer Oui");
            Assert.Contains("=== Se connecter ===", device.Screen);

            // A fresh Device with default settings starts on home, where Démarrer opens the
            // article page.
            using var again = new Device();
            again.Tap("button Démarrer");
            Assert.Contains("=== Article ===", again.Screen);
        }
    }
}
