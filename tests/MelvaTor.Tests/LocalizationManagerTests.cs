/*
 * Tests LocalizationManager: T returns the text for the current culture or a fallback, SetCulture
 * resets to en-US on bad input, and every string resource exists in English and French with
 * matching placeholders.
 */
using System.Globalization;
using System.Linq;
using System.Reflection;
using MelvaTor.Helpers;
using Xunit;

namespace MelvaTor.Tests
{
    [Collection("Culture")]
    public class LocalizationManagerTests
    {
        [Fact]
        public void T_ReadsTheChosenLanguage_AndFallsBackForUnknownKeys()
        {
            LocalizationManager.SetCulture("fr-FR");
            Assert.Equal("Réessayer", LocalizationManager.T("Dl_BtnRetry", "Retry"));
            Assert.Equal("Connexion au serveur…", LocalizationManager.T("Dl_Connecting"));

            LocalizationManager.SetCulture("en-US");
            // A key that exists ignores the fallback argument, so "x" never shows up.
            Assert.Equal("Retry", LocalizationManager.T("Dl_BtnRetry", "x"));
            Assert.Equal("Connecting to the server…", LocalizationManager.T("Dl_Connecting", "Connexion au serveur…"));

            Assert.Equal("fallback", LocalizationManager.T("No_Such_Key", "fallback"));
            // With no fallback given, an unknown key returns the key itself.
            Assert.Equal("No_Such_Key", LocalizationManager.T("No_Such_Key"));
        }

        [Fact]
        public void SetCulture_BlankOrInvalidTag_FallsBackToEnglish()
        {
            LocalizationManager.SetCulture("fr-FR");
            LocalizationManager.SetCulture("  ");
            Assert.Equal("en-US", LocalizationManager.Culture.Name);

            LocalizationManager.SetCulture("fr-FR");
            LocalizationManager.SetCulture("not a culture!");
            Assert.Equal("en-US", LocalizationManager.Culture.Name);
        }

        [Fact]
        public void EveryDesignerKey_HasTextInBothLanguages_WithTheSamePlaceholders()
        {
            var strings = typeof(LocalizationManager).Assembly.GetType("MelvaTor.Resources.Strings");
            // Only string-typed static non-public properties are kept as text keys.
            var keys = strings!.GetProperties(BindingFlags.Static | BindingFlags.NonPublic)
                .Where(p => p.PropertyType == typeof(string)).Select(p => p.Name).ToList();
            // A lower bound stops the loop from passing with no keys at all when the type lookup
            // finds too few properties.
            Assert.True(keys.Count > 50);

            var en = new CultureInfo("en-US");
            var fr = new CultureInfo("fr-FR");
            foreach (var key in keys)
            {
                var enText = LocalizationManager.ResourceManager.GetString(key, en);
                var frText = LocalizationManager.ResourceManager.GetString(key, fr);
                Assert.False(string.IsNullOrEmpty(enText), key);
                Assert.False(string.IsNullOrEmpty(frText), key);
                // Lang_Ok may read the same in both languages.
                if (key != "Lang_Ok")
                    Assert.NotEqual(enText, frText);
                // Placeholders are compared as sorted lists, so a translation may reorder them:
                // "{1} of {0:N0}" gives "{0:N0},{1}".
                Assert.Equal(Placeholders(enText!), Placeholders(frText!));
            }
        }

        /// <summary>
        /// Matches {n} and {n:format}, sorts them and joins them with commas.
        /// </summary>
        private static string Placeholders(string text) =>
            string.Join(",", System.Text.RegularExpressions.Regex.Matches(text, @"\{\d+(:[^}]*)?\}").Select(m => m.Value).OrderBy(v => v));
    }
}
