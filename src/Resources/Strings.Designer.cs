namespace MelvaTor.Resources
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Strings
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager tmp = new global::System.Resources.ResourceManager("MelvaTor.Resources.Strings", typeof(Strings).Assembly);
                    resourceMan = tmp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
        internal static string Dl_BtnCancel {
            get {
                return ResourceManager.GetString("Dl_BtnCancel", resourceCulture);
            }
        }
        internal static string Dl_BtnClose {
            get {
                return ResourceManager.GetString("Dl_BtnClose", resourceCulture);
            }
        }
        internal static string Dl_BtnLaunchInstall {
            get {
                return ResourceManager.GetString("Dl_BtnLaunchInstall", resourceCulture);
            }
        }
        internal static string Dl_BtnRetry {
            get {
                return ResourceManager.GetString("Dl_BtnRetry", resourceCulture);
            }
        }
        internal static string Dl_Canceled {
            get {
                return ResourceManager.GetString("Dl_Canceled", resourceCulture);
            }
        }
        internal static string Dl_Connecting {
            get {
                return ResourceManager.GetString("Dl_Connecting", resourceCulture);
            }
        }
        internal static string Dl_Downloading {
            get {
                return ResourceManager.GetString("Dl_Downloading", resourceCulture);
            }
        }
        internal static string Dl_EtaPrefix {
            get {
                return ResourceManager.GetString("Dl_EtaPrefix", resourceCulture);
            }
        }
        internal static string Dl_Failed {
            get {
                return ResourceManager.GetString("Dl_Failed", resourceCulture);
            }
        }
        internal static string Dl_HideDetails {
            get {
                return ResourceManager.GetString("Dl_HideDetails", resourceCulture);
            }
        }
        internal static string Dl_Initializing {
            get {
                return ResourceManager.GetString("Dl_Initializing", resourceCulture);
            }
        }
        internal static string Dl_Launching {
            get {
                return ResourceManager.GetString("Dl_Launching", resourceCulture);
            }
        }
        internal static string Dl_PleaseWait {
            get {
                return ResourceManager.GetString("Dl_PleaseWait", resourceCulture);
            }
        }
        internal static string Dl_Ready {
            get {
                return ResourceManager.GetString("Dl_Ready", resourceCulture);
            }
        }
        internal static string Dl_ShowDetails {
            get {
                return ResourceManager.GetString("Dl_ShowDetails", resourceCulture);
            }
        }
        internal static string Dl_Title {
            get {
                return ResourceManager.GetString("Dl_Title", resourceCulture);
            }
        }
        internal static string Dl_Verifying {
            get {
                return ResourceManager.GetString("Dl_Verifying", resourceCulture);
            }
        }
        internal static string Dl_WindowTitle {
            get {
                return ResourceManager.GetString("Dl_WindowTitle", resourceCulture);
            }
        }
        internal static string DotNet_Checking {
            get {
                return ResourceManager.GetString("DotNet_Checking", resourceCulture);
            }
        }
        internal static string DotNet_Detected {
            get {
                return ResourceManager.GetString("DotNet_Detected", resourceCulture);
            }
        }
        internal static string DotNet_DownloadSuccessLaunch {
            get {
                return ResourceManager.GetString("DotNet_DownloadSuccessLaunch", resourceCulture);
            }
        }
        internal static string DotNet_Error_fmt {
            get {
                return ResourceManager.GetString("DotNet_Error_fmt", resourceCulture);
            }
        }
        internal static string DotNet_InstallExitCode_fmt {
            get {
                return ResourceManager.GetString("DotNet_InstallExitCode_fmt", resourceCulture);
            }
        }
        internal static string DotNet_InstallFailed {
            get {
                return ResourceManager.GetString("DotNet_InstallFailed", resourceCulture);
            }
        }
        internal static string DotNet_Installing {
            get {
                return ResourceManager.GetString("DotNet_Installing", resourceCulture);
            }
        }
        internal static string DotNet_InstallSuccess {
            get {
                return ResourceManager.GetString("DotNet_InstallSuccess", resourceCulture);
            }
        }
        internal static string DotNet_NotFound {
            get {
                return ResourceManager.GetString("DotNet_NotFound", resourceCulture);
            }
        }
        internal static string Lang_Cancel {
            get {
                return ResourceManager.GetString("Lang_Cancel", resourceCulture);
            }
        }
        internal static string Lang_Label {
            get {
                return ResourceManager.GetString("Lang_Label", resourceCulture);
            }
        }
        internal static string Lang_Ok {
            get {
                return ResourceManager.GetString("Lang_Ok", resourceCulture);
            }
        }
        internal static string Lang_Title {
            get {
                return ResourceManager.GetString("Lang_Title", resourceCulture);
            }
        }
        internal static string Log_ArchiveExtracted {
            get {
                return ResourceManager.GetString("Log_ArchiveExtracted", resourceCulture);
            }
        }
        internal static string Log_BootstrapperStarted {
            get {
                return ResourceManager.GetString("Log_BootstrapperStarted", resourceCulture);
            }
        }
        internal static string Log_Connecting {
            get {
                return ResourceManager.GetString("Log_Connecting", resourceCulture);
            }
        }
        internal static string Log_DownloadCanceled {
            get {
                return ResourceManager.GetString("Log_DownloadCanceled", resourceCulture);
            }
        }
        internal static string Log_DownloadCompleted {
            get {
                return ResourceManager.GetString("Log_DownloadCompleted", resourceCulture);
            }
        }
        internal static string Log_DownloadFailed {
            get {
                return ResourceManager.GetString("Log_DownloadFailed", resourceCulture);
            }
        }
        internal static string Log_DownloadStreamClosed {
            get {
                return ResourceManager.GetString("Log_DownloadStreamClosed", resourceCulture);
            }
        }
        internal static string Log_ExecutablesFound {
            get {
                return ResourceManager.GetString("Log_ExecutablesFound", resourceCulture);
            }
        }
        internal static string Log_ExtractingTo_fmt {
            get {
                return ResourceManager.GetString("Log_ExtractingTo_fmt", resourceCulture);
            }
        }
        internal static string Log_InstallerReturnedCode_fmt {
            get {
                return ResourceManager.GetString("Log_InstallerReturnedCode_fmt", resourceCulture);
            }
        }
        internal static string Log_Item_Dir_fmt {
            get {
                return ResourceManager.GetString("Log_Item_Dir_fmt", resourceCulture);
            }
        }
        internal static string Log_Item_File_fmt {
            get {
                return ResourceManager.GetString("Log_Item_File_fmt", resourceCulture);
            }
        }
        internal static string Log_LauncherFailed {
            get {
                return ResourceManager.GetString("Log_LauncherFailed", resourceCulture);
            }
        }
        internal static string Log_NetworkErrorRetry_fmt {
            get {
                return ResourceManager.GetString("Log_NetworkErrorRetry_fmt", resourceCulture);
            }
        }
        internal static string Log_NoExecutableFound {
            get {
                return ResourceManager.GetString("Log_NoExecutableFound", resourceCulture);
            }
        }
        internal static string Log_PreparingDownload {
            get {
                return ResourceManager.GetString("Log_PreparingDownload", resourceCulture);
            }
        }
        internal static string Log_ServerBusyRetry_fmt {
            get {
                return ResourceManager.GetString("Log_ServerBusyRetry_fmt", resourceCulture);
            }
        }
        internal static string Log_Summary_fmt {
            get {
                return ResourceManager.GetString("Log_Summary_fmt", resourceCulture);
            }
        }
        internal static string Log_TestUrlNotConfigured {
            get {
                return ResourceManager.GetString("Log_TestUrlNotConfigured", resourceCulture);
            }
        }
        internal static string Log_TimeoutRetry_fmt {
            get {
                return ResourceManager.GetString("Log_TimeoutRetry_fmt", resourceCulture);
            }
        }
        internal static string Log_ZipDeleted {
            get {
                return ResourceManager.GetString("Log_ZipDeleted", resourceCulture);
            }
        }
    }
}
