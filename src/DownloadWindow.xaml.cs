/*
 * Downloads a zip installer over HTTP with retries, extracts it into a temp folder and, when the
 * user clicks the same button again, makes sure .NET 8 is present before starting the extracted
 * executable. StartDownloadAsync drives the whole pass: DownloadWithProgressHttpAsync streams the
 * file and feeds UpdateStats, then ExtractZipAsync unpacks it. The Cancel button has two roles,
 * chosen by the _isDownloading and _isLaunching flags: it stops a running download or launches the
 * installer once the download is done. Every UI update goes through DispatcherSafeInvoke, and
 * AppendDetail writes each line both to the details box and to a log file.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using MelvaTor.Helpers;

namespace MelvaTor
{
    public partial class DownloadWindow : Window
    {
        private const string DOWNLOAD_URL = "https://updates.example/updates/updates/current/NorbeVikSetup.zip";
        private const string LocalFileName = "NorbeVikSetup.zip";

        /// <summary>
        /// One client serves every attempt and every retry, so its User-Agent and 120-second
        /// timeout set in the constructor apply to all requests.
        /// </summary>
        private readonly HttpClient _http = new HttpClient();
        /// <summary>
        /// A new source is created on each StartDownloadAsync pass; it is cancelled by the Cancel
        /// button and by closing the window.
        /// </summary>
        private CancellationTokenSource _cts;

        /// <summary>
        /// Set while the launch branch of CancelButton_Click runs, so repeated clicks are ignored
        /// until that branch resets it or the window closes.
        /// </summary>
        private bool _isLaunching = false;
        /// <summary>
        /// Chooses what a Cancel click does: while true it cancels the download, while false it
        /// runs the launch path.
        /// </summary>
        private bool _isDownloading = false;

        /// <summary>
        /// Byte count and time of the previous speed sample; StartDownloadAsync resets them and
        /// UpdateStats advances them.
        /// </summary>
        private long _lastBytes = 0;
        private DateTime _lastTick = DateTime.UtcNow;

        /// <summary>
        /// A fixed path in the temp folder, so every run deletes and overwrites the same file.
        /// </summary>
        private readonly string _tempDownloadPath;
        private string _selectedLangTag = "en-US";
        /// <summary>
        /// Built once in the constructor; AppendDetail appends to this file and ignores any write
        /// errors.
        /// </summary>
        private readonly string _logFilePath;

        public DownloadWindow()
        {
            InitializeComponent();

            _http.DefaultRequestHeaders.UserAgent.ParseAdd("NorbeVikBootstrapper/1.0");
            _http.Timeout = TimeSpan.FromSeconds(120);

            _tempDownloadPath = Path.Combine(Path.GetTempPath(), LocalFileName);

            _logFilePath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                @"GardaNor\NorbeVik\Bootstrapper\Bootstrapper.log"
            );
            // Creates the log folder up front so later appends do not fail on a missing directory;
            // if the folder already exists this does nothing.
            Directory.CreateDirectory(Path.GetDirectoryName(_logFilePath));

            // Loaded starts the first download, so the first pass begins only after the window's
            // controls exist.
            Loaded += DownloadWindow_Loaded;
            CancelButton.Click += CancelButton_Click;
            RetryButton.Click += RetryButton_Click;
            Closing += DownloadWindow_Closing;

            // expander headers localized on toggle
            DetailsExpander.Expanded += (_, __) => DetailsExpander.Header = LocalizationManager.T("Dl_HideDetails", "Hide details");
            // Both headers are re-read from LocalizationManager on each toggle, so they follow the
            // culture set in the Loaded handler.
            DetailsExpander.Collapsed += (_, __) => DetailsExpander.Header = LocalizationManager.T("Dl_ShowDetails", "Show details");
        }

        private void DownloadWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // get language from app properties if it exists, else fallback en-US
            try
            {
                // Only a non-blank string stored under "Lang" replaces the en-US default; a
                // missing key or a value of another type keeps the default.
                if (Application.Current.Properties.Contains("Lang") && Application.Current.Properties["Lang"] is string langPrimary && !string.IsNullOrWhiteSpace(langPrimary))
                    _selectedLangTag = langPrimary;
            }
            catch { /* ignore */ }

            // The culture must be set before ApplyLocalizedTexts and the download so that every
            // later T lookup uses it.
            LocalizationManager.SetCulture(_selectedLangTag);
            ApplyLocalizedTexts();
            // Fire-and-forget: StartDownloadAsync catches its own exceptions and shows failures in
            // the UI rather than throwing.
            _ = StartDownloadAsync();
        }

        /// <summary>
        /// Each T call passes an English fallback, which is shown when the key has no localized
        /// text.
        /// </summary>
        private void ApplyLocalizedTexts()
        {
            Title = LocalizationManager.T("Dl_WindowTitle", "Downloading setup…");
            RetryButton.Content = LocalizationManager.T("Dl_BtnRetry", "Retry");
            CancelButton.Content = LocalizationManager.T("Dl_BtnCancel", "Cancel");

            TitleText.Text = LocalizationManager.T("Dl_Title", "Downloading the installer");
            DetailsExpander.Header = LocalizationManager.T("Dl_ShowDetails", "Show details");
            StatusText.Text = LocalizationManager.T("Dl_Initializing", "Initializing…");
        }

        /// <summary>
        /// Used both on load and by Retry, so it resets the buttons, the progress state and the
        /// details box before each pass. It also decides how the Cancel button's role changes.
        /// </summary>
        private async Task StartDownloadAsync()
        {
            RetryButton.Visibility = Visibility.Collapsed;
            CancelButton.Content = LocalizationManager.T("Dl_BtnCancel", "Cancel");
            CancelButton.IsEnabled = true;

            // delete existing partial file
            try
            {
                // Removes a leftover zip so a failed earlier pass cannot leave a stale archive for
                // extraction; a delete failure is ignored because FileMode.Create truncates the
                // file later.
                if (File.Exists(_tempDownloadPath))
                    File.Delete(_tempDownloadPath);
            }
            catch { /* ignored */ }

            // A fresh source is needed because a source that was cancelled earlier stays
            // cancelled.
            _cts = new CancellationTokenSource();

            _isDownloading = true;
            // Resets the speed baseline so the first UpdateStats sample measures from the start of
            // this pass.
            _lastBytes = 0;
            _lastTick = DateTime.UtcNow;

            UpdateStatus(LocalizationManager.T("Dl_Initializing", "Initializing…"));
            SetProgress(0);

            ClearDetails();
            AppendDetail(LocalizationManager.T("Log_BootstrapperStarted", "Bootstrapper started."));
            AppendDetail(LocalizationManager.T("Log_PreparingDownload", "Preparing download…"));

            try
            {
                // Returns false only for HTTP outcomes it has already reported; network errors on
                // the last attempt and cancellation arrive here as exceptions.
                bool downloaded = await DownloadWithProgressHttpAsync(
                    url: DOWNLOAD_URL,
                    destinationFile: _tempDownloadPath,
                    token: _cts.Token
                );

                if (!downloaded)
                {
                    _isDownloading = false;
                    return; // status and Retry already set by the download
                }
                AppendDetail(LocalizationManager.T("Log_DownloadCompleted", "Download completed successfully."));

                UpdateStatus(LocalizationManager.T("Dl_Verifying", "Verifying file…"));

                // The same fixed folder is used later by CancelButton_Click to find the installer.
                var extractDir = GetExtractDir();
                AppendDetail(string.Format(CultureInfo.InvariantCulture, LocalizationManager.T("Log_ExtractingTo_fmt", "Extracting to: {0}"), extractDir));
                await ExtractZipAsync(_tempDownloadPath, extractDir);
                // ExtractZipAsync takes no token, so a Cancel click during extraction is only seen
                // here, after the files are already unpacked; the zip is then left in place.
                _cts.Token.ThrowIfCancellationRequested(); // Cancel clicked while verifying or extracting
                // Clearing the flag here means the next Cancel click takes the launch path instead
                // of cancelling.
                _isDownloading = false;

                // delete the downloaded zip after successful extraction
                try
                {
                    if (File.Exists(_tempDownloadPath))
                    {
                        File.Delete(_tempDownloadPath);
                        AppendDetail(LocalizationManager.T("Log_ZipDeleted", "Downloaded archive deleted."));
                    }
                }
                catch { /* ignored */ }

                AppendDetail(LocalizationManager.T("Log_ArchiveExtracted", "Archive extracted."));

                // From this point the Cancel button acts as the launch button, because
                // _isDownloading is false.
                UpdateStatus(LocalizationManager.T("Dl_Ready", "Ready."));
                SetProgress(100);

                // switch button to "Launch"
                CancelButton.Content = LocalizationManager.T("Dl_BtnLaunchInstall", "Launch installation");
            }
            catch (OperationCanceledException)
            {
                // The button text goes back to Cancel while Retry is shown, so a new pass can be
                // started.
                _isDownloading = false;
                AppendDetail(LocalizationManager.T("Log_DownloadCanceled", "Download canceled by user."));
                UpdateStatus(LocalizationManager.T("Dl_Canceled", "Canceled."));
                RetryButton.Visibility = Visibility.Visible;

                CancelButton.Content = LocalizationManager.T("Dl_BtnCancel", "Cancel");
            }
            catch (Exception ex)
            {
                // The message is shown to the user through the details box and also written to the
                // log file.
                _isDownloading = false;
                AppendDetail(LocalizationManager.T("Log_DownloadFailed", "Download failed."));
                AppendDetail(ex.GetType().Name + ": " + ex.Message);
                UpdateStatus(LocalizationManager.T("Dl_Failed", "Failed to download. Please try again."));
                RetryButton.Visibility = Visibility.Visible;

                CancelButton.Content = LocalizationManager.T("Dl_BtnCancel", "Cancel");
            }
        }

        /// <summary>
        /// Tries the request up to maxAttempts times and retries network errors and 500, 503 and
        /// 429 answers. Once a success status is received, the body is streamed to disk and true is
        /// returned; other error statuses return false after the UI is updated.
        /// </summary>
        private async Task<bool> DownloadWithProgressHttpAsync(string url, string destinationFile, CancellationToken token)
        {
            var directory = Path.GetDirectoryName(destinationFile);
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                Directory.CreateDirectory(directory);

            const int maxAttempts = 6;          // 1 initial + 5 retries

            // Started once before the loop, so the duration in the final log line includes failed
            // attempts and backoff waits.
            var sw = Stopwatch.StartNew();
            for (int attempt = 1; attempt <= maxAttempts; attempt++)
            {
                // Inform UI
                if (attempt == 1)
                    UpdateStatus(LocalizationManager.T("Dl_Connecting", "Connexion au serveur…"));
                else
                    UpdateStatus(string.Format(CultureInfo.InvariantCulture, LocalizationManager.T("Dl_Retrying", "Nouvelle tentative {0}/{1}…"), attempt, maxAttempts));

                // A new request is built for each attempt because an HttpRequestMessage cannot be
                // sent twice.
                var request = new HttpRequestMessage(HttpMethod.Get, url);

                HttpResponseMessage response = null;
                try
                {
                    // ResponseHeadersRead returns as soon as the headers arrive, so the body is
                    // read in chunks below instead of being buffered. On the last attempt the
                    // catch filter fails and an HttpRequestException reaches StartDownloadAsync's
                    // general catch.
                    response = await _http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token);
                }
                catch (HttpRequestException) when (attempt < maxAttempts)
                {
                    // network-level failure (DNS, connection reset...) -> backoff then retry
                    AppendDetail(string.Format(CultureInfo.InvariantCulture, LocalizationManager.T("Log_NetworkErrorRetry_fmt","Opération échouée, nouvelle tentative ({0}/{1}) …"), attempt, maxAttempts));
                    // With no response there is no Retry-After, so only the exponential backoff
                    // applies; the delay uses the token, so cancelling during the wait throws
                    // OperationCanceledException.
                    await Task.Delay(GetRetryDelay(null, attempt), token);
                    continue;
                }
                // treat 500 explicitly as retryable
                var code = response.StatusCode;
                // Only these three statuses are retried; any other non-success status ends the
                // download at once.
                if (code == System.Net.HttpStatusCode.InternalServerError /* 500 */
                    || code == System.Net.HttpStatusCode.ServiceUnavailable /* 503 */
                    || code == System.Net.HttpStatusCode.TooManyRequests)    /* 429 */
                {
                    // Before the last attempt the response is released and the loop waits; on the
                    // last attempt it gives up and returns false with Retry shown.
                    if (attempt < maxAttempts)
                    {
                        AppendDetail(string.Format(CultureInfo.InvariantCulture, LocalizationManager.T("Log_ServerBusyRetry_fmt", "Erreur serveur {0}, nouvelle tentative ({1}/{2}) …"), code, attempt, maxAttempts));
                        response.Dispose(); // the headers stay readable
                        // honor Retry-After if present
                        await Task.Delay(GetRetryDelay(response, attempt), token);
                        continue;
                    }

                    AppendDetail(LocalizationManager.T("Log_RetriesExhausted", "Tous les essais ont été infructueux. Affichage, de la page de diagnostique. Aidez-nous à améliorer le téléchargement en choisissant ‘Envoyer un rapport’."));
                    UpdateStatus(LocalizationManager.T("Dl_RetriesExhausted", "Erreur durant le téléchargement du programme d'install. Aidez-nous à améliorer le téléchargement en choisissant ‘Envoyer un rapport’."));
                    RetryButton.Visibility = Visibility.Visible;
                    response.Dispose();
                    return false;
                }
                else if (!response.IsSuccessStatusCode)
                {
                    // non-retryable HTTP statuses (4xx except 429)
                    AppendDetail(string.Format(CultureInfo.InvariantCulture, LocalizationManager.T("Log_HttpError", "Erreur HTTP {0}."), response.StatusCode));
                    // StartDownloadAsync relies on this status text and the visible Retry button
                    // being set before false is returned.
                    UpdateStatus(LocalizationManager.T("Dl_HttpFailed", "Erreur lors du téléchargement du fichier. Cliquez sur ‘Réessayer’ pour relancer la tentative."));
                    RetryButton.Visibility = Visibility.Visible;
                    response.Dispose();
                    return false;
                }

                // Disposes the response, the network stream and the file together; FileMode.Create
                // truncates any existing file at the destination.
                using (response)
                using (var stream = await response.Content.ReadAsStreamAsync())
                using (var fileStream = new FileStream(destinationFile, FileMode.Create, FileAccess.Write, FileShare.None, 81920, true))
                {
                    // A missing Content-Length gives -1, which switches the bar to indeterminate
                    // and makes UpdateStats show dashes instead of a total and a percentage.
                    var totalBytes = response.Content.Headers.ContentLength ?? -1L;

                    var buffer = new byte[81920];
                    long readSoFar = 0;
                    int read;

                    UpdateStatus(LocalizationManager.T("Dl_Downloading", "Downloading TORVADOR BelneLin SYVEREL™ Tools installer…"));
                    AppendDetail(LocalizationManager.T("Log_DownloadStarted", "Download started…"));
                    if (totalBytes > 0)
                        AppendDetail(string.Format(CultureInfo.InvariantCulture, LocalizationManager.T("Log_ContentSize_fmt", "Content length: {0} MB"), ToMB(totalBytes).ToString("F2", CultureInfo.InvariantCulture)));
                    else
                        SetIndeterminate();

                    while (true)
                    {
                        // Checked on every chunk so a Cancel click stops the loop between reads,
                        // and ReadAsync and WriteAsync also receive the token.
                        token.ThrowIfCancellationRequested();

                        read = await stream.ReadAsync(buffer, 0, buffer.Length, token);
                        if (read == 0)
                            break;

                        await fileStream.WriteAsync(buffer, 0, read, token);
                        readSoFar += read;

                        // Called for every chunk; UpdateStats itself limits how often it
                        // recomputes and refreshes the UI.
                        UpdateStats(readSoFar, totalBytes, sw.Elapsed);
                    }

                    // Flushes before the using block closes the file, so a cancellation during the
                    // flush is still raised as OperationCanceledException.
                    await fileStream.FlushAsync(token);
                }

                // success
                AppendDetail(string.Format(CultureInfo.InvariantCulture, LocalizationManager.T("Log_DownloadTook_fmt", "Téléchargement terminé en {0:F1}s."), sw.Elapsed.TotalSeconds));
                // Each pass of the loop ends in a return, a continue or an exception, so the loop
                // repeats only through the retry branches.
                return true;
            }

            // out of loop must be unreachable because we always return or throw
            throw new InvalidOperationException("Unexpected download retry exit.");
        }

        /// <summary>
        /// Uses the order Retry-After delta, then Retry-After date, then exponential backoff. For
        /// example, attempt 3 without the header waits 2^3 = 8 s plus 0–999 ms, so between 8.0 and
        /// just under 9 s.
        /// </summary>
        private static TimeSpan GetRetryDelay(HttpResponseMessage response, int attempt)
        {
            // Honor Retry-After if exists (sec or date)
            if (response?.Headers?.RetryAfter?.Delta is TimeSpan deltaFromRetryAfter && deltaFromRetryAfter > TimeSpan.Zero)
                return deltaFromRetryAfter;

            // A date that is already past gives a zero or negative delay and falls through to the
            // backoff.
            if (response?.Headers?.RetryAfter?.Date is DateTimeOffset when)
            {
                var delay = when - DateTimeOffset.UtcNow;
                if (delay > TimeSpan.Zero) return delay;
            }

            // Exponential backoff with jitter
            var baseSeconds = Math.Pow(2, attempt);                    // 2,4,8,16...
            // Random.Shared can be used from any thread, so no Random instance needs to be stored.
            var jitterMs = Random.Shared.Next(0, 1000);               // 0-1s jitter
            return TimeSpan.FromSeconds(baseSeconds) + TimeSpan.FromMilliseconds(jitterMs);
        }

        /// <summary>
        /// Clears the target folder, then unpacks every entry on a worker thread and logs each
        /// item. Afterwards it lists the executables it finds, for the log only.
        /// </summary>
        private async Task ExtractZipAsync(string zipPath, string extractDir)
        {
            try
            {
                // Removes files from an earlier run so they do not mix with the new archive; if
                // the delete fails, it goes on anyway and overwrite: true replaces matching files.
                if (Directory.Exists(extractDir))
                    Directory.Delete(extractDir, true);
            }
            catch { /* best effort */ }

            Directory.CreateDirectory(extractDir);

            // Runs on a thread-pool thread to keep the window responsive; its AppendDetail calls
            // reach the UI through Dispatcher.Invoke and wait for it.
            await Task.Run(() =>
            {
                using (var archive = ZipFile.OpenRead(zipPath))
                {
                    int fileCount = 0;
                    int dirCount = 0;
                    foreach (var entry in archive.Entries)
                    {
                        // Treats an entry as a folder when its full name ends with a slash or its
                        // file name part is empty, for example "docs/".
                        bool isDir = entry.FullName.EndsWith("/", StringComparison.Ordinal) || string.IsNullOrEmpty(entry.Name);

                        // Any entry whose resolved path falls outside extractDir throws here; the
                        // exception passes through Task.Run to StartDownloadAsync's general catch
                        // and shows as a failed download.
                        var destinationPath = GetSafeExtractPath(extractDir, entry.FullName);

                        if (isDir)
                        {
                            Directory.CreateDirectory(destinationPath);
                            dirCount++;
                            AppendDetail(string.Format(CultureInfo.InvariantCulture, LocalizationManager.T("Log_Item_Dir_fmt", "Dir  : {0}"), destinationPath));
                        }
                        else
                        {
                            // Creates the parent folders because an archive may list a file
                            // without a separate entry for its folder.
                            Directory.CreateDirectory(Path.GetDirectoryName(destinationPath));
                            entry.ExtractToFile(destinationPath, overwrite: true);
                            fileCount++;
                            AppendDetail(string.Format(CultureInfo.InvariantCulture, LocalizationManager.T("Log_Item_File_fmt", "File : {0}"), destinationPath));
                        }
                    }
                    AppendDetail(string.Format(CultureInfo.InvariantCulture, LocalizationManager.T("Log_Summary_fmt", "Summary → Dirs: {0}, Files: {1}"), dirCount, fileCount));
                }
            });

            try
            {
                // The search is only used for log lines; any error here is ignored and does not
                // change the result of the extraction.
                var exes = Directory.GetFiles(extractDir, "*.exe", SearchOption.AllDirectories);
                if (exes != null && exes.Length > 0)
                {
                    if (exes.Length == 1)
                    {
                        AppendDetail(string.Format(CultureInfo.InvariantCulture, "{0} {1}", 
                            LocalizationManager.T("Log_ExecutablesFound", "Executables found:"), exes[0]));
                    }
                    else
                    {
                        AppendDetail(LocalizationManager.T("Log_ExecutablesFound", "Executables found:"));
                        foreach (var p in exes)
                            AppendDetail("  - " + p);
                    }
                }
                else
                {
                    AppendDetail(LocalizationManager.T("Log_NoExecutableFound", "No executable found in archive."));
                }
            }
            catch { /* ignore */ }
        }

        /// <summary>
        /// Turns zip separators into the platform separator and resolves the full path. For
        /// example, base C:\Temp\X and entry "bin/app.dll" give C:\Temp\X\bin\app.dll, while an
        /// entry that resolves above the base throws.
        /// </summary>
        private static string GetSafeExtractPath(string baseDir, string entryFullName)
        {
            var destPath = Path.GetFullPath(Path.Combine(baseDir, entryFullName.Replace('/', Path.DirectorySeparatorChar)));
            var baseFull = Path.GetFullPath(baseDir);

            if (!destPath.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException("Zip entry path escapes extraction directory.");

            return destPath;
        }

        /// <summary>
        /// Shared by extraction and by the launch path, so both use the same folder in the user's
        /// temp directory.
        /// </summary>
        private static string GetExtractDir()
        {
            return Path.Combine(Path.GetTempPath(), "NorbeVikSetup");
        }

        /// <summary>
        /// Works out the speed from the bytes and time since the last sample, then the size text,
        /// the remaining time and the percentage, and sends them to the UI in one dispatch.
        /// Example: 5 MiB read in 0.5 s gives 10.0 MB/s; with 40 of 100 MiB read, the remaining 60
        /// MiB take 6 s and the bar shows 40%.
        /// </summary>
        private void UpdateStats(long read, long total, TimeSpan elapsed)
        {
            // speed calculated between 2 ticks (at least 100 ms apart; the last chunk always counts)
            var now = DateTime.UtcNow;
            // Skips samples less than 100 ms apart unless the final chunk has arrived; with an
            // unknown total (-1), read never equals total, so this limit always applies.
            if ((now - _lastTick).TotalSeconds < 0.1 && read != total)
                return;
            double deltaBytes = read - _lastBytes;
            // The 0.1 s floor covers the final chunk, which can arrive sooner than the usual 100
            // ms gap and would otherwise give a very large speed or a division by zero.
            double deltaSeconds = Math.Max(0.1, (now - _lastTick).TotalSeconds);
            double bytesPerSec = deltaBytes / deltaSeconds;
            _lastTick = now;
            _lastBytes = read;

            double mbps = bytesPerSec / (1024d * 1024d);
            string speedText = $"{mbps:F1} MB/s";

            // Example: 40 MiB read of 100 MiB gives "40.0 MB / 100.0 MB"; with no known total the
            // second part is a dash.
            string sizeText = $"{ToMB(read):F1} MB / {(total > 0 ? ToMB(total).ToString("F1") + " MB" : "—")}";
            string etaText = LocalizationManager.T("Dl_EtaPrefix", "ETA") + " —";

            // The remaining time is only computed with a known total and a speed above 1 byte/s;
            // otherwise the dash text set above is kept.
            if (total > 0 && bytesPerSec > 1)
            {
                var remaining = (total - read) / bytesPerSec; // seconds
                var eta = TimeSpan.FromSeconds(remaining);
                etaText = $"{LocalizationManager.T("Dl_EtaPrefix", "ETA")} {Math.Max(0, (int)eta.TotalSeconds)} s";
            }

            DispatcherSafeInvoke(() =>
            {
                SizeText.Text = sizeText;
                SpeedText.Text = speedText;
                EtaText.Text = etaText;

                if (total > 0)
                {
                    // Rounded to the nearest whole percent, for example 1 of 3 bytes gives 33.33
                    // and shows 33%.
                    int percent = (int)Math.Round(read * 100.0 / total);
                    PercentText.Text = $"{percent}%";
                    MainProgress.Value = percent;
                }
                else
                {
                    PercentText.Text = "—";
                }
            });
        }

        private static double ToMB(long bytes) => bytes / 1024d / 1024d;

        /// <summary>
        /// The bar is clamped to 0–100, while the text changes only for values inside that range;
        /// SetProgress(150) fills the bar and leaves the text as it was.
        /// </summary>
        private void SetProgress(int value)
        {
            DispatcherSafeInvoke(() =>
            {
                MainProgress.IsIndeterminate = false;
                MainProgress.Value = Math.Max(0, Math.Min(100, value));

                if (value is >= 0 and <= 100)
                    PercentText.Text = $"{value}%";
            });
        }

        /// <summary>
        /// Used when the server sends no Content-Length; the next SetProgress call turns the
        /// indeterminate mode off again.
        /// </summary>
        private void SetIndeterminate()
        {
            DispatcherSafeInvoke(() =>
            {
                MainProgress.IsIndeterminate = true;
                PercentText.Text = "—";
            });
        }

        /// <summary>
        /// Each status change is also added to the details box and the log file, so the details
        /// keep a history of the statuses.
        /// </summary>
        private void UpdateStatus(string text)
        {
            DispatcherSafeInvoke(() =>
            {
                StatusText.Text = text;
                AppendDetail(text);
            });
        }

        /// <summary>
        /// The timestamp is taken when this method is called, before the dispatch, so lines from
        /// the worker thread keep the time they were produced.
        /// </summary>
        private void AppendDetail(string line)
        {
            var now = DateTime.Now.ToString("HH:mm:ss");
            var full = $"[{now}] {line}";

            DispatcherSafeInvoke(() =>
            {
                DetailsText.AppendText(full + Environment.NewLine);
                DetailsText.ScrollToEnd();
            });

            try
            {
                // Written from the calling thread, which can be the extraction worker; the file is
                // opened and closed for each line.
                File.AppendAllText(_logFilePath, full + Environment.NewLine);
            }
            catch { /* ignore file logging errors */ }
        }

        private void ClearDetails()
        {
            DispatcherSafeInvoke(() =>
            {
                DetailsText.Clear();
            });
        }

        /// <summary>
        /// async void because it is an event handler; every failure is handled inside it. When not
        /// downloading, it checks .NET 8, then starts the extracted installer and closes the
        /// window.
        /// </summary>
        private async void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (_isDownloading)
            {
                // download in progress -> request cancel
                try
                {
                    // Cancelling the token makes the pending read, write or delay throw, and
                    // StartDownloadAsync's OperationCanceledException catch restores the buttons.
                    _cts?.Cancel(); // enters OperationCanceledException catch
                }
                catch { }

                // disabled while the cancellation is handled
                CancelButton.IsEnabled = false;
                return;
            }

            // prevent reentrancy/double-clicks
            if (_isLaunching)
                return;

            // Set before the first await; every path that keeps the window open resets it, along
            // with the button and the cursor.
            _isLaunching = true;

            // UI "busy" feedback
            var oldContent = CancelButton.Content;
            CancelButton.IsEnabled = false;
            CancelButton.Content = LocalizationManager.T("Dl_PleaseWait", "Please wait…");
            // Each path that returns without closing the window resets the cursor to null so the
            // wait cursor does not stay.
            Mouse.OverrideCursor = Cursors.Wait;

            try
            {
                var extractDir = GetExtractDir();
                // Looks for a fixed file name at the root first, then for any executable under the
                // folder; returns null when none exist or the search fails.
                var fullPath = FindInstallerExe(extractDir);

                if (string.IsNullOrEmpty(fullPath) || !File.Exists(fullPath))
                {
                    AppendDetail(LocalizationManager.T("Log_NoExecutableFound", "No executable found in archive."));
                    CancelButton.Content = oldContent;
                    CancelButton.IsEnabled = true;
                    _isLaunching = false;
                    Mouse.OverrideCursor = null;
                    return;
                }

                // ensure .NET 8 is installed, if not, install it
                UpdateStatus(LocalizationManager.T("DotNet_Checking", "Checking for .NET 8…"));
                // The helper receives AppendDetailAsync so its progress lines appear in the
                // details box and the log file.
                bool dotNetOk = await DotNetHelper.EnsureDotNet8Installed(AppendDetailAsync);
                if (!dotNetOk)
                {
                    AppendDetail(LocalizationManager.T("DotNet_InstallFailed", "Failed to install .NET 8. Please download it manually:"));
                    AppendDetail("→ https://dotnet.microsoft.com/fr-fr/download/dotnet/8.0");
                    UpdateStatus(LocalizationManager.T("DotNet_InstallFailed", "Failed to install .NET 8. Please download it manually:"));
                    CancelButton.Content = oldContent;
                    CancelButton.IsEnabled = true;
                    _isLaunching = false;
                    Mouse.OverrideCursor = null;
                    return;
                }
                else
                {
                    AppendDetail(LocalizationManager.T("DotNet_InstallSuccess", ".NET 8 installed successfully."));
                    UpdateStatus(LocalizationManager.T("DotNet_InstallSuccess", ".NET 8 installed successfully."));
                }

                // launch
                UpdateStatus(LocalizationManager.T("Dl_Launching", "Launching installer…"));
                var psi = new ProcessStartInfo
                {
                    FileName = fullPath,
                    UseShellExecute = true,
                    WorkingDirectory = Path.GetDirectoryName(fullPath) ?? ""
                };

                // With UseShellExecute the shell starts the file; Process.Start can return null
                // when no new process handle is given back, which is handled like a cancelled
                // launch.
                var process = Process.Start(psi);
                if (process is null)
                {
                    // user clicked "No" in UAC without exception -> same treatment
                    AppendDetail(LocalizationManager.T("Log_InstallCanceled", "Installation canceled by user (UAC refused)."));
                    UpdateStatus(LocalizationManager.T("Dl_InstallCanceled", "Installation canceled."));
                    await Task.Delay(2000);
                    Close();
                    return;
                }

                Close();
            }
            catch (System.ComponentModel.Win32Exception wex) when (wex.NativeErrorCode == 1223)
            {
                // This native error code is handled with the same cancellation messages as a null
                // process; after a two-second pause the window closes.
                AppendDetail(LocalizationManager.T("Log_InstallCanceled", "Installation canceled by user (UAC refused)."));
                UpdateStatus(LocalizationManager.T("Dl_InstallCanceled", "Installation canceled."));
                await Task.Delay(2000);
                CancelButton.Content = oldContent;
                CancelButton.IsEnabled = true;
                _isLaunching = false;
                Mouse.OverrideCursor = null;
                Close();
                return;
            }
            catch (Exception ex)
            {
                // restore UI on errors
                AppendDetail(LocalizationManager.T("Log_LauncherFailed", "Failed to launch installer."));
                AppendDetail(ex.GetType().Name + ": " + ex.Message);
                CancelButton.Content = oldContent;
                CancelButton.IsEnabled = true;
                _isLaunching = false;
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Wraps the synchronous AppendDetail as a Task-returning callback for
        /// EnsureDotNet8Installed.
        /// </summary>
        private async Task AppendDetailAsync(string msg) { AppendDetail(msg); await Task.CompletedTask; }
        /// <summary>
        /// Starts a new full pass, which deletes the earlier zip and creates a new cancellation
        /// source.
        /// </summary>
        private void RetryButton_Click(object sender, RoutedEventArgs e)
        {
            _ = StartDownloadAsync();
        }

        /// <summary>
        /// Closing cancels a running download but does not stop the window from closing.
        /// </summary>
        private void DownloadWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e) { if (_isDownloading) { try { _cts?.Cancel(); } catch { } } }

        /// <summary>
        /// Any error, such as a missing folder, is caught and returns null, which the caller
        /// reports as no executable found.
        /// </summary>
        private static string FindInstallerExe(string root)
        {
            try
            {
                var preferred = Path.Combine(root, "MelvaTor.exe");
                if (File.Exists(preferred)) return preferred;

                // When several executables exist, the first one returned by the file search is
                // used.
                var exes = Directory.GetFiles(root, "*.exe", SearchOption.AllDirectories);
                if (exes != null && exes.Length > 0) return exes[0];
            }
            catch { }
            return null;
        }

        /// <summary>
        /// On the UI thread the action runs at once; from another thread Invoke blocks the caller
        /// until the UI thread runs the action at Background priority.
        /// </summary>
        private void DispatcherSafeInvoke(Action action)
        {
            if (Dispatcher.CheckAccess()) action();
            else Dispatcher.Invoke(action, DispatcherPriority.Background);
        }
    }
}
