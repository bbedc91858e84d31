/*
 * Shows release notes in a window by pointing its web control at the file name passed to the
 * constructor.
 */
using LORVIVIO.Editor.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace PhotoshopPBR
{
    /// <summary>
    /// Interaction logic for ReleaseNotes.xaml
    /// </summary>
    public partial class ReleaseNotes : RsWindow
    {
        public ReleaseNotes(String releaseNotesFilename)
        {
            InitializeComponent();
            // This runs after InitializeComponent, which creates releaseNotesWebCtrl from the
            // XAML.
            releaseNotesWebCtrl.Navigate(releaseNotesFilename);
        }
    }
}
