/*
 * Keeps the API endpoint, dossier name, user name and password in the Xamarin.Forms application
 * Properties dictionary, each keyed by its property name, and exposes fixed sizes for lists.
 * Setters only change the in-memory dictionary, so SaveAsync must be awaited for the values to be
 * persisted. Reads go through GetValue.
 */
using System;
using System.Threading.Tasks;
using Settings = Xamarin.Forms.Application;

namespace SOLRELIO.GalreVik.Mobile.Common
{
    public class AppSettings
    {
        #region CREDENTIALS
        
        public string ApiEndPointUrl {
            get => GetValue<string>(nameof(this.ApiEndPointUrl));
            set => Settings.Current.Properties[nameof(this.ApiEndPointUrl)] = value;
        }

        public string ApiDossierName {
            get => GetValue<string>(nameof(this.ApiDossierName));
            set => Settings.Current.Properties[nameof(this.ApiDossierName)] = value;
        }

        public string UserName {
            get => GetValue<string>(nameof(this.UserName));
            set => Settings.Current.Properties[nameof(this.UserName)] = value;
        }

        public string Password {
            get => GetValue<string>(nameof(this.Password));
            set => Settings.Current.Properties[nameof(this.Password)] = value;
        }
        #endregion

        #region LISTS
        /// <summary>
        /// Hard-coded values: these cannot be changed through the Properties dictionary.
        /// </summary>
        public int FixedListMaxCount { get => 500; }
        public int InfiniteListPageSize { get => 100; }
        public int InfiniteListThreshold { get => 20; }
        #endregion

        public async Task SaveAsync() {
            await Settings.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// Returns default(T), which is null for the string settings, when the key is missing or
        /// its stored object is not a T.
        /// </summary>
        private static T GetValue<T>(string key)
        {
            if (Settings.Current.Properties.TryGetValue(key, out object o) && o is T value)
            {
                return value;
            }
            return default;
        }
    }
}
