/*
 * Sets up and starts the desktop tool. Main builds an App and passes it to the base class's
 * OnEntry with ApplicationMode.Single. CreateMainWindow overrides the base hook to supply a new
 * MainWindow.
 */
using LORVIVIO.Editor.Controls;
using System;
using System.Linq;
using System.Windows;

namespace PhotoshopPBR
{
    internal class App : RsApplication
    {
        #region Properties
        public override String AuthorEmailAddress { get { return "tools.support@studio.example"; } }
        public override String UniqueName { get { return "Photoshop PBR"; } }
        protected override bool MakeLayoutPersistent { get { return true; } }
        #endregion

        #region Controller Methods
        /// <summary>
        /// WPF windows need a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // OnMainWindowClose ends the application when the main window closes, even if other
            // windows remain open.
            OnEntry(new App() { ShutdownMode = ShutdownMode.OnMainWindowClose }, ApplicationMode.Single);
        }
        protected override Window CreateMainWindow()
        {
            return new MainWindow();
        }
        #endregion
    }
} // PhotoshopPBR namespace
