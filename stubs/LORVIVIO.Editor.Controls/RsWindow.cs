// Replacement for the maker's LORVIVIO.Editor.Controls library, not held in this repository:
// only the members that Photoshop PBR calls.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace LORVIVIO.Editor.Controls
{
    /// <summary>
    /// Window with an optional status bar and F1 context help.
    /// </summary>
    public class RsWindow : Window
    {
        #region Fields
        private readonly StatusBarItem _statusItem = new StatusBarItem();
        /// <summary>
        /// Holds the window's own content while the status bar is shown; null otherwise.
        /// </summary>
        private ContentControl _contentHost;
        #endregion

        #region Properties
        /// <summary>
        /// Shows a status bar holding StatusContent below the window's content.
        /// </summary>
        public bool ShowStatusText
        {
            get { return _contentHost != null; }
            set
            {
                if (value == ShowStatusText)
                {
                    return;
                }
                if (value)
                {
                    // The content leaves the window before it moves into the new layout.
                    Object content = Content;
                    Content = null;
                    _contentHost = new ContentControl() { Content = content, Focusable = false, IsTabStop = false };

                    StatusBar statusBar = new StatusBar();
                    statusBar.Items.Add(_statusItem);
                    DockPanel.SetDock(statusBar, Dock.Bottom);

                    DockPanel dockPanel = new DockPanel();
                    dockPanel.Children.Add(statusBar);
                    dockPanel.Children.Add(_contentHost);
                    Content = dockPanel;
                }
                else
                {
                    Object content = _contentHost.Content;
                    _contentHost.Content = null;
                    _contentHost = null;
                    Content = content;
                }
            }
        }

        /// <summary>
        /// What the status bar shows.
        /// </summary>
        public Object StatusContent
        {
            get { return _statusItem.Content; }
            set { _statusItem.Content = value; }
        }
        #endregion

        #region Controller Methods
        /// <summary>
        /// Called when F1 is pressed in the window.
        /// </summary>
        protected virtual void HandleContextHelp()
        {
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.F1 && !e.Handled)
            {
                e.Handled = true;
                HandleContextHelp();
            }
        }
        #endregion
    }
} // LORVIVIO.Editor.Controls namespace
