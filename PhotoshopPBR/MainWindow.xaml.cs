/*
 * Drives a running Photoshop instance from a WPF window to create, convert, inspect and export PBR
 * master material documents, and keeps the window's controls in step with whichever Photoshop
 * document is active. The constructor checks the Photoshop install and version, builds the surface
 * tree, surface gallery, document-type lists and detail map tabs, restores settings from the
 * current user's registry and then starts two timers. A 250 ms timer polls the active document on
 * a pool thread and passes control updates through the Dispatcher, while a second timer makes
 * periodic backups of the active document. Most button handlers wrap the active document through
 * MasterMaterialDocumentFactory.FromPhotoshopDocument and make one call on the result, and
 * settings handlers write the full set of settings back through StoreSettings. The
 * _currentlyExporting flag, set by OnExport, makes both timer handlers stand aside during an
 * export.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using LORVIVIO.Interop.Adobe;
using LORVIVIO.Interop.Adobe.Photoshop;

using LORVIVIO.Pipeline.PBR;
using Documents = LORVIVIO.Pipeline.PBR.Documents;

namespace PhotoshopPBR
{

    public partial class MainWindow : LORVIVIO.Editor.Controls.RsMainWindow
    {

        /// <summary>
        /// Registry key under HKEY_CURRENT_USER where StoreSettings, RestoreSettings and
        /// ShowNewReleaseInfo read and write named values. Registry.SetValue creates the key when
        /// it is missing, but Registry.GetValue returns null rather than the given default when the
        /// key itself does not exist.
        /// </summary>
        private readonly String _pbrRegistryKey = @"HKEY_CURRENT_USER\Software\Solvitra\PhotoshopPBR";
        /// <summary>
        /// Starts true. In IsLatestVersionOfTool, an out-of-date executable then triggers a sync of
        /// the tool folder and a process exit; with false the check would only report success.
        /// </summary>
        private bool _isRequiredUpdate = true;

        /// <summary>
        /// Name of the active document as last seen by WatchPhotoshop. It is null until the first
        /// poll finds a document, and it is reset to "" so that the next poll treats any valid
        /// document as new. The tooltip handlers also build expected texture file names from it.
        /// </summary>
        private String _lastActiveDocName;

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so WatchPhotoshop must go
        /// through the Dispatcher for every control it touches.
        /// </summary>
        private System.Timers.Timer _watchPhotoshopTimer;
        /// <summary>
        /// Raises AutoBackup every Photoshop.Backup.IntervalInMilliseconds. Its Interval and
        /// Enabled are kept in step by RestoreSettings, OnBackupIntervalChanged and the
        /// enable/disable backup handlers.
        /// </summary>
        private System.Timers.Timer _backupTimer;

        /// <summary>
        /// True from the start of an export in OnExport until DoExport returns, or until the resize
        /// confirmation is declined. WatchPhotoshop and AutoBackup check it from their timer
        /// threads and do nothing while it is set, so they do not work on Photoshop documents in
        /// the middle of an export.
        /// </summary>
        private bool _currentlyExporting;
        /// <summary>
        /// Makes the first valid poll refresh the controls even though the name comparison sees no
        /// change, because that first poll both records and compares the same document name.
        /// </summary>
        private bool _justOpened = true;
        /// <summary>
        /// Held for the whole of WatchPhotoshop, since a System.Timers.Timer can raise Elapsed
        /// again on another thread before a slow previous tick, for example one waiting on
        /// Dispatcher.Invoke, has finished.
        /// </summary>
        private Object lockObject = new Object();
        /// <summary>
        /// Becomes true as the constructor's last step. The tab selection handlers test it because
        /// InitializeComponent and RestoreSettings change tab selections during startup. Storing
        /// settings then would write current control values over stored ones, such as
        /// ActiveMaterialTab, before RestoreSettings has read them.
        /// </summary>
        private bool _finishedOpening = false;

        /// <summary>
        /// Overrides the base window's context-help hook and opens the tool's help page through the
        /// shell, which hands the address to the default browser.
        /// </summary>
        protected override void HandleContextHelp()
        {
            Process.Start("https://wiki.example/index.php/Photoshop_PBR");
        }

        /// <summary>
        /// Startup runs in a fixed order. First come the temp export folder and the XAML controls,
        /// then the Photoshop install and version checks, either of which can end the process. Next
        /// are Photoshop.Initialize and the surface, detail map and document-type lists, followed
        /// by the default export folder, the update and release-note checks and the restored
        /// settings. After that come the dependent control states, the timers, the tooltips and the
        /// icons, with _finishedOpening set last.
        /// </summary>
        public MainWindow()
        {
            // Create temporary export directory if it does not already exist
            Directory.CreateDirectory(Export.TempExportDirectory);
            
            // InitializeComponent creates the XAML controls. Checked and SelectionChanged handlers
            // can already fire inside it, before every named control field has been assigned,
            // which is why several handlers below test controls for null.
            InitializeComponent();
            // Shows the base window's status area; WatchPhotoshop writes the active document's
            // title into StatusContent.
            this.ShowStatusText = true;

            // Environment.Exit ends the process at once, so nothing after a failed install or
            // version check runs. Both checks exit with code 0 after their message box.
            if (!PhotoshopApplication.IsInstalled())
            {
                MessageBox.Show(
                    "You must have Adobe Photoshop installed to run this application!  Quitting.",
                    "Photoshop PBR",
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand
                );
                System.Environment.Exit(0);
            }

            // Set Window owner to parent Photoshop process
            IntPtr windowHandle = Photoshop.Application.GetWindowHandle();
            // Making the Photoshop main window the owner keeps this window in front of
            // Photoshop's.
            var helper = new System.Windows.Interop.WindowInteropHelper(this);
            helper.Owner = windowHandle;

            // Check to make sure the tool is open with the latest version of Photoshop
            PhotoshopVersion latestInstalledVersion = PhotoshopApplication.GetLatestInstalledVersion();
            // The Photoshop instance this tool is attached to must be the newest installed
            // version. Any difference ends the process before Photoshop.Initialize is called.
            PhotoshopVersion activePhotoshopVersion = Photoshop.Application.Version;

            if (activePhotoshopVersion != latestInstalledVersion)
            {
                String message = String.Format("You must run this tool with the latest installed version of Photoshop! Please close \"{0}\" and open the following version of Photoshop:\n\n{1}",
                    activePhotoshopVersion.DisplayName(),
                    latestInstalledVersion.DisplayName());
                MessageBox.Show(
                    message,
                    "Photoshop PBR",
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand
                );
                System.Environment.Exit(0);
            }

            // Initialize Photoshop PBR
            Photoshop.Initialize();

            // PopulateSurfaces calls SurfaceManager.Load, and PopulateSurfacesForGallery reads
            // SurfaceManager.Groups without loading, so these two calls must stay in this order.
            PopulateSurfaces();
            PopulateSurfacesForGallery();
            PopulateDetailMaps();
            PopulateDocumentType();

            // Set the default save directory to the automatically detected project location
            LORVIVIO.Base.Configuration.IConfig config = LORVIVIO.Base.Configuration.ConfigFactory.CreateConfig();
            // The project root is only a default. RestoreSettings below passes the current text as
            // its fallback, so a stored ExportDirectory replaces it whenever one exists.
            exportDirCtrl.Text = config.Project.Root;

            // The bool result is not used here. What matters is the side effect: it may sync a
            // newer build and exit, or show an error box.
            IsLatestVersionOfTool();
            // Must run before RestoreSettings on a first launch. With no registry key at all,
            // GetValue returns null, which differs from the current version, so SetValue creates
            // the key. Later GetValue calls then fall back to their defaults instead of returning
            // null.
            ShowNewReleaseInfo();
            // Runs while _backupTimer is still null, so the timer update inside RestoreSettings is
            // skipped here, and the timer is created further down from the restored values.
            RestoreSettings();

            // Checked fires only when IsChecked actually changes. A restored value equal to the
            // XAML default therefore never runs OnLockChecked, OnUseDocPathChecked or the backup
            // handlers, and these blocks apply the dependent enabled states directly for that
            // case.
            if (lockResolutionCtrl.IsChecked == true)
            {
                newDocHeightCtrl.IsEnabled = false;
                newDocHeightCtrl.SelectedIndex = newDocWidthCtrl.SelectedIndex;
            }

            if (useDocPathCtrl.IsChecked == true)
            {
                exportDirCtrl.IsEnabled = false;
                pickExportDirCtrl.IsEnabled = false;
            }

            // The backup setting boxes are editable only while backups are on, matching what
            // OnEnableBackupChecked and OnEnableBackupUnchecked do later.
            if (backupEnabledCtrl.IsChecked == true)
            {
                numBackupsCtrl.IsEnabled = true;
                backupLocationCtrl.IsEnabled = true;
                backupIntervalCtrl.IsEnabled = true;
                backupFilenameCtrl.IsEnabled = true;
            }
            else
            {
                numBackupsCtrl.IsEnabled = false;
                backupLocationCtrl.IsEnabled = false;
                backupIntervalCtrl.IsEnabled = false;
                backupFilenameCtrl.IsEnabled = false;
            }

            // NoWrap keeps a long export path on a single line instead of wrapping it inside the
            // box.
            exportDirCtrl.TextWrapping = System.Windows.TextWrapping.NoWrap;

            // Watch Photoshop timer
            _watchPhotoshopTimer = new System.Timers.Timer(250);
            // Polling starts only after the controls are built and settings restored, because the
            // very first tick already reads and writes those controls.
            _watchPhotoshopTimer.Elapsed += WatchPhotoshop;
            _watchPhotoshopTimer.Enabled = true;

            // Created with the interval and enabled state that RestoreSettings put into
            // Photoshop.Backup. RestoreSettings found the timer null during construction and left
            // this step to here.
            _backupTimer = new System.Timers.Timer(Photoshop.Backup.IntervalInMilliseconds);
            _backupTimer.Elapsed += AutoBackup;
            _backupTimer.Enabled = Photoshop.Backup.Enabled;
            // Backup timer

            // Hide the resizing currently since it does not work correctly.
            lockResizeAspectCtrl.Visibility = Visibility.Hidden;

            // Setup tooltip
            convertToDDSCtrl.ToolTip = String.Format("Automatically converts the exported textures to DDS using the nVidia texture converter.\nBC3 (DXT5) is used for the color compression.\nBC5 (3Dc/ATI2) is used for the normal compression.\n\nThe textures get saved to: {0}\\pbr\n\nWARNING: This does not use the texture pipeline to convert to DDS!", Export.TempExportDirectory);

            // Setup Icons
            ImageBrush albedoImageBrush = new ImageBrush();
            albedoImageBrush.ImageSource = new BitmapImage(new Uri(string.Format(@"{0}\techart\standalone\photoshoppbr\icons\albedo.png", config.ToolsRoot)));
            ImageBrush normalImageBrush = new ImageBrush();
            normalImageBrush.ImageSource = new BitmapImage(new Uri(string.Format(@"{0}\techart\standalone\photoshoppbr\icons\normal.png", config.ToolsRoot)));
            ImageBrush roughnessImageBrush = new ImageBrush();
            roughnessImageBrush.ImageSource = new BitmapImage(new Uri(string.Format(@"{0}\techart\standalone\photoshoppbr\icons\roughness.png", config.ToolsRoot)));
            ImageBrush metalnessImageBrush = new ImageBrush();
            metalnessImageBrush.ImageSource = new BitmapImage(new Uri(string.Format(@"{0}\techart\standalone\photoshoppbr\icons\metalness.png", config.ToolsRoot)));
            ImageBrush sheenImageBrush = new ImageBrush();
            sheenImageBrush.ImageSource = new BitmapImage(new Uri(string.Format(@"{0}\techart\standalone\photoshoppbr\icons\sheen.png", config.ToolsRoot)));
            ImageBrush aoImageBrush = new ImageBrush();
            aoImageBrush.ImageSource = new BitmapImage(new Uri(string.Format(@"{0}\techart\standalone\photoshoppbr\icons\ambientOcclusion.png", config.ToolsRoot)));
            ImageBrush heightImageBrush = new ImageBrush();
            heightImageBrush.ImageSource = new BitmapImage(new Uri(string.Format(@"{0}\techart\standalone\photoshoppbr\icons\height.png", config.ToolsRoot)));
            ImageBrush emissiveImageBrush = new ImageBrush();
            emissiveImageBrush.ImageSource = new BitmapImage(new Uri(string.Format(@"{0}\techart\standalone\photoshoppbr\icons\emissive.png", config.ToolsRoot)));
            ImageBrush alphaImageBrush = new ImageBrush();
            alphaImageBrush.ImageSource = new BitmapImage(new Uri(string.Format(@"{0}\techart\standalone\photoshoppbr\icons\alpha.png", config.ToolsRoot)));
            ImageBrush detailMapImageBrush = new ImageBrush();
            detailMapImageBrush.ImageSource = new BitmapImage(new Uri(string.Format(@"{0}\techart\standalone\photoshoppbr\icons\detailMapIndex.png", config.ToolsRoot)));
            ImageBrush detailMapIntensityImageBrush = new ImageBrush();
            detailMapIntensityImageBrush.ImageSource = new BitmapImage(new Uri(string.Format(@"{0}\techart\standalone\photoshoppbr\icons\detailMapIntensity.png", config.ToolsRoot)));
            ImageBrush roughnessModifierImageBrush = new ImageBrush();
            roughnessModifierImageBrush.ImageSource = new BitmapImage(new Uri(string.Format(@"{0}\techart\standalone\photoshoppbr\icons\roughnessModifier.png", config.ToolsRoot)));
            ImageBrush translucencyImageBrush = new ImageBrush();
            translucencyImageBrush.ImageSource = new BitmapImage(new Uri(string.Format(@"{0}\techart\standalone\photoshoppbr\icons\translucency.png", config.ToolsRoot)));

            // Setup Tooltips
            viewAlbedoCtrl.ToolTip = CreateDisplayThumbnailTooltip("Albedo", String.Format(@"{0}\techart\standalone\photoshoppbr\icons\albedo.png", config.ToolsRoot));
            // Each view button's tooltip shows the channel's name over a 256-pixel preview of its
            // icon from the tools root, built by CreateDisplayThumbnailTooltip.
            viewNormalCtrl.ToolTip = CreateDisplayThumbnailTooltip("Normal", String.Format(@"{0}\techart\standalone\photoshoppbr\icons\normal.png", config.ToolsRoot));
            viewRoughnessCtrl.ToolTip = CreateDisplayThumbnailTooltip("Roughness", String.Format(@"{0}\techart\standalone\photoshoppbr\icons\roughness.png", config.ToolsRoot));
            viewMetalnessCtrl.ToolTip = CreateDisplayThumbnailTooltip("Metalness", String.Format(@"{0}\techart\standalone\photoshoppbr\icons\metalness.png", config.ToolsRoot));
            viewSheenCtrl.ToolTip = CreateDisplayThumbnailTooltip("Sheen", String.Format(@"{0}\techart\standalone\photoshoppbr\icons\sheen.png", config.ToolsRoot));
            viewAOCtrl.ToolTip = CreateDisplayThumbnailTooltip("Ambient Occlusion", String.Format(@"{0}\techart\standalone\photoshoppbr\icons\ambientOcclusion.png", config.ToolsRoot));
            viewHeightCtrl.ToolTip = CreateDisplayThumbnailTooltip("Height", String.Format(@"{0}\techart\standalone\photoshoppbr\icons\height.png", config.ToolsRoot));
            viewEmissiveCtrl.ToolTip = CreateDisplayThumbnailTooltip("Emissive", String.Format(@"{0}\techart\standalone\photoshoppbr\icons\emissive.png", config.ToolsRoot));
            viewAlphaCtrl.ToolTip = CreateDisplayThumbnailTooltip("Alpha", String.Format(@"{0}\techart\standalone\photoshoppbr\icons\alpha.png", config.ToolsRoot));
            viewDetailMapIndexCtrl.ToolTip = CreateDisplayThumbnailTooltip("Detail Map ID", String.Format(@"{0}\techart\standalone\photoshoppbr\icons\detailMapIndex.png", config.ToolsRoot));
            viewDetailMapIntensityCtrl.ToolTip = CreateDisplayThumbnailTooltip("Detail Map Intensity", String.Format(@"{0}\techart\standalone\photoshoppbr\icons\detailMapIntensity.png", config.ToolsRoot));
            viewRoughnessModifierCtrl.ToolTip = CreateDisplayThumbnailTooltip("Roughness Modifier", String.Format(@"{0}\techart\standalone\photoshoppbr\icons\roughnessModifier.png", config.ToolsRoot));
            viewTranslucencyCtrl.ToolTip = CreateDisplayThumbnailTooltip("Translucency", String.Format(@"{0}\techart\standalone\photoshoppbr\icons\translucency.png", config.ToolsRoot));

            // Folder Icon
            ImageBrush folderImageBrush = new ImageBrush();
            // UniformToFill scales the folder icon to cover the whole button, cropping rather than
            // distorting it if the aspect ratio differs.
            folderImageBrush.ImageSource = new BitmapImage(new Uri(string.Format(@"{0}\techart\standalone\photoshoppbr\icons\folder.png", config.ToolsRoot)));
            folderImageBrush.Stretch = Stretch.UniformToFill;
            openExportDirCtrl.Background = folderImageBrush;

            // Set last, so that the tab handlers begin storing settings only once everything
            // above, including RestoreSettings, has finished.
            _finishedOpening = true;
        }

        /// <summary>
        /// Converts ReleaseNotes.xml in the tool folder under the tools root into ReleaseNotes.html
        /// beside it and returns the HTML path, or null when the XML file is missing. Each Release
        /// element becomes a "Version" heading followed by a Changes list and a Bug Fixes list,
        /// with a horizontal rule after each release.
        /// </summary>
        private String LoadReleaseNotes()
        {
            LORVIVIO.Base.Configuration.IConfig config = LORVIVIO.Base.Configuration.ConfigFactory.CreateConfig();
            String releaseNotesFilename = String.Format(@"{0}\techart\standalone\PhotoshopPBR\ReleaseNotes.xml", config.ToolsRoot);
            String releaseNotesHtmlFilename = String.Format(@"{0}\techart\standalone\PhotoshopPBR\ReleaseNotes.html", config.ToolsRoot);

            if (File.Exists(releaseNotesFilename))
            {
                String html = @"<html>" + "\n";
                html += @"<body bgcolor=""#C0C0C0"">" + "\n";

                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.Load(releaseNotesFilename);

                // GetElementsByTagName finds Release elements at any depth, in document order, so
                // releases appear in the order the XML lists them.
                System.Xml.XmlNodeList releases = doc.GetElementsByTagName("Release");
                foreach (System.Xml.XmlNode release in releases)
                {
                    // The Version attribute is required. For a Release without it, the indexer
                    // returns null and .Value throws a NullReferenceException.
                    html += String.Format("<h1 style=\"font-family:calibri;\">Version {0}</h1>\n", release.Attributes["Version"].Value);

                    // Changes
                    System.Xml.XmlNodeList changes = release.SelectNodes("Changes//Change");
                    // "Changes//Change" matches every Change element at any depth below a direct
                    // Changes child. A release with no matches still gets its heading and a single
                    // "None in this release." item.
                    html += "<h2 style=\"font-family:calibri;\">Changes</h2>\n";
                    html += "<ul>\n";
                    if (changes.Count == 0)
                    {
                        html += "<li style=\"font-family:calibri;\">None in this release.</li>\n";
                    }
                    else
                    {
                        foreach (System.Xml.XmlNode change in changes)
                        {
                            // Only the presence of a Highlight attribute matters; any value, even
                            // an empty one, turns the item red.
                            System.Xml.XmlNode highlightAttribute = change.Attributes.GetNamedItem("Highlight");
                            String text = change.InnerText;
                            if (highlightAttribute != null)
                            {
                                html += String.Format("<li style=\"color:red;font-family:calibri;\">{0}</li>\n", text);
                            }
                            else
                            {
                                html += String.Format("<li style=\"font-family:calibri;\">{0}</li>\n", text);
                            }
                        }
                    }
                    html += "</ul>\n";

                    // Bug Fixes
                    System.Xml.XmlNodeList bugfixes = release.SelectNodes("BugFixes//BugFix");
                    // Built like the Changes list above, without highlighting.
                    html += "<h2 style=\"font-family:calibri;\">Bug Fixes</h2>\n";
                    html += "<ul>\n";
                    if (bugfixes.Count == 0)
                    {
                        html += "<li style=\"font-family:calibri;\">None in this release.</li>\n";
                    }
                    else
                    {
                        foreach (System.Xml.XmlNode bugfix in bugfixes)
                        {
                            html += String.Format("<li style=\"font-family:calibri;\">{0}</li>\n", bugfix.InnerText);
                        }
                    }
                    html += "</ul>\n";

                    html += "<hr>\n";
                }

                html += "</body>\n";
                html += "</html>\n";

                // Overwrites any earlier HTML on each call, so the notes window always shows
                // content built from the current XML.
                File.WriteAllText(releaseNotesHtmlFilename, html);

                return releaseNotesHtmlFilename;
            }
            return null;
        }

        /// <summary>
        /// Writes every persisted setting at once, whichever one changed. Registry.SetValue stores
        /// ints such as SelectedIndex as DWORD values and other objects, including the boxed bool?
        /// check states, as strings such as "True". That is why RestoreSettings reads booleans back
        /// through Convert.ToBoolean.
        /// </summary>
        private void StoreSettings()
        {
            Microsoft.Win32.Registry.SetValue(_pbrRegistryKey, "ExportDirectory", exportDirCtrl.Text);
            Microsoft.Win32.Registry.SetValue(_pbrRegistryKey, "ExportAlbedo", albedoCtrl.IsChecked);
            Microsoft.Win32.Registry.SetValue(_pbrRegistryKey, "ExportAlpha", alphaCtrl.IsChecked);
            Microsoft.Win32.Registry.SetValue(_pbrRegistryKey, "ExportNormal", normalCtrl.IsChecked);
            Microsoft.Win32.Registry.SetValue(_pbrRegistryKey, "ExportEmissive", emissiveCtrl.IsChecked);
            Microsoft.Win32.Registry.SetValue(_pbrRegistryKey, "ExportMaterialMapA", materialMapACtrl.IsChecked);
            Microsoft.Win32.Registry.SetValue(_pbrRegistryKey, "ExportMaterialMapB", materialMapBCtrl.IsChecked);
            Microsoft.Win32.Registry.SetValue(_pbrRegistryKey, "ExportAllOpenDocuments", exportAllOpenDocsCtrl.IsChecked);
            Microsoft.Win32.Registry.SetValue(_pbrRegistryKey, "ExportUseDocumentPath", useDocPathCtrl.IsChecked);
            Microsoft.Win32.Registry.SetValue(_pbrRegistryKey, "PackAlpha", packAlbedoAlphaCtrl.IsChecked);
            Microsoft.Win32.Registry.SetValue(_pbrRegistryKey, "NewDocWidth", newDocWidthCtrl.SelectedIndex);
            Microsoft.Win32.Registry.SetValue(_pbrRegistryKey, "NewDocHeight", newDocHeightCtrl.SelectedIndex);
            Microsoft.Win32.Registry.SetValue(_pbrRegistryKey, "LockResolution", lockResolutionCtrl.IsChecked);
            // UseSourceControl and the Backup values come from Photoshop's shared state rather
            // than from controls, so what is stored is whatever was last assigned there, even when
            // a control's text was rejected.
            Microsoft.Win32.Registry.SetValue(_pbrRegistryKey, "UseSourceControl", Photoshop.UseSourceControl);
            Microsoft.Win32.Registry.SetValue(_pbrRegistryKey, "ConvertToDDS", convertToDDSCtrl.IsChecked);
            Microsoft.Win32.Registry.SetValue(_pbrRegistryKey, "BackupEnabled", Photoshop.Backup.Enabled);
            Microsoft.Win32.Registry.SetValue(_pbrRegistryKey, "NumBackups", Photoshop.Backup.NumBackups);
            Microsoft.Win32.Registry.SetValue(_pbrRegistryKey, "BackupDirectory", Photoshop.Backup.BackupDirectory);
            Microsoft.Win32.Registry.SetValue(_pbrRegistryKey, "BackupInterval", Photoshop.Backup.Interval);
            Microsoft.Win32.Registry.SetValue(_pbrRegistryKey, "BackupName", Photoshop.Backup.BackupName);
            // Tab indices are stored so the window reopens on the last selected main and materials
            // tabs.
            Microsoft.Win32.Registry.SetValue(_pbrRegistryKey, "ActiveTab", mainTabCtrl.SelectedIndex);
            Microsoft.Win32.Registry.SetValue(_pbrRegistryKey, "ActiveMaterialTab", materialsTabCtrl.SelectedIndex);
        }

        /// <summary>
        /// Each GetValue passes the control's current value as its default, so a value not yet
        /// stored leaves the control unchanged. The key itself must already exist, otherwise
        /// GetValue returns null and the ToString calls throw; running ShowNewReleaseInfo first
        /// ensures the key is there.
        /// </summary>
        private void RestoreSettings()
        {
            exportDirCtrl.Text = Microsoft.Win32.Registry.GetValue(_pbrRegistryKey, "ExportDirectory", exportDirCtrl.Text).ToString();
            albedoCtrl.IsChecked = Convert.ToBoolean(Microsoft.Win32.Registry.GetValue(_pbrRegistryKey, "ExportAlbedo", albedoCtrl.IsChecked));
            alphaCtrl.IsChecked = Convert.ToBoolean(Microsoft.Win32.Registry.GetValue(_pbrRegistryKey, "ExportAlpha", alphaCtrl.IsChecked));
            normalCtrl.IsChecked = Convert.ToBoolean(Microsoft.Win32.Registry.GetValue(_pbrRegistryKey, "ExportNormal", normalCtrl.IsChecked));
            emissiveCtrl.IsChecked = Convert.ToBoolean(Microsoft.Win32.Registry.GetValue(_pbrRegistryKey, "ExportEmissive", emissiveCtrl.IsChecked));
            materialMapACtrl.IsChecked = Convert.ToBoolean(Microsoft.Win32.Registry.GetValue(_pbrRegistryKey, "ExportMaterialMapA", materialMapACtrl.IsChecked));
            materialMapBCtrl.IsChecked = Convert.ToBoolean(Microsoft.Win32.Registry.GetValue(_pbrRegistryKey, "ExportMaterialMapB", materialMapBCtrl.IsChecked));
            exportAllOpenDocsCtrl.IsChecked = Convert.ToBoolean(Microsoft.Win32.Registry.GetValue(_pbrRegistryKey, "ExportAllOpenDocuments", exportAllOpenDocsCtrl.IsChecked));
            useDocPathCtrl.IsChecked = Convert.ToBoolean(Microsoft.Win32.Registry.GetValue(_pbrRegistryKey, "ExportUseDocumentPath", useDocPathCtrl.IsChecked));
            packAlbedoAlphaCtrl.IsChecked = Convert.ToBoolean(Microsoft.Win32.Registry.GetValue(_pbrRegistryKey, "PackAlpha", packAlbedoAlphaCtrl.IsChecked));
            // A direct int cast works because StoreSettings wrote SelectedIndex as a DWORD, which
            // GetValue returns as a boxed int. A string value under this name would throw
            // InvalidCastException.
            newDocWidthCtrl.SelectedIndex = (int)Microsoft.Win32.Registry.GetValue(_pbrRegistryKey, "NewDocWidth", newDocWidthCtrl.SelectedIndex);
            newDocHeightCtrl.SelectedIndex = (int)Microsoft.Win32.Registry.GetValue(_pbrRegistryKey, "NewDocHeight", newDocHeightCtrl.SelectedIndex);
            lockResolutionCtrl.IsChecked = Convert.ToBoolean(Microsoft.Win32.Registry.GetValue(_pbrRegistryKey, "LockResolution", lockResolutionCtrl.IsChecked));
            convertToDDSCtrl.IsChecked = Convert.ToBoolean(Microsoft.Win32.Registry.GetValue(_pbrRegistryKey, "ConvertToDDS", convertToDDSCtrl.IsChecked));
            mainTabCtrl.SelectedIndex = Convert.ToInt32(Microsoft.Win32.Registry.GetValue(_pbrRegistryKey, "ActiveTab", mainTabCtrl.SelectedIndex));
            materialsTabCtrl.SelectedIndex = Convert.ToInt32(Microsoft.Win32.Registry.GetValue(_pbrRegistryKey, "ActiveMaterialTab", materialsTabCtrl.SelectedIndex));

            // Backup settings go into Photoshop.Backup first and are copied into the controls
            // afterward. The TextChanged and Checked handlers fired by those copies therefore
            // store values that have already been restored.
            Photoshop.Backup.Enabled = Convert.ToBoolean(Microsoft.Win32.Registry.GetValue(_pbrRegistryKey, "BackupEnabled", Photoshop.Backup.Enabled));
            Photoshop.Backup.NumBackups = Convert.ToInt32(Microsoft.Win32.Registry.GetValue(_pbrRegistryKey, "NumBackups", Photoshop.Backup.NumBackups));
            Photoshop.Backup.BackupDirectory = Microsoft.Win32.Registry.GetValue(_pbrRegistryKey, "BackupDirectory", Photoshop.Backup.BackupDirectory).ToString();
            Photoshop.Backup.Interval = Convert.ToInt32(Microsoft.Win32.Registry.GetValue(_pbrRegistryKey, "BackupInterval", Photoshop.Backup.Interval));
            Photoshop.Backup.BackupName = Microsoft.Win32.Registry.GetValue(_pbrRegistryKey, "BackupName", Photoshop.Backup.BackupName).ToString();

            // Restored before the controls below, whose handlers store every setting.
            Photoshop.UseSourceControl = Convert.ToBoolean(Microsoft.Win32.Registry.GetValue(_pbrRegistryKey, "UseSourceControl", Photoshop.UseSourceControl));
            useSourceControlCtrl.IsChecked = Photoshop.UseSourceControl;

            backupEnabledCtrl.IsChecked = Photoshop.Backup.Enabled;
            // Setting this text runs OnNumBackupsChanged, which clamps the count to the allowed
            // range and stores settings.
            numBackupsCtrl.Text = Photoshop.Backup.NumBackups.ToString();
            // Setting this text runs OnBackupDirectoryChanged, which shows a warning if the
            // restored folder does not exist.
            backupLocationCtrl.Text = Photoshop.Backup.BackupDirectory;
            backupIntervalCtrl.Text = Photoshop.Backup.Interval.ToString();
            backupFilenameCtrl.Text = Photoshop.Backup.BackupName;

            // Null during construction, because the constructor calls RestoreSettings before it
            // creates the backup timer.
            if(_backupTimer != null)
            {
                _backupTimer.Interval = Photoshop.Backup.IntervalInMilliseconds;
                _backupTimer.Enabled = Photoshop.Backup.Enabled;
            }
        }

        private String GetCurrentVersion()
        {
            Version version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
            return version.Major.ToString()+"."+version.Minor.ToString()+"."+version.Build.ToString();
        }

        /// <summary>
        /// Shows the release notes when this build's version differs from LastVersionUsed. When the
        /// version is unchanged, it shows them instead when Perforce fstat reports that the local
        /// release notes file is behind its head revision. In either case it tries to sync the file
        /// first, then builds the HTML through LoadReleaseNotes.
        /// </summary>
        private void ShowNewReleaseInfo()
        {
            LORVIVIO.SourceControl.Perforce.P4 p4 = new LORVIVIO.SourceControl.Perforce.P4();
            LORVIVIO.Base.Configuration.IConfig config = LORVIVIO.Base.Configuration.ConfigFactory.CreateConfig();
            String releaseNotesFilename = String.Format(@"{0}\techart\standalone\PhotoshopPBR\ReleaseNotes.xml", config.ToolsRoot);
            bool newRelease = false;

            String currentVersion = GetCurrentVersion();
            // The current version is the fallback, so an existing key without LastVersionUsed
            // counts as no change. A missing key yields null, which counts as a new release and
            // creates the key.
            String lastVersionUsed = (String)Microsoft.Win32.Registry.GetValue(_pbrRegistryKey, "LastVersionUsed", currentVersion);
            if (lastVersionUsed != currentVersion)
            {
                Microsoft.Win32.Registry.SetValue(_pbrRegistryKey, "LastVersionUsed", currentVersion);
                newRelease = true;
            }
            else
            {
                // Any Perforce failure, including an fstat result with no record at index 0,
                // leaves newRelease false, and no notes are shown.
                try
                {
                    p4.Connect();
                    P4API.P4RecordSet resultRs = p4.Run("fstat", releaseNotesFilename);

                    P4API.P4Record fileRecord = resultRs[0];
                    String haveRevision = fileRecord["haveRev"];
                    String headRevision = fileRecord["headRev"];

                    // Revisions are compared as strings: haveRev "4" against headRev "5" means a
                    // newer file is on the server.
                    if (haveRevision != headRevision)
                    {
                        newRelease = true;
                    }
                }
                catch (Exception)
                {
                    // We tried...
                }
            }

            if (newRelease)
            {
                // OK, better get the latest and display them to the user...
                try
                {
                    // Sync failures are ignored. LoadReleaseNotes then uses whatever local copy
                    // exists, or returns null if there is none.
                    p4.Connect();
                    p4.Run("sync", releaseNotesFilename);
                }
                catch (Exception)
                {
                }

                String htmlReleaseNotesFilename = LoadReleaseNotes();
                if (htmlReleaseNotesFilename != null)
                {
                    // Shown non-modally and topmost, so startup carries on while the notes stay in
                    // view.
                    ReleaseNotes releaseNotes = new ReleaseNotes(htmlReleaseNotesFilename);
                    releaseNotes.Topmost = true;
                    releaseNotes.Show();
                }
            }
        }

        /// <summary>
        /// Returns true when source control is off, when the executable's have revision matches its
        /// head revision, or when it is behind but _isRequiredUpdate is false. When it is behind
        /// and an update is required, the whole tool folder is synced and the process exits after a
        /// message. Any Perforce error shows a message and returns false, which makes OnExport skip
        /// the export.
        /// </summary>
        private bool IsLatestVersionOfTool()
        {
            LORVIVIO.Base.Configuration.IConfig config = LORVIVIO.Base.Configuration.ConfigFactory.CreateConfig();
            String filename = config.ToolsRoot + "\\techart\\standalone\\PhotoshopPBR\\PhotoshopPBR.exe";
            
            if (Photoshop.UseSourceControl)
            {
                try
                {
                    LORVIVIO.SourceControl.Perforce.P4 p4 = new LORVIVIO.SourceControl.Perforce.P4();
                    p4.Connect();
                    P4API.P4RecordSet resultRs = p4.Run("fstat", filename);

                    P4API.P4Record fileRecord = resultRs[0];
                    String haveRevision = fileRecord["haveRev"];
                    String headRevision = fileRecord["headRev"];

                    if (haveRevision != headRevision)
                    {
                        if (_isRequiredUpdate)
                        {
                            // In a Perforce path "..." matches every file below the folder, so the
                            // whole tool is synced, not just the executable.
                            p4.Run("sync", config.ToolsRoot + "\\techart\\standalone\\PhotoshopPBR\\...");
                            MessageBox.Show("A new version of Photoshop PBR is now available!  Please re-open to use.", "Solvitra");
                            System.Environment.Exit(0);
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show(
                        "An unknown error occurred while attempting to determine if you are using the latest release of Photoshop PBR.  To ensure you have the latest version, please sync the following directory and try again.\n\n" + config.ToolsRoot + "\\techart\\standalone\\PhotoshopPBR",
                        "Solvitra"
                    );
                }
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Each MasterMaterialDocumentType value with a non-null description is offered in both the
        /// create and convert combo boxes. Values whose GetDescription returns null are left out of
        /// both.
        /// </summary>
        private void PopulateDocumentType()
        {
            // Fill the master material document types
            createMasterDocTypeCtrl.Items.Clear();
            foreach (MasterMaterialDocumentType docType in Enum.GetValues(typeof(MasterMaterialDocumentType)))
            {
                String description = docType.GetDescription();
                if (description != null)
                {
                    // Two separate ComboBoxItems per value, because a WPF element can have only
                    // one parent and one item cannot sit in both combo boxes. Tag carries the enum
                    // value that OnCreateNewDocument and OnConvertExistingDocument read back.
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = description;
                    item.Tag = docType;
                    createMasterDocTypeCtrl.Items.Add(item);

                    item = new ComboBoxItem();
                    item.Content = description;
                    item.Tag = docType;
                    convertMasterDocTypeCtrl.Items.Add(item);
                }
            }

            createMasterDocTypeCtrl.SelectedIndex = 0;
            convertMasterDocTypeCtrl.SelectedIndex = 0;
        }

        /// <summary>
        /// Fills the second tab of materialsTabCtrl with one Expander per surface group, with
        /// groups and surfaces both sorted by name. Each group holds a two-column grid in which
        /// every surface gets a 128-pixel thumbnail button with its name in the row beneath.
        /// </summary>
        private void PopulateSurfacesForGallery()
        {
            List<String> groupsToSort = new List<String>();
            SurfaceGroup surfaceGroup;

            foreach (SurfaceGroup group in SurfaceManager.Groups.Values)
            {
                groupsToSort.Add(group.Name);
            }

            groupsToSort.Sort();

            ScrollViewer galleryScrollViewer = new ScrollViewer();
            galleryScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            StackPanel allGroupsContainer = new StackPanel();
            allGroupsContainer.CanVerticallyScroll = true;
            TabItem galleryItem = (TabItem)materialsTabCtrl.Items[1];
            foreach (String groupName in groupsToSort)
            {
                surfaceGroup = (SurfaceManager.GetGroup(groupName));

                if (surfaceGroup != null)
                {
                    Grid galleryLayoutGrid = new Grid();
                    ColumnDefinition col1Def = new ColumnDefinition();
                    ColumnDefinition col2Def = new ColumnDefinition();
                    galleryLayoutGrid.ColumnDefinitions.Add(col1Def);
                    galleryLayoutGrid.ColumnDefinitions.Add(col2Def);

                    Expander groupExpander = new Expander();
                    groupExpander.Header = surfaceGroup.Name;
                    groupExpander.Content = galleryLayoutGrid;
                    allGroupsContainer.Children.Add(groupExpander);

                    // Sort list of surfaces...
                    List<String> surfacesToSort = new List<String>();
                    foreach (Surface surface in surfaceGroup.Surfaces.Values)
                    {
                        surfacesToSort.Add(surface.Name);
                    }

                    surfacesToSort.Sort();
                    
                    // Two surfaces share each button row, and each button row has a name row under
                    // it, so n surfaces need n rows when n is even and n+1 when n is odd. For 5
                    // surfaces rowCount becomes 6: buttons land in rows 0, 0, 2, 2, 4 and names in
                    // rows 1, 1, 3, 3, 5.
                    int rowCount = surfacesToSort.Count;
                    if (rowCount % 2 != 0)
                    {
                        rowCount++;
                    }
                    // Add rows
                    for (int i = 0; i < rowCount; i++)
                    {
                        RowDefinition rowDef = new RowDefinition();
                        galleryLayoutGrid.RowDefinitions.Add(rowDef);
                    }
                    
                    int column = 0;
                    int row = 0;

                    foreach (String surfaceName in surfacesToSort)
                    {
                        Surface surface = surfaceGroup.GetSurface(surfaceName);
                        if (surface != null)
                        {
                            Button surfaceButton = new Button();
                            ImageBrush buttonThumbnail = new ImageBrush();
                            // The thumbnail shows the surface's current image;
                            // OnSurfaceGalleryButtonRightClick replaces it when the image index
                            // changes.
                            buttonThumbnail.ImageSource = new BitmapImage(new Uri(surface.ImageFilename));
                            surfaceButton.Background = buttonThumbnail;
                            surfaceButton.Height = 128;
                            surfaceButton.Width = 128;
                            surfaceButton.BorderThickness = new Thickness(1);
                            surfaceButton.Margin = new Thickness(5, 2, 5, 3);
                            // Tag holds the Surface itself, which the click, double-click and
                            // right-click handlers read back.
                            surfaceButton.Tag = surface;

                            surfaceButton.Click += OnSurfacePickedFromGallery;
                            surfaceButton.MouseDoubleClick += OnSurfaceDoubleClickedFromGallery;
                            surfaceButton.MouseRightButtonDown += OnSurfaceGalleryButtonRightClick;
                            surfaceButton.ToolTip = CreateSurfaceTooltip(surface);

                            TextBlock surfaceText = new TextBlock();
                            surfaceText.Text = surface.Name;
                            surfaceText.TextAlignment = TextAlignment.Center;

                            // The button goes in the current row and its name label in the row
                            // just below, in the same column.
                            Grid.SetRow(surfaceButton, row);
                            Grid.SetColumn(surfaceButton, column);

                            Grid.SetRow(surfaceText, row + 1);
                            Grid.SetColumn(surfaceText, column);

                            galleryLayoutGrid.Children.Add(surfaceButton);
                            galleryLayoutGrid.Children.Add(surfaceText);

                            column++;
                        }

                        // After two placements the column wraps to 0 and the row jumps by 2, past
                        // the name row. A surface that GetSurface cannot find does not advance the
                        // column, so the next surface takes its slot.
                        if (column > 1)
                        {
                            column = 0;
                            row = (row + 2);
                        }
                    }
                }
            }

            galleryScrollViewer.Content = allGroupsContainer;
            galleryItem.Content = galleryScrollViewer;
        }

        /// <summary>
        /// Resolves to an "icons" folder next to the module file of the executing assembly.
        /// GetStackPanelForTreeViewItem uses it for icon names that are not existing file paths.
        /// </summary>
        private String GetIconFolder()
        {
            string assemblyFilename = System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
            string assemblyDirectory = System.IO.Path.GetDirectoryName(assemblyFilename);
            return System.IO.Path.Combine(assemblyDirectory, "icons");
        }

        /// <summary>
        /// Builds a tooltip with a transparent background and border, a bold 20-point WhiteSmoke
        /// title and a 256 by 256 image stretched from imageFilename. new Uri needs an absolute
        /// path here, so a relative filename throws UriFormatException.
        /// </summary>
        private ToolTip CreateDisplayThumbnailTooltip(String name, String imageFilename)
        {
            ToolTip tooltip = new ToolTip();
            StackPanel stackPanel = new StackPanel();


            tooltip.Background = new SolidColorBrush(Colors.Transparent);
            tooltip.BorderBrush = new SolidColorBrush(Colors.Transparent);
            Label headerLabel = new Label();
            headerLabel.Content = name;
            headerLabel.FontSize = 20;
            headerLabel.FontWeight = FontWeights.Bold;
            headerLabel.Foreground = new SolidColorBrush(Colors.WhiteSmoke);
            headerLabel.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            headerLabel.Margin = new Thickness(0, 0, 0, 0);

            Image image = new Image();
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(imageFilename);
            bitmap.EndInit();
            image.Stretch = Stretch.Fill;
            image.Width = 256;
            image.Height = 256;
            image.Source = bitmap;
            image.Margin = new Thickness(0, 4, 1, 0);

            stackPanel.Children.Add(headerLabel);
            stackPanel.Children.Add(image);

            tooltip.Content = stackPanel;

            return tooltip;
        }

        /// <summary>
        /// Detail map tooltip on white at alpha 200 of 255, titled "name - ID:n". It shows the
        /// map's thumbnail at twice DetailMapManager's detail map width and height.
        /// </summary>
        private ToolTip CreateDetailMapTooltip(DetailMap detailMap)
        {
            ToolTip tooltip = new ToolTip();
            StackPanel stackPanel = new StackPanel();

            tooltip.Background = new SolidColorBrush(Color.FromArgb(200, 255, 255, 255));
            tooltip.BorderBrush = new SolidColorBrush(Colors.Transparent);
            Label headerLabel = new Label();
            headerLabel.Content = String.Format("{0} - ID:{1}", detailMap.Name, detailMap.ID);
            headerLabel.FontSize = 20;
            headerLabel.FontWeight = FontWeights.Bold;
            stackPanel.Children.Add(headerLabel);
            
            Image image = new Image();
            image.Stretch = Stretch.Fill;
            image.Width = (DetailMapManager.DETAIL_MAP_WIDTH * 2);
            image.Height = (DetailMapManager.DETAIL_MAP_HEIGHT * 2);
            image.Source = detailMap.Thumbnail;
            image.Margin = new Thickness(0, 4, 1, 0);
            stackPanel.Children.Add(image);

            tooltip.Content = stackPanel;

            return tooltip;
        }

        /// <summary>
        /// Surface tooltip showing "group - name", a 512-pixel preview of the surface's current
        /// image, a usage hint and the surface's values. Because it shows the current image, both
        /// right-click handlers rebuild it whenever the image index changes.
        /// </summary>
        private ToolTip CreateSurfaceTooltip(Surface surface)
        {
            ToolTip tooltip = new ToolTip();
            StackPanel stackPanel = new StackPanel();

            tooltip.Background = new SolidColorBrush(Color.FromArgb(200, 255, 255, 255));
            tooltip.BorderBrush = new SolidColorBrush(Colors.Transparent);
            Label headerLabel = new Label();
            headerLabel.Content = String.Format("{0} - {1}", surface.Group, surface.Name);
            headerLabel.FontSize = 20;
            headerLabel.FontWeight = FontWeights.Bold;
            stackPanel.Children.Add(headerLabel);

            Image image = new Image();
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(surface.ImageFilename);
            bitmap.EndInit();
            image.Stretch = Stretch.Fill;
            image.Width = 512;
            image.Height = 512;
            image.Source = bitmap;
            image.Margin = new Thickness(0, 4, 1, 0);
            stackPanel.Children.Add(image);

            // The negative top margin pulls each label after the first one 10 units closer to the
            // label above, tightening the list of values.
            Thickness lessSpaceThickness = new Thickness(0, -10, 0, 0);
            Label instructionLabel = new Label();
            instructionLabel.Content = "Right-click on small thumbnail to cycle through available images for the surface.";
            instructionLabel.FontStyle = FontStyles.Italic;

            Label roughnessLabel = new Label();
            Label metalnessLabel = new Label();
            metalnessLabel.Margin = lessSpaceThickness;
            Label sheenLabel = new Label();
            sheenLabel.Margin = lessSpaceThickness;
            Label modifierLabel = new Label();
            modifierLabel.Margin = lessSpaceThickness;
            Label colorLabel = new Label();
            colorLabel.Margin = lessSpaceThickness;
            // Roughness, metalness and sheen are read from the red channel and scaled to 0..1 with
            // two decimals. A red value of 128 shows as 0.50, since 128/255 is about 0.502.
            roughnessLabel.Content = String.Format("Roughness = {0}", (surface.Roughness.R / 255.0).ToString("F"));
            metalnessLabel.Content = String.Format("Metalness = {0}", (surface.Metalness.R / 255.0).ToString("F"));
            sheenLabel.Content = String.Format("Sheen = {0}", (surface.Sheen.R / 255.0).ToString("F"));
            // The limit is a fraction shown as a truncated percentage: 0.255 gives 25.5, which is
            // shown as 25%.
            modifierLabel.Content = String.Format("Roughness Modifier Limit = {0}%", (int)(surface.RoughnessModifierLimit * 100));
            // Albedo is shown as raw 0-255 channel values, unlike the scaled values above.
            colorLabel.Content = String.Format("Albedo = {0}, {1}, {2}", surface.AlbedoColor.R, surface.AlbedoColor.G, surface.AlbedoColor.B);

            stackPanel.Children.Add(instructionLabel);
            stackPanel.Children.Add(roughnessLabel);
            stackPanel.Children.Add(metalnessLabel);
            stackPanel.Children.Add(sheenLabel);
            stackPanel.Children.Add(modifierLabel);
            stackPanel.Children.Add(colorLabel);

            tooltip.Content = stackPanel;

            return tooltip;
        }

        /// <summary>
        /// Header panel with a 16-pixel-high icon followed by the text padded by two spaces. A
        /// filename that exists on disk is used as it is; any other name is looked up inside the
        /// icons folder, so "surfaceGroup.png" resolves to icons\surfaceGroup.png beside the
        /// assembly.
        /// </summary>
        private StackPanel GetStackPanelForTreeViewItem(String header, String filename)
        {
            StackPanel stackPanel = new StackPanel();

            Uri imageUri;
            if (File.Exists(filename))
            {
                imageUri = new Uri(filename);
            }
            else
            {
                imageUri = new Uri(GetIconFolder()+"\\"+filename);
            }

            stackPanel.Orientation = Orientation.Horizontal;
            Image image = new Image();
            image.Source = new BitmapImage(imageUri);
            image.Height = 16;
            stackPanel.Children.Add(image);
            stackPanel.Children.Add(new TextBlock(new System.Windows.Documents.Run("  " + header)));

            return stackPanel;
        }

        /// <summary>
        /// List entry for a detail map: a 16-pixel swatch followed by the map's name. The swatch is
        /// coloured from an HSB colour whose brightness is detailMap.Value, converted to RGB
        /// through SolidColor.
        /// </summary>
        private ListBoxItem CreateDetailMapListBoxItem(DetailMap detailMap)
        {
            StackPanel stackPanel = new StackPanel();

            stackPanel.Orientation = Orientation.Horizontal;
            ListBoxItem item = new ListBoxItem();
            
            SolidColor solidColor = new SolidColor();
            HSBColor hsbColor = new HSBColor();
            hsbColor.Brightness = detailMap.Value;
            solidColor.HSB = hsbColor;

            // The SolidColor's red, green and blue are cast to byte to form a fully opaque WPF
            // colour.
            Color finalColor = System.Windows.Media.Color.FromArgb(255, (byte)solidColor.RGB.Red, (byte)solidColor.RGB.Green, (byte)solidColor.RGB.Blue);

            StackPanel swatch = new StackPanel();
            swatch.Background = new SolidColorBrush(finalColor);
            swatch.Width = 16;
            swatch.Height = 16;

            stackPanel.Children.Add(swatch);
            stackPanel.Children.Add(new TextBlock(new System.Windows.Documents.Run("  " + detailMap.Name)));
            item.Content = stackPanel;

            return item;
        }

        private TreeViewItem CreateTreeViewItem(String header, String filename)
        {
            TreeViewItem item = new TreeViewItem();
            item.Header = GetStackPanelForTreeViewItem(header, filename);

            return item;
        }
        
        /// <summary>
        /// Builds a nested TabControl with one tab per detail map group, in the order of
        /// DetailMapManager.Groups. Each tab holds a ListBox of that group's maps, each item tagged
        /// with its DetailMap. The whole control becomes the content of mainTabCtrl's third tab,
        /// where WatchPhotoshop looks for it and matches tab headers against the active document's
        /// detail map group.
        /// </summary>
        private void PopulateDetailMaps()
        {
            TabControl detailMapTabControl = new TabControl();
            foreach (DetailMapGroup detailMapGroup in DetailMapManager.Groups.Values)
            {
                TabItem tabItem = new TabItem();
                tabItem.Header = detailMapGroup.Name;
                detailMapTabControl.Items.Add(tabItem);
                
                ListBox listBox = new ListBox();
                // Selecting a map applies it to the active document through OnDetailMapSelected.
                listBox.SelectionChanged += OnDetailMapSelected;
                tabItem.Content = listBox;

                foreach (DetailMap detailMap in detailMapGroup.DetailMaps)
                {
                    ListBoxItem item = CreateDetailMapListBoxItem(detailMap);
                    item.Tag = detailMap;
                    item.ToolTip = CreateDetailMapTooltip(detailMap);
                    listBox.Items.Add(item);
                }
            }

            TabItem detailMapItem = (TabItem)mainTabCtrl.Items[2];
            detailMapItem.Content = detailMapTabControl;
        }

        /// <summary>
        /// Loads the surface library and rebuilds surfacesCtrl as a two-level tree with both levels
        /// sorted by name. Each group node is tagged with its SurfaceGroup and uses the
        /// surfaceGroup.png icon. Each child node is tagged with its Surface and uses the surface's
        /// image as its icon.
        /// </summary>
        private void PopulateSurfaces()
        {
            SurfaceManager.Load();
            // Clearing first means a repeated call replaces the tree rather than adding to it.
            surfacesCtrl.Items.Clear();

            List<String> groupsToSort = new List<String>();

            foreach (SurfaceGroup group in SurfaceManager.Groups.Values)
            {
                groupsToSort.Add(group.Name);
            }

            groupsToSort.Sort();

            foreach (String groupName in groupsToSort)
            {
                SurfaceGroup surfaceGroup = (SurfaceManager.GetGroup(groupName));
                if (surfaceGroup != null)
                {
                    TreeViewItem header = CreateTreeViewItem(surfaceGroup.Name, "surfaceGroup.png");
                    header.Tag = surfaceGroup;
                    surfacesCtrl.Items.Add(header);
                    
                    // Sort list of surfaces
                    List<String> surfacesToSort = new List<String>();
                    foreach (Surface surface in surfaceGroup.Surfaces.Values)
                    {
                        surfacesToSort.Add(surface.Name);
                    }

                    surfacesToSort.Sort();

                    foreach (String surfaceName in surfacesToSort)
                    {
                        Surface surface = surfaceGroup.GetSurface(surfaceName);
                        if (surface != null)
                        {
                            TreeViewItem item = CreateTreeViewItem(surface.Name, surface.ImageFilename);
                            item.Tag = surface;
                            item.ToolTip = CreateSurfaceTooltip(surface);
                            // Right-click cycles the surface's image through
                            // OnSurfaceTreeViewItemRightClick; left-button picking is handled by
                            // OnSurfacePicked on the tree.
                            item.MouseRightButtonDown += OnSurfaceTreeViewItemRightClick;
                            header.Items.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the surface's current image file with the application the shell associates with
        /// its type.
        /// </summary>
        private void OnSurfaceDoubleClickedFromGallery(object sender, EventArgs e)
        {
            Button clickedButton = sender as Button;
            // The exact-type test means only a Tag whose type is Surface itself is handled, not a
            // subclass.
            if (clickedButton.Tag.GetType() == typeof(Surface))
            {
                Surface surface = (Surface)clickedButton.Tag;
                Process.Start(surface.ImageFilename);
            }
        }

        /// <summary>
        /// Applies the clicked gallery surface to the active Photoshop document through
        /// SelectSurface. Photoshop.Helpers.BlockRefresh is called first, even when there is no
        /// active document and nothing else happens.
        /// </summary>
        private void OnSurfacePickedFromGallery(object sender, EventArgs e)
        {
            Photoshop.Helpers.BlockRefresh();
            Button clickedButton = sender as Button;
            if (clickedButton.Tag.GetType() == typeof(Surface))
            {
                if (Photoshop.Application.HasActiveDocument)
                {
                    IMasterMaterialDocument matDoc = Documents.MasterMaterialDocumentFactory.FromPhotoshopDocument(Photoshop.Application.ActiveDocument);
                    Surface surface = (Surface)clickedButton.Tag;
                    matDoc.SelectSurface(surface);
                }
            }
        }

        /// <summary>
        /// Advances the surface's CurrentImageIndex, then rebuilds the button's thumbnail and
        /// tooltip from the surface's ImageFilename for the new index. This happens only while
        /// Photoshop has an active document.
        /// </summary>
        private void OnSurfaceGalleryButtonRightClick(object sender, EventArgs e)
        {
            Button clickedButton = sender as Button;
            if (clickedButton.Tag.GetType() == typeof(Surface))
            {
                if (Photoshop.Application.HasActiveDocument)
                {
                    Document doc = Photoshop.Application.ActiveDocument;
                    Surface surface = (Surface)clickedButton.Tag;
                    surface.CurrentImageIndex = (surface.CurrentImageIndex + 1);
                    ImageBrush buttonThumbnail = new ImageBrush();
                    buttonThumbnail.ImageSource = new BitmapImage(new Uri(surface.ImageFilename));
                    clickedButton.Background = buttonThumbnail;
                    clickedButton.ToolTip = CreateSurfaceTooltip(surface);
                }
            }
        }

        /// <summary>
        /// Tree counterpart of the gallery right-click: it advances the image index and rebuilds
        /// the item's header icon and tooltip. Only surface nodes have this handler attached.
        /// </summary>
        private void OnSurfaceTreeViewItemRightClick(object sender, EventArgs e)
        {
            TreeViewItem clickedTreeViewItem = sender as TreeViewItem;
            if (clickedTreeViewItem != null)
            {
                if (clickedTreeViewItem.Tag.GetType() == typeof(Surface))
                {
                    if (Photoshop.Application.HasActiveDocument)
                    {
                        Document doc = Photoshop.Application.ActiveDocument;
                        Surface surface = (Surface)clickedTreeViewItem.Tag;
                        surface.CurrentImageIndex = (surface.CurrentImageIndex + 1);
                        clickedTreeViewItem.Header = GetStackPanelForTreeViewItem(surface.Name, surface.ImageFilename);
                        clickedTreeViewItem.ToolTip = CreateSurfaceTooltip(surface);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the surface selected in surfacesCtrl to the active document. Group nodes carry a
        /// SurfaceGroup in Tag and fail the type test, so picking a group does nothing.
        /// </summary>
        private void OnSurfacePicked(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Photoshop.Helpers.BlockRefresh();
            TreeViewItem pickedItem = (TreeViewItem)surfacesCtrl.SelectedItem;
            if (pickedItem != null)
            {
                if (pickedItem.Tag.GetType() == typeof(Surface))
                {
                    if (Photoshop.Application.HasActiveDocument)
                    {
                        IMasterMaterialDocument matDoc = Documents.MasterMaterialDocumentFactory.FromPhotoshopDocument(Photoshop.Application.ActiveDocument);
                        Surface surface = (Surface)pickedItem.Tag;
                        matDoc.SelectSurface(surface);
                    }
                }
            }
        }

        /// <summary>
        /// Poll tick, run on a pool thread under lockObject and skipped during exports. When the
        /// active document is valid to export and its name differs from the last tick, or on the
        /// first valid tick, the controls are refreshed from its master material data. That covers
        /// export enabled, resize sizes, type-dependent channel boxes, the matching detail map tab,
        /// the status title and the resize check box. An invalid document clears the status and
        /// resets _lastActiveDocName to "".
        /// </summary>
        private void WatchPhotoshop(Object source, System.Timers.ElapsedEventArgs e)
        {
            lock (lockObject)
            {
                if (!_currentlyExporting)
                {
                    Document doc = null;
                    if (Photoshop.Application.HasActiveDocument)
                    {
                        doc = Photoshop.Application.ActiveDocument;
                        // Seeds the name on first sight, which makes the name comparison below see
                        // no change on that tick; _justOpened is what forces the first refresh.
                        if (_lastActiveDocName == null)
                        {
                            _lastActiveDocName = doc.Name;
                        }
                    }
                    else
                    {
                        // Each control change goes through Dispatcher.Invoke, which blocks this
                        // timer thread until the UI thread has run the lambda.
                        this.Dispatcher.Invoke(() =>
                        {
                            StatusContent = "";
                        });
                    }

                    // Called even when doc is null. Only the non-null branch below does any work,
                    // and a false result clears the status.
                    if (Export.IsValidToExport(doc, true))
                    {
                        if (doc != null)
                        {
                            if (_lastActiveDocName != null)
                            {
                                // Refreshes only on a change of document name. Switching between
                                // two documents refreshes, while staying on one document does not
                                // repeat the Photoshop queries every 250 ms.
                                if (doc.Name != _lastActiveDocName || _justOpened)
                                {
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        exportCtrl.IsEnabled = true;
                                    });

                                    // matDoc is built on this pool thread and then read inside the
                                    // Dispatcher lambdas below.
                                    IMasterMaterialDocument matDoc = Documents.MasterMaterialDocumentFactory.FromPhotoshopDocument(doc);

                                    // Selects the resize entry whose value equals the export size
                                    // as text, for example "1024".
                                    resizeWidthCtrl.Dispatcher.Invoke(() =>
                                    {
                                        resizeWidthCtrl.SelectedValue = matDoc.ExportWidth.ToString();
                                    });

                                    resizeHeightCtrl.Dispatcher.Invoke(() =>
                                    {
                                        resizeHeightCtrl.SelectedValue = matDoc.ExportHeight.ToString();
                                    });

                                    // Simplified documents turn off the emissive and material map
                                    // B boxes, and every other type turns them back on. Only
                                    // IsEnabled changes; the checked state is left as it was.
                                    switch (matDoc.Type)
                                    {
                                        case MasterMaterialDocumentType.Simplified:
                                            {
                                                this.Dispatcher.Invoke(() =>
                                                {
                                                    emissiveCtrl.IsEnabled = false;
                                                });
                                                this.Dispatcher.Invoke(() =>
                                                {
                                                    materialMapBCtrl.IsEnabled = false;
                                                });
                                            }
                                            break;
                                        default:
                                            {
                                                this.Dispatcher.Invoke(() =>
                                                {
                                                    emissiveCtrl.IsEnabled = true;
                                                });
                                                this.Dispatcher.Invoke(() =>
                                                {
                                                    materialMapBCtrl.IsEnabled = true;
                                                });
                                            }
                                            break;
                                    }

                                    // Find tab similar to Detail Map Group
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        // Relies on PopulateDetailMaps having placed a TabControl
                                        // in mainTabCtrl's third tab; the casts throw otherwise.
                                        TabItem detailMapTabItem = (TabItem)mainTabCtrl.Items[2];
                                        TabControl detailMapTabControl = (TabControl)detailMapTabItem.Content;
                                        
                                        foreach (TabItem item in detailMapTabControl.Items)
                                        {
                                            String header = item.Header.ToString();
                                            // Header text is compared with AssignedDetailMapGroup:
                                            // the matching tab is enabled and selected, and every
                                            // other tab is disabled. If no header matches, all
                                            // tabs are disabled and the selected tab stays as it
                                            // was.
                                            if (header != matDoc.AssignedDetailMapGroup)
                                            {
                                                item.IsEnabled = false;
                                            }
                                            else
                                            {
                                                item.IsEnabled = true;
                                                detailMapTabControl.SelectedItem = item;
                                            }
                                        }
                                    });
                                    
                                    // Status title of the form "name.psd (type description -
                                    // Version n)", built from the type's description and the
                                    // document's stored version.
                                    String title = String.Format("{0} ({1} - Version {2})", doc.Name, matDoc.Type.GetDescription(), matDoc.Version);
                                    
                                    if (title != null)
                                    {
                                        this.Dispatcher.Invoke(() =>
                                        {
                                            StatusContent = title;
                                        });
                                    }

                                    // The resize box is checked whenever the stored export size
                                    // differs from the document size. A 2048 by 2048 document
                                    // exporting at 1024 by 1024 checks it, while equal sizes clear
                                    // it.
                                    if (matDoc.ExportWidth != matDoc.Document.Width || matDoc.ExportHeight != matDoc.Document.Height)
                                    {
                                        this.Dispatcher.Invoke(() =>
                                        {
                                            enableResizeCtrl.IsChecked = true;
                                        });
                                    }
                                    else
                                    {
                                        this.Dispatcher.Invoke(() =>
                                        {
                                            enableResizeCtrl.IsChecked = false;
                                        });
                                    }
                                }
                                // Cleared only once a name has been recorded, so the forced
                                // refresh happens on the first valid tick.
                                _justOpened = false;
                            }
                            // Recorded on every valid tick, so the next tick compares against this
                            // document.
                            _lastActiveDocName = doc.Name;
                        }
                    }
                    else
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            StatusContent = "";
                        });
                        // Set to "" rather than null because the seeding step above skips non-null
                        // names. The next valid document's name then differs from "" and triggers
                        // a refresh.
                        _lastActiveDocName = "";
                    }
                }
            }
        }

        /// <summary>
        /// Each OnView handler follows one pattern. If Photoshop has an active document, it wraps
        /// the document as a master material document and asks it to display one channel; without
        /// one, the click is ignored. This handler displays the roughness modifier.
        /// </summary>
        private void OnViewRoughnessModifier(object sender, RoutedEventArgs e)
        {
            if (Photoshop.Application.HasActiveDocument)
            {
                IMasterMaterialDocument matDoc = Documents.MasterMaterialDocumentFactory.FromPhotoshopDocument(Photoshop.Application.ActiveDocument);
                matDoc.DisplayModifier();
            }
        }

        /// <summary>
        /// The handlers from here to OnViewDetailMapIntensity differ from OnViewRoughnessModifier
        /// only in the Display method they call on the wrapped document.
        /// </summary>
        private void OnViewAlbedo(object sender, RoutedEventArgs e)
        {
            if (Photoshop.Application.HasActiveDocument)
            {
                IMasterMaterialDocument matDoc = Documents.MasterMaterialDocumentFactory.FromPhotoshopDocument(Photoshop.Application.ActiveDocument);
                matDoc.DisplayAlbedo();
            }
        }

        private void OnViewAlpha(object sender, RoutedEventArgs e)
        {
            if (Photoshop.Application.HasActiveDocument)
            {
                IMasterMaterialDocument matDoc = Documents.MasterMaterialDocumentFactory.FromPhotoshopDocument(Photoshop.Application.ActiveDocument);
                matDoc.DisplayAlpha();
            }
        }

        private void OnViewNormal(object sender, RoutedEventArgs e)
        {
            if (Photoshop.Application.HasActiveDocument)
            {
                IMasterMaterialDocument matDoc = Documents.MasterMaterialDocumentFactory.FromPhotoshopDocument(Photoshop.Application.ActiveDocument);
                matDoc.DisplayNormal();
            }
        }

        private void OnViewRoughness(object sender, RoutedEventArgs e)
        {
            if (Photoshop.Application.HasActiveDocument)
            {
                IMasterMaterialDocument matDoc = Documents.MasterMaterialDocumentFactory.FromPhotoshopDocument(Photoshop.Application.ActiveDocument);
                matDoc.DisplayRoughness();
            }
        }

        private void OnViewMetalness(object sender, RoutedEventArgs e)
        {
            if (Photoshop.Application.HasActiveDocument)
            {
                IMasterMaterialDocument matDoc = Documents.MasterMaterialDocumentFactory.FromPhotoshopDocument(Photoshop.Application.ActiveDocument);
                matDoc.DisplayMetalness();
            }
        }

        private void OnViewSheen(object sender, RoutedEventArgs e)
        {
            if (Photoshop.Application.HasActiveDocument)
            {
                IMasterMaterialDocument matDoc = Documents.MasterMaterialDocumentFactory.FromPhotoshopDocument(Photoshop.Application.ActiveDocument);
                matDoc.DisplaySheen();
            }
        }

        private void OnViewHeight(object sender, RoutedEventArgs e)
        {
            if (Photoshop.Application.HasActiveDocument)
            {
                IMasterMaterialDocument matDoc = Documents.MasterMaterialDocumentFactory.FromPhotoshopDocument(Photoshop.Application.ActiveDocument);
                matDoc.DisplayHeight();
            }
        }

        private void OnViewAO(object sender, RoutedEventArgs e)
        {
            if (Photoshop.Application.HasActiveDocument)
            {
                IMasterMaterialDocument matDoc = Documents.MasterMaterialDocumentFactory.FromPhotoshopDocument(Photoshop.Application.ActiveDocument);
                matDoc.DisplayAmbientOcclusion();
            }
        }

        private void OnViewTranslucency(object sender, RoutedEventArgs e)
        {
            if (Photoshop.Application.HasActiveDocument)
            {
                IMasterMaterialDocument matDoc = Documents.MasterMaterialDocumentFactory.FromPhotoshopDocument(Photoshop.Application.ActiveDocument);
                matDoc.DisplayTranslucency();
            }
        }

        private void OnViewEmissive(object sender, RoutedEventArgs e)
        {
            if (Photoshop.Application.HasActiveDocument)
            {
                IMasterMaterialDocument matDoc = Documents.MasterMaterialDocumentFactory.FromPhotoshopDocument(Photoshop.Application.ActiveDocument);
                matDoc.DisplayEmissive();
            }
        }

        private void OnViewDetailMapIndex(object sender, RoutedEventArgs e)
        {
            if (Photoshop.Application.HasActiveDocument)
            {
                IMasterMaterialDocument matDoc = Documents.MasterMaterialDocumentFactory.FromPhotoshopDocument(Photoshop.Application.ActiveDocument);
                matDoc.DisplayDetailMapIDs();
            }
        }

        private void OnViewDetailMapIntensity(object sender, RoutedEventArgs e)
        {
            if (Photoshop.Application.HasActiveDocument)
            {
                IMasterMaterialDocument matDoc = Documents.MasterMaterialDocumentFactory.FromPhotoshopDocument(Photoshop.Application.ActiveDocument);
                matDoc.DisplayDetailMapIntensity();
            }
        }

        /// <summary>
        /// Reads the four slider values at click time and hands them, with the wrapped active
        /// document, to Substance.CreateAlbedoMap. Nothing happens without an active document.
        /// </summary>
        private void OnSbsCreateAlbedo(object sender, RoutedEventArgs e)
        {
            if (Photoshop.Application.HasActiveDocument)
            {
                IMasterMaterialDocument matDoc = Documents.MasterMaterialDocumentFactory.FromPhotoshopDocument(Photoshop.Application.ActiveDocument);
                Substance.CreateAlbedoMap(matDoc, sbsLightEqualizerCtrl.Value, sbsHighlightCancelCtrl.Value, sbsShadowCancelCtrl.Value, sbsDiff2AlbedoCtrl.Value);
            }
        }

        /// <summary>
        /// Takes only the normal intensity slider's current value.
        /// </summary>
        private void OnSbsCreateNormal(object sender, RoutedEventArgs e)
        {
            if (Photoshop.Application.HasActiveDocument)
            {
                IMasterMaterialDocument matDoc = Documents.MasterMaterialDocumentFactory.FromPhotoshopDocument(Photoshop.Application.ActiveDocument);
                Substance.CreateNormalMap(matDoc, sbsNormalIntensityCtrl.Value);
            }
        }

        /// <summary>
        /// Takes only the AO spreading slider's current value.
        /// </summary>
        private void OnSbsCreateAO(object sender, RoutedEventArgs e)
        {
            if (Photoshop.Application.HasActiveDocument)
            {
                IMasterMaterialDocument matDoc = Documents.MasterMaterialDocumentFactory.FromPhotoshopDocument(Photoshop.Application.ActiveDocument);
                Substance.CreateAmbientOcclusionMap(matDoc, sbsAOSpreadingCtrl.Value);
            }
        }

        /// <summary>
        /// Unlike the handlers above, this one passes no slider values.
        /// </summary>
        private void OnSbsCreateHeight(object sender, RoutedEventArgs e)
        {
            if (Photoshop.Application.HasActiveDocument)
            {
                IMasterMaterialDocument matDoc = Documents.MasterMaterialDocumentFactory.FromPhotoshopDocument(Photoshop.Application.ActiveDocument);
                Substance.CreateHeightMap(matDoc);
            }
        }

        /// <summary>
        /// Stores settings first, so the chosen size, lock and type are kept even if creation
        /// fails. Sizes are parsed from the combo boxes' text, so entries must be plain integers
        /// such as "2048"; any other text makes Int32.Parse throw FormatException.
        /// </summary>
        private void OnCreateNewDocument(object sender, RoutedEventArgs e)
        {
            StoreSettings();

            Photoshop.Helpers.BlockRefresh();
            int width = Int32.Parse(newDocWidthCtrl.Text);
            int height = Int32.Parse(newDocHeightCtrl.Text);

            // A type must be selected; its Tag holds the MasterMaterialDocumentType that
            // PopulateDocumentType stored there.
            ComboBoxItem item = (ComboBoxItem)createMasterDocTypeCtrl.SelectedItem;
            MasterMaterialDocumentType type = (MasterMaterialDocumentType)item.Tag;

            Documents.MasterMaterialDocumentFactory.Create(type, width, height);
        }

        /// <summary>
        /// Converts the active document into the master material type chosen in
        /// convertMasterDocTypeCtrl. With no active document it returns before anything else.
        /// </summary>
        private void OnConvertExistingDocument(object sender, RoutedEventArgs e)
        {
            bool readyToConvert = true;

            if (!Photoshop.Application.HasActiveDocument)
                return;

            Photoshop.Helpers.BlockRefresh();

            // A TIF must become a PSD before conversion. Declining the prompt keeps
            // readyToConvert true and converts the TIF in place.
            if (Photoshop.Application.ActiveDocument.Name.EndsWith(".tif"))
            {
                if (MessageBox.Show(
                    "Would you like to convert the existing TIF file to a PSD file?  A PSD file is required in order to export.\n\nThis process will automatically mark the new PSD file for \"Add\", and mark the TIF file for \"Delete\" in your default changelist.",
                    "Photoshop PBR",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question
                    ) == MessageBoxResult.Yes)
                {
                    // A failed TIF-to-PSD conversion sets readyToConvert false, and the document
                    // is left as it is. The .tif test on Name is case-sensitive, so a name ending
                    // in ".TIF" skips the prompt.
                    readyToConvert = Photoshop.ConvertTifToPsd(Photoshop.Application.ActiveDocument, false);
                }
            }

            if (readyToConvert)
            {
                ComboBoxItem item = (ComboBoxItem)convertMasterDocTypeCtrl.SelectedItem;
                MasterMaterialDocumentType type = (MasterMaterialDocumentType)item.Tag;

                Documents.MasterMaterialDocumentFactory.ConvertToType(Photoshop.Application.ActiveDocument, type);

                // Forces WatchPhotoshop to refresh on its next tick, since the document's name is
                // unchanged but its type and settings are not.
                _lastActiveDocName = "";
            }
        }

        /// <summary>
        /// Copies the width index into the height box while the lock is on. The null checks cover
        /// SelectionChanged raised inside InitializeComponent before both combo fields exist.
        /// </summary>
        private void OnNewDocWidthChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lockResolutionCtrl.IsChecked == true && newDocHeightCtrl != null && newDocWidthCtrl != null)
            {
                newDocHeightCtrl.SelectedIndex = newDocWidthCtrl.SelectedIndex;
            }
        }

        /// <summary>
        /// Locking disables the height box and copies the width's selected index into it.
        /// </summary>
        private void OnLockChecked(object sender, RoutedEventArgs e)
        {
            if (newDocHeightCtrl != null)
            {
                newDocHeightCtrl.IsEnabled = false;
                newDocHeightCtrl.SelectedIndex = newDocWidthCtrl.SelectedIndex;
            }
        }

        /// <summary>
        /// Unlocking only re-enables the height box; its current selection stays as it was.
        /// </summary>
        private void OnLockUnchecked(object sender, RoutedEventArgs e)
        {
            if (newDocHeightCtrl != null)
            {
                newDocHeightCtrl.IsEnabled = true;
            }
        }

        /// <summary>
        /// Runs only when IsLatestVersionOfTool returns true. It gathers master material documents,
        /// either every open document or only the active one, and applies the optional resize to
        /// each. It then calls Export.DoExport once with options built from the check boxes.
        /// _currentlyExporting is raised for the whole run so the poll and backup timers stay idle.
        /// </summary>
        private void OnExport(object sender, RoutedEventArgs e)
        {
            if (IsLatestVersionOfTool())
            {
                _currentlyExporting = true;

                if (exportAllOpenDocsCtrl.IsChecked == true)
                {
                    if (enableResizeCtrl.IsChecked == true)
                    {
                        // Counts documents that pass IsValidToExport. The warning appears only
                        // when more than one would be resized, so a single document is resized
                        // without asking.
                        int numDocsToResize = 0;
                        foreach (Document doc in Photoshop.Application.Documents)
                        {
                            if (Export.IsValidToExport(doc, false))
                            {
                                numDocsToResize = (numDocsToResize + 1);
                            }
                        }
                        if (numDocsToResize > 1)
                        {
                            // Confirm that they really want to do this since it will resize all the open images to the passed in resolution...
                            int resizeWidth = Convert.ToInt32(resizeWidthCtrl.SelectedValue);
                            // Both sizes are read from the resize combo boxes' selected values for
                            // the warning text.
                            int resizeHeight = Convert.ToInt32(resizeHeightCtrl.SelectedValue);
                            String message = String.Format("WARNING! All open documents will be resized to {0}x{1}!  If you do not want this, then either disable the \"All Open Documents\" or \"Resize\" export options.\n\nWould you like to proceed with exporting?", resizeWidth, resizeHeight);
                            if (MessageBox.Show(
                                message,
                                "Photoshop PBR",
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Warning
                            ) == MessageBoxResult.No)
                            {
                                // Declining clears the flag before returning; without this the
                                // timers would stay idle.
                                _currentlyExporting = false;
                                return;
                            }
                        }
                    }
                }
            
                // Stored after the confirmation, so a declined export leaves the registry
                // untouched.
                StoreSettings();

                List<IMasterMaterialDocument> validDocuments = new List<IMasterMaterialDocument>();

                if (exportAllOpenDocsCtrl.IsChecked == true)
                {
                    foreach (Document doc in Photoshop.Application.Documents)
                    {
                        if (Export.IsValidToExport(doc, false))
                        {
                            // Each valid document is wrapped, and when resizing is on, its
                            // ExportWidth and ExportHeight are overridden with the resize
                            // selections.
                            IMasterMaterialDocument matDoc = Documents.MasterMaterialDocumentFactory.FromPhotoshopDocument(doc);

                            if (enableResizeCtrl.IsChecked == true)
                            {
                                matDoc.ExportWidth = Convert.ToInt32(resizeWidthCtrl.SelectedValue);
                                matDoc.ExportHeight = Convert.ToInt32(resizeHeightCtrl.SelectedValue);
                            }

                            validDocuments.Add(matDoc);
                        }
                        else if (doc.FullName.ToLower().EndsWith(".tif"))
                        {
                            // Invalid documents whose full path ends in .tif are offered
                            // conversion to PSD; the path is lowered first, so ".TIF" matches too.
                            // Converted documents are then wrapped and resized like valid ones,
                            // and the rest are left out.
                            if (MessageBox.Show(
                                "Would you like to convert the existing TIF file to a PSD file?  A PSD file is required in order to export.\n\nThis process will automatically mark the new PSD file for \"Add\", and mark the TIF file for \"Delete\" in your default changelist.",
                                "Photoshop PBR",
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Question
                                ) == MessageBoxResult.Yes)
                            {
                                bool converted = Photoshop.ConvertTifToPsd(doc, false);
                                if (converted)
                                {
                                    IMasterMaterialDocument matDoc = Documents.MasterMaterialDocumentFactory.FromPhotoshopDocument(doc);

                                    if (enableResizeCtrl.IsChecked == true)
                                    {
                                        matDoc.ExportWidth = Convert.ToInt32(resizeWidthCtrl.SelectedValue);
                                        matDoc.ExportHeight = Convert.ToInt32(resizeHeightCtrl.SelectedValue);
                                    }

                                    validDocuments.Add(matDoc);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A document counts as saved only if reading FullName completes without an
                    // exception; any exception leaves isUnsaved true.
                    bool isUnsaved = true;
                    try
                    {
                        String temp = Photoshop.Application.ActiveDocument.FullName;
                        isUnsaved = false;
                    }
                    catch
                    {
                    }
                    if (!isUnsaved)
                    {
                        // Same rules as the all-documents branch, applied to the active document
                        // alone.
                        if (Export.IsValidToExport(Photoshop.Application.ActiveDocument, false))
                        {
                            IMasterMaterialDocument matDoc = Documents.MasterMaterialDocumentFactory.FromPhotoshopDocument(Photoshop.Application.ActiveDocument);

                            if (enableResizeCtrl.IsChecked == true)
                            {
                                matDoc.ExportWidth = Convert.ToInt32(resizeWidthCtrl.SelectedValue);
                                matDoc.ExportHeight = Convert.ToInt32(resizeHeightCtrl.SelectedValue);
                            }

                            validDocuments.Add(matDoc);
                        }
                        else if (Photoshop.Application.ActiveDocument.FullName.ToLower().EndsWith(".tif"))
                        {
                            if (MessageBox.Show(
                                "Would you like to convert the existing TIF file to a PSD file?  A PSD file is required in order to export.\n\nThis process will automatically mark the new PSD file for \"Add\", and mark the TIF file for \"Delete\" in your default changelist.",
                                "Photoshop PBR",
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Question
                                ) == MessageBoxResult.Yes)
                            {
                                bool converted = Photoshop.ConvertTifToPsd(Photoshop.Application.ActiveDocument, false);
                                if (converted)
                                {
                                    IMasterMaterialDocument matDoc = Documents.MasterMaterialDocumentFactory.FromPhotoshopDocument(Photoshop.Application.ActiveDocument);

                                    if (enableResizeCtrl.IsChecked == true)
                                    {
                                        matDoc.ExportWidth = Convert.ToInt32(resizeWidthCtrl.SelectedValue);
                                        matDoc.ExportHeight = Convert.ToInt32(resizeHeightCtrl.SelectedValue);
                                    }

                                    validDocuments.Add(matDoc);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Shown in place of exporting the active document; validDocuments stays
                        // empty for the DoExport call below.
                        MessageBox.Show(
                            "The document must be saved to disk first before you can export!",
                            "Photoshop PBR",
                            MessageBoxButton.OK,
                            MessageBoxImage.Exclamation
                        );
                    }
                }

                // Options mirror the check boxes, and .Value assumes two-state boxes whose
                // IsChecked is not null. LiveUpdate comes from the DDS conversion box, and exports
                // from this window always use Quiet off and SaveBackup on.
                ExportOptions options = new ExportOptions();
                options.Path = exportDirCtrl.Text;
                options.UseDocumentAsExportPath = useDocPathCtrl.IsChecked.Value;
                options.ExportAlbedo = albedoCtrl.IsChecked.Value;
                options.ExportAlpha = alphaCtrl.IsChecked.Value;
                options.ExportNormal = normalCtrl.IsChecked.Value;
                options.ExportEmissive = emissiveCtrl.IsChecked.Value;
                options.ExportMaterialMapA = materialMapACtrl.IsChecked.Value;
                options.ExportMaterialMapB = materialMapBCtrl.IsChecked.Value;
                options.LiveUpdate = convertToDDSCtrl.IsChecked.Value;
                options.Quiet = false;
                options.SaveBackup = true;

                // Packing needs both channels. With albedo on and alpha off, PackAlbedoAlpha is
                // false whatever the pack box says.
                if (options.ExportAlbedo && options.ExportAlpha)
                {
                    options.PackAlbedoAlpha = packAlbedoAlphaCtrl.IsChecked.Value;
                }
                else
                {
                    options.PackAlbedoAlpha = false;
                }

                Export.DoExport(validDocuments.ToArray(), options);
                _currentlyExporting = false;
            }
        }

        /// <summary>
        /// Folder picker that starts at the project root. The export folder text changes only when
        /// the dialog's FileName is non-null, so cancelling keeps the old path.
        /// </summary>
        private void OnChooseExportDir(object sender, RoutedEventArgs e)
        {
            LORVIVIO.Base.Configuration.IConfig config = LORVIVIO.Base.Configuration.ConfigFactory.CreateConfig();
            LORVIVIO.Editor.Controls.RsSelectFolderDialog dialog = new LORVIVIO.Editor.Controls.RsSelectFolderDialog(System.Guid.NewGuid());
            dialog.InitialDirectory = config.Project.Root;
            dialog.ShowDialog();
            if (dialog.FileName != null)
            {
                exportDirCtrl.Text = dialog.FileName;
            }
        }

        /// <summary>
        /// While exports go beside each document, the manual export folder box and its picker are
        /// disabled. The null check covers Checked raised during InitializeComponent.
        /// </summary>
        private void OnUseDocPathChecked(object sender, RoutedEventArgs e)
        {
            if (useDocPathCtrl != null)
            {
                exportDirCtrl.IsEnabled = false;
                pickExportDirCtrl.IsEnabled = false;
            }
        }

        private void OnUseDocPathUnchecked(object sender, RoutedEventArgs e)
        {
            if (useDocPathCtrl != null)
            {
                exportDirCtrl.IsEnabled = true;
                pickExportDirCtrl.IsEnabled = true;
            }
        }

        /// <summary>
        /// The resize size boxes are editable only while resizing is enabled; WatchPhotoshop also
        /// sets this box from each newly active document.
        /// </summary>
        private void OnEnableResizeChecked(object sender, RoutedEventArgs e)
        {
            if (resizeHeightCtrl != null)
            {
                resizeHeightCtrl.IsEnabled = true;
                resizeWidthCtrl.IsEnabled = true;
            }
        }

        private void OnEnableResizeUnchecked(object sender, RoutedEventArgs e)
        {
            if (resizeHeightCtrl != null)
            {
                resizeHeightCtrl.IsEnabled = false;
                resizeWidthCtrl.IsEnabled = false;
            }
        }

        /// <summary>
        /// Sets the tooltip, just before it opens, to the albedo file name an export would produce.
        /// The name is the last active document's name without extension plus the naming
        /// convention's suffix, so "brick.psd" reads "&lt;Albedo name&gt;:
        /// brick&lt;suffix&gt;.tif". With _lastActiveDocName set to "", the base name is empty. The
        /// handlers below do the same for alpha, normal, emissive and both material maps.
        /// </summary>
        private void OnAlbedoTooltipOpening(object sender, ToolTipEventArgs e)
        {
            if (_lastActiveDocName != null)
            {
                albedoCtrl.ToolTip = String.Format(
                    "{0}: {1}{2}.tif",
                    TextureNamingConvention.Albedo.Name,
                    Path.GetFileNameWithoutExtension(_lastActiveDocName),
                    TextureNamingConvention.Albedo.Suffix
                );
            }
        }

        private void OnAlphaTooltipOpening(object sender, ToolTipEventArgs e)
        {
            if (_lastActiveDocName != null)
            {
                alphaCtrl.ToolTip = String.Format(
                    "{0}: {1}{2}.tif",
                    TextureNamingConvention.Alpha.Name,
                    Path.GetFileNameWithoutExtension(_lastActiveDocName),
                    TextureNamingConvention.Alpha.Suffix
                );
            }
        }

        private void OnNormalTooltipOpening(object sender, ToolTipEventArgs e)
        {
            if (_lastActiveDocName != null)
            {
                normalCtrl.ToolTip = String.Format(
                    "{0}: {1}{2}.tif",
                    TextureNamingConvention.Normal.Name,
                    Path.GetFileNameWithoutExtension(_lastActiveDocName),
                    TextureNamingConvention.Normal.Suffix
                );
            }
        }

        private void OnEmissiveTooltipOpening(object sender, ToolTipEventArgs e)
        {
            if (_lastActiveDocName != null)
            {
                emissiveCtrl.ToolTip = String.Format(
                    "{0}: {1}{2}.tif",
                    TextureNamingConvention.Emissive.Name,
                    Path.GetFileNameWithoutExtension(_lastActiveDocName),
                    TextureNamingConvention.Emissive.Suffix
                );
            }
        }

        private void OnMaterialMapATooltipOpening(object sender, ToolTipEventArgs e)
        {
            if (_lastActiveDocName != null)
            {
                materialMapACtrl.ToolTip = String.Format(
                    "{0}: {1}{2}.tif",
                    TextureNamingConvention.PBRMaterialMapA.Name,
                    Path.GetFileNameWithoutExtension(_lastActiveDocName),
                    TextureNamingConvention.PBRMaterialMapA.Suffix
                );
            }
        }

        private void OnMaterialMapBTooltipOpening(object sender, ToolTipEventArgs e)
        {
            if (_lastActiveDocName != null)
            {
                materialMapBCtrl.ToolTip = String.Format(
                    "{0}: {1}{2}.tif",
                    TextureNamingConvention.PBRMaterialMapB.Name,
                    Path.GetFileNameWithoutExtension(_lastActiveDocName),
                    TextureNamingConvention.PBRMaterialMapB.Suffix
                );
            }
        }

        /// <summary>
        /// Saved immediately. IsLatestVersionOfTool reads Photoshop.UseSourceControl on each call,
        /// so the change applies from the next export.
        /// </summary>
        private void OnUseSourceControlChecked(object sender, RoutedEventArgs e)
        {
            Photoshop.UseSourceControl = true;
            StoreSettings();
        }

        /// <summary>
        /// With source control off, IsLatestVersionOfTool returns true without contacting Perforce.
        /// </summary>
        private void OnUseSourceControlUnchecked(object sender, RoutedEventArgs e)
        {
            Photoshop.UseSourceControl = false;
            StoreSettings();
        }

        private void OnNumBackupsChanged(object sender, TextChangedEventArgs e)
        {
            // An empty box, or one that is not a number, is ignored, so the user can clear the
            // field while typing.
            if (Int32.TryParse(numBackupsCtrl.Text, out int numBackups))
            {
                // Values above MaxNumBackups or below MinNumBackups are replaced, and the box text
                // is rewritten, before storing. Rewriting Text inside TextChanged raises this
                // handler again with the clamped text, which is then in range and is stored once
                // more.
                if (numBackups > Photoshop.Backup.MaxNumBackups)
                {
                    numBackups = Photoshop.Backup.MaxNumBackups;
                    numBackupsCtrl.Text = Photoshop.Backup.MaxNumBackups.ToString();
                }
                if (numBackups < Photoshop.Backup.MinNumBackups)
                {
                    numBackups = Photoshop.Backup.MinNumBackups;
                    numBackupsCtrl.Text = Photoshop.Backup.MinNumBackups.ToString();
                }
                Photoshop.Backup.NumBackups = numBackups;
                StoreSettings();
            }
        }

        /// <summary>
        /// Turning backups on enables the four backup setting boxes and starts the timer. The null
        /// check covers this handler running from RestoreSettings during construction, before the
        /// timer exists.
        /// </summary>
        private void OnEnableBackupChecked(object sender, RoutedEventArgs e)
        {
            Photoshop.Backup.Enabled = true;
            StoreSettings();
            numBackupsCtrl.IsEnabled = true;
            backupLocationCtrl.IsEnabled = true;
            backupIntervalCtrl.IsEnabled = true;
            backupFilenameCtrl.IsEnabled = true;

            if(_backupTimer != null)
            {
                _backupTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Turning backups off disables the boxes and stops the timer; an AutoBackup call already
        /// running on a pool thread is not interrupted.
        /// </summary>
        private void OnEnableBackupUnchecked(object sender, RoutedEventArgs e)
        {
            Photoshop.Backup.Enabled = false;
            StoreSettings();
            numBackupsCtrl.IsEnabled = false;
            backupLocationCtrl.IsEnabled = false;
            backupIntervalCtrl.IsEnabled = false;
            backupFilenameCtrl.IsEnabled = false;

            if (_backupTimer != null)
            {
                _backupTimer.Enabled = false;
            }
        }

        /// <summary>
        /// Runs on every text change. Text that is not an existing folder shows a warning and
        /// leaves Photoshop.Backup.BackupDirectory and the registry unchanged, while an existing
        /// folder is stored at once.
        /// </summary>
        private void OnBackupDirectoryChanged(object sender, TextChangedEventArgs e)
        {
            String directory = backupLocationCtrl.Text;

            if (!Directory.Exists(directory))
            {
                MessageBox.Show(
                    "The directory does not exist!  Please enter a valid directory.",
                    "Photoshop PBR",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning
                );
                return;
            }
            
            Photoshop.Backup.BackupDirectory = directory;
            StoreSettings();
        }

        private void OnBackupDirectoryInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
        }

        private void OnOpenLatestBackup(object sender, RoutedEventArgs e)
        {
            // Passes Photoshop's COM application object to Backup.OpenLastBackup.
            Photoshop.Backup.OpenLastBackup(Photoshop.Application.ComObject);
        }

        /// <summary>
        /// Makes one backup of the active document on demand. Enabled is switched on only around
        /// this call and then put back, and StoreSettings is not called, so the stored backup
        /// setting and the timer are unchanged.
        /// </summary>
        private void OnBackupNow(object sender, RoutedEventArgs e)
        {
            bool backupEnabled = Photoshop.Backup.Enabled;
            Photoshop.Backup.Enabled = true;
            Photoshop.Backup.CreateBackup(Photoshop.Application.ActiveDocument);
            Photoshop.Backup.Enabled = backupEnabled;
        }

        /// <summary>
        /// A numeric interval is stored and applied to the timer at once, and non-numeric text is
        /// ignored. The null check skips the call that RestoreSettings causes during construction,
        /// when Photoshop.Backup.Interval has already been set directly.
        /// </summary>
        private void OnBackupIntervalChanged(object sender, TextChangedEventArgs e)
        {
            if (_backupTimer != null)
            {
                if (Int32.TryParse(backupIntervalCtrl.Text, out int interval))
                {
                    Photoshop.Backup.Interval = interval;
                    _backupTimer.Interval = Photoshop.Backup.IntervalInMilliseconds;
                    StoreSettings();
                }
            }
        }

        /// <summary>
        /// Runs on a pool thread at each backup interval. It skips the backup while an export is in
        /// progress but does not take lockObject.
        /// </summary>
        private void AutoBackup(Object source, System.Timers.ElapsedEventArgs e)
        {
            if (!_currentlyExporting)
            {
                Photoshop.Backup.CreateBackup(Photoshop.Application.ActiveDocument);
            }
        }

        /// <summary>
        /// Every edit of the name box is stored exactly as typed.
        /// </summary>
        private void OnBackupFilenameChanged(object sender, TextChangedEventArgs e)
        {
            Photoshop.Backup.BackupName = backupFilenameCtrl.Text;
            StoreSettings();
        }

        private void OnResizeWidthChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lockResizeAspectCtrl != null)
            {
                if (lockResizeAspectCtrl.IsChecked == true)
                {
                    double w = Convert.ToDouble(resizeWidthCtrl.SelectedValue);
                    double h = Convert.ToDouble(resizeHeightCtrl.SelectedValue);

                    double aspectRatio = (w / h);
                    double newHeight = h - (h * aspectRatio);
                    Console.WriteLine(newHeight);
                }
            }
        }

        private void OnResizeHeightChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lockResizeAspectCtrl != null)
            {
                if (lockResizeAspectCtrl.IsChecked == true)
                {
                }
            }
        }

        /// <summary>
        /// Stores settings so the chosen tab is remembered. SelectionChanged is a bubbling event,
        /// so selection changes from selectors nested inside the control that raises it also reach
        /// this handler. _finishedOpening blocks all of this during startup.
        /// </summary>
        private void OnMainTabSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_finishedOpening)
            {
                StoreSettings();
            }
        }

        /// <summary>
        /// Same rule for the materials tab, which lets RestoreSettings reopen the last materials
        /// tab used.
        /// </summary>
        private void OnMaterialTabChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_finishedOpening)
            {
                StoreSettings();
            }
        }

        /// <summary>
        /// Opens the same help page as HandleContextHelp.
        /// </summary>
        private void OnHelpClicked(object sender, RoutedEventArgs e)
        {
            Process.Start("https://wiki.example/index.php/Photoshop_PBR");
        }

        /// <summary>
        /// Applies the chosen detail map, taken from the Tag set in PopulateDetailMaps, to the
        /// active document.
        /// </summary>
        private void OnDetailMapSelected(object sender, SelectionChangedEventArgs e)
        {
            ListBoxItem selectedItem = (sender as ListBox).SelectedItem as ListBoxItem;
            DetailMap detailMap = (DetailMap)selectedItem.Tag;
            IMasterMaterialDocument matDoc = Documents.MasterMaterialDocumentFactory.FromPhotoshopDocument(Photoshop.Application.ActiveDocument);
            matDoc.SelectDetailMap(detailMap);
        }

        private void OnOpenExportDir(object sender, RoutedEventArgs e)
        {
            // Open export directory in windows explorer...
            if (useDocPathCtrl.IsChecked.Value)
            {
                // When exporting beside documents, Explorer opens on the active document's folder;
                // otherwise it opens the typed export folder.
                IMasterMaterialDocument activeMatDoc = Documents.MasterMaterialDocumentFactory.FromPhotoshopDocument(Photoshop.Application.ActiveDocument);
                if (activeMatDoc != null)
                {
                    Process.Start(Path.GetDirectoryName(activeMatDoc.Document.FullName));
                }
            }
            else
            {
                Process.Start(exportDirCtrl.Text);
            }
        }

        private void OnRoughnessLayerOpacityClicked(object sender, RoutedEventArgs e)
        {
            double opacity = Convert.ToDouble(((MenuItem)sender).Tag);
            IMasterMaterialDocument matDoc = Documents.MasterMaterialDocumentFactory.FromPhotoshopDocument(Photoshop.Application.ActiveDocument);
            matDoc.SetRoughnessOpacity(opacity);
        }

        private void OnModifierLayerOpacityClicked(object sender, RoutedEventArgs e)
        {
            // Same as the roughness handler, applied to the modifier layer.
            double opacity = Convert.ToDouble(((MenuItem)sender).Tag);
            IMasterMaterialDocument matDoc = Documents.MasterMaterialDocumentFactory.FromPhotoshopDocument(Photoshop.Application.ActiveDocument);
            matDoc.SetModifierOpacity(opacity);
        }

        /// <summary>
        /// The pack option is enabled only while both albedo and alpha are checked. The null checks
        /// cover Checked events raised during InitializeComponent.
        /// </summary>
        private void OnAlphaChecked(object sender, RoutedEventArgs e)
        {
            if (packAlbedoAlphaCtrl != null && alphaCtrl != null)
            {
                if (albedoCtrl.IsChecked == true && alphaCtrl.IsChecked == true)
                {
                    packAlbedoAlphaCtrl.IsEnabled = true;
                }
                else
                {
                    packAlbedoAlphaCtrl.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Unchecking either channel disables packing at once, and OnExport also forces
        /// PackAlbedoAlpha false unless both channels are exported.
        /// </summary>
        private void OnAlphaUnchecked(object sender, RoutedEventArgs e)
        {
            if (packAlbedoAlphaCtrl != null && alphaCtrl != null)
            {
                packAlbedoAlphaCtrl.IsEnabled = false;
            }
        }

        /// <summary>
        /// Mirror of OnAlphaChecked for the albedo box.
        /// </summary>
        private void OnAlbedoChecked(object sender, RoutedEventArgs e)
        {
            if (packAlbedoAlphaCtrl != null && albedoCtrl != null)
            {
                if (alphaCtrl.IsChecked == true && albedoCtrl.IsChecked == true)
                {
                    packAlbedoAlphaCtrl.IsEnabled = true;
                }
                else
                {
                    packAlbedoAlphaCtrl.IsEnabled = false;
                }
            }
        }

        private void OnAlbedoUnchecked(object sender, RoutedEventArgs e)
        {
            if (packAlbedoAlphaCtrl != null && albedoCtrl != null)
            {
                packAlbedoAlphaCtrl.IsEnabled = false;
            }
        }
    }

} // PhotoshopPBR namespace
