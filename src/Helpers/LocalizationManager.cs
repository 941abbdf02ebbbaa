using System.Globalization;
using System.Resources;

namespace MelvaTor.Helpers
{
    /// <summary>
    /// Gestion des cultures et récupération des chaînes depuis Resources.Strings.
    /// API stable utilisée partout dans l'app.
    /// </summary>
    public static class LocalizationManager
    {
        /// <summary>Définit la culture (en-US/fr-FR). Si invalide → en-US.</summary>
        public static void SetCulture(string cultureTag)
        {
            try
            {
                Resources.Strings.Culture = new CultureInfo(
                    string.IsNullOrWhiteSpace(cultureTag) ? "en-US" : cultureTag);
            }
            catch
            {
                Resources.Strings.Culture = new CultureInfo("en-US");
            }
        }

        /// <summary>
        /// Récupère la chaîne pour l'identifiant 'key' depuis Resources.Strings.
        /// Fallback si clé absente/vide : 'fallback'.
        /// </summary>
        public static string T(string key, string fallback = null)
        {
            if (string.IsNullOrWhiteSpace(key))
                return fallback ?? string.Empty;

            try
            {
                var val = Resources.Strings.ResourceManager.GetString(key, Resources.Strings.Culture);
                if (!string.IsNullOrEmpty(val))
                    return val;
            }
            catch
            {
                // En cas d'erreur, on retombe sur le fallback
            }

            return fallback ?? key;
        }

        // Compat éventuelle avec code existant qui attend LocalizationManager.ResourceManager / Culture
        public static ResourceManager ResourceManager => Resources.Strings.ResourceManager;
        public static CultureInfo Culture => Resources.Strings.Culture ?? CultureInfo.CurrentUICulture;
    }
}
