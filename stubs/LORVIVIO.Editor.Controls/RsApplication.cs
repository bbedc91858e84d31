// Replacement for the maker's LORVIVIO.Editor.Controls library, not held in this repository:
// only the members that Photoshop PBR calls.
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace LORVIVIO.Editor.Controls
{
    /// <summary>
    /// Application that starts with the window CreateMainWindow() makes, optionally as a single
    /// instance and with the main window's position and size kept between sessions.
    /// </summary>
    public abstract class RsApplication : Application
    {
        #region Properties
        /// <summary>
        /// Address named in the message shown for an unhandled exception.
        /// </summary>
        public abstract String AuthorEmailAddress { get; }
        /// <summary>
        /// Names the single-instance mutex and the folder that holds the saved layout.
        /// </summary>
        public abstract String UniqueName { get; }
        /// <summary>
        /// When true, the main window's position and size are kept between sessions.
        /// </summary>
        protected virtual bool MakeLayoutPersistent { get { return false; } }

        /// <summary>
        /// %APPDATA%\UniqueName\Layout.txt: "Left Top Width Height Maximized".
        /// </summary>
        private String LayoutFilename
        {
            get
            {
                String folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                return Path.Combine(Path.Combine(folder, UniqueName), "Layout.txt");
            }
        }
        #endregion

        #region Controller Methods
        protected abstract Window CreateMainWindow();

        /// <summary>
        /// Runs the application with the window CreateMainWindow() makes, until it shuts down.
        /// Call from an [STAThread] Main.
        /// </summary>
        public static void OnEntry(RsApplication app, ApplicationMode mode)
        {
            Mutex mutex = null;
            try
            {
                if (mode == ApplicationMode.Single)
                {
                    bool createdNew;
                    mutex = new Mutex(true, app.UniqueName, out createdNew);
                    if (!createdNew)
                    {
                        MessageBox.Show(String.Format("{0} is already running.", app.UniqueName), app.UniqueName,
                            MessageBoxButton.OK, MessageBoxImage.Information);
                        mutex.Dispose();
                        mutex = null;
                        return;
                    }
                }

                app.DispatcherUnhandledException += app.OnUnhandledException;

                Window mainWindow = app.CreateMainWindow();
                if (app.MakeLayoutPersistent)
                {
                    app.RestoreLayout(mainWindow);
                    mainWindow.Closing += (sender, e) => app.StoreLayout(mainWindow);
                }
                app.Run(mainWindow);
            }
            finally
            {
                if (mutex != null)
                {
                    mutex.ReleaseMutex();
                    mutex.Dispose();
                }
            }
        }

        private void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Not handled: the application still ends after the message.
            MessageBox.Show(String.Format("{0} has stopped because of an error. Please send this message to {1}.\n\n{2}",
                UniqueName, AuthorEmailAddress, e.Exception), UniqueName, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void RestoreLayout(Window window)
        {
            if (!File.Exists(LayoutFilename))
            {
                return;
            }
            try
            {
                String[] values = File.ReadAllText(LayoutFilename).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                Rect bounds = new Rect(
                    Double.Parse(values[0], CultureInfo.InvariantCulture),
                    Double.Parse(values[1], CultureInfo.InvariantCulture),
                    Double.Parse(values[2], CultureInfo.InvariantCulture),
                    Double.Parse(values[3], CultureInfo.InvariantCulture));

                // A layout saved on a monitor that is gone is ignored, so the window stays visible.
                Rect screen = new Rect(SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop,
                    SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);
                if (!screen.IntersectsWith(bounds))
                {
                    return;
                }

                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Left = bounds.Left;
                window.Top = bounds.Top;
                window.Width = bounds.Width;
                window.Height = bounds.Height;
                if (Boolean.Parse(values[4]))
                {
                    window.WindowState = WindowState.Maximized;
                }
            }
            catch (Exception)
            {
                // An unreadable layout file is ignored; it is rewritten when the window closes.
            }
        }

        private void StoreLayout(Window window)
        {
            // RestoreBounds holds the normal position and size also while maximized or minimized.
            Rect bounds = (window.WindowState == WindowState.Normal)
                ? new Rect(window.Left, window.Top, window.ActualWidth, window.ActualHeight)
                : window.RestoreBounds;
            if (bounds.IsEmpty)
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(LayoutFilename));
            File.WriteAllText(LayoutFilename, String.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4}",
                bounds.Left, bounds.Top, bounds.Width, bounds.Height, window.WindowState == WindowState.Maximized));
        }
        #endregion
    }
} // LORVIVIO.Editor.Controls namespace
