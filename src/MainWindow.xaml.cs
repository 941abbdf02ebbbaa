using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MelvaTor
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // Branche les handlers
            Loaded += MainWindow_Loaded;
            OkButton.Click += OkButton_Click;
            CancelButton.Click += CancelButton_Click;
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Pré-sélectionner selon la langue UI système
                var cur = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLowerInvariant();
                LanguageCombo.SelectedIndex = cur == "fr" ? 1 : 0;

                // Si une langue est déjà sauvegardée, l'afficher
                var saved = TryReadSavedLanguage();
                if (!string.IsNullOrWhiteSpace(saved))
                {
                    var item = LanguageCombo.Items
                        .OfType<ComboBoxItem>()
                        .FirstOrDefault(i => (i.Tag as string)?.Equals(saved, StringComparison.OrdinalIgnoreCase) == true);
                    if (item != null)
                        LanguageCombo.SelectedItem = item;
                }
            }
            catch { /* ignore */ }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var selected = (LanguageCombo.SelectedItem as ComboBoxItem)?.Tag as string ?? "en-US";
                SaveLanguage(selected);

                Application.Current.Properties["Lang"] = selected;
                Application.Current.Properties["LangAccepted"] = true;

                // Enchaîne sur la fenêtre de téléchargement
                var dl = new DownloadWindow();
                dl.Show();

                Close(); // ferme MainWindow sans MessageBox
            }
            catch
            {
                // En cas d’erreur, on signale quand même OK
                Application.Current.Properties["LangAccepted"] = true;
                var dl = new DownloadWindow();
                dl.Show();
                Close();
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Ne pas sauvegarder la langue sur Cancel
            Application.Current.Properties["LangAccepted"] = false;
            Close(); // ferme sans MessageBox
        }

        // ---------- Persistance en .txt sous %AppData%\GardaNor\NorbeVik\Bootstrapper\lang.txt ----------
        private static string GetLangStorePath()
        {
            var root = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            var dir = Path.Combine(root, "GardaNor", "NorbeVik", "Bootstrapper");
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, "lang.txt");
        }

        private static void SaveLanguage(string cultureTag)
        {
            File.WriteAllText(GetLangStorePath(), cultureTag ?? "en-US");
        }

        private static string? TryReadSavedLanguage()
        {
            var path = GetLangStorePath();
            if (File.Exists(path))
            {
                try { return File.ReadAllText(path).Trim(); }
                catch { }
            }
            return null;
        }
    }
}
