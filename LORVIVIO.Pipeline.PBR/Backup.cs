using System;
using System.Collections.Generic;
using System.Linq;
using LORVIVIO.Interop.Adobe;
using System.IO;
using LORVIVIO.Base.Configuration;
using LORVIVIO.Interop.Adobe.Photoshop;

namespace LORVIVIO.Pipeline.PBR
{
    // class to compare the last write time of two files (used to sort files by latest write date)
    class DateCompareFileInfo : IComparer<FileInfo>
    {
        /// <summary>
        /// Orders newest first: a later write time sorts ahead, so after sorting the first element
        /// is the most recent file. Equal times compare as 0 and keep no defined order.
        /// </summary>
        public int Compare(FileInfo fi1, FileInfo fi2)
        {
            if (fi1.LastWriteTime == fi2.LastWriteTime)
                return 0;
            else if (fi1.LastWriteTime < fi2.LastWriteTime)
                return 1;
            else
                return -1;
        }
    }

    // classe that represents an automatic backup of the current Photoshop file
    public class Backup
    {
        #region Class members

        // whether the backup has been enabled
        private bool _enabled = true;

        // member for the name of the automatic backup parent directory   
        private string _backupDirectory = Export.TempExportDirectory;

        // member for the name of the automatic backups
        private string _backupBaseFilename = "PhotoshopBackup";

        // the number of backups to keep (eg. 10)
        private int _numBackups = 10;

        // the current backup in the list (eg. 1)
        private int _currentBackup = 1;

        // member for the number of maximum backups allowed (which is currently 100)
        private int _maxNumBackups = 100;

        // minimum number of backups to keep - the idea behind this is so that we always
        // have some levels of backup even if the user decides to do weird things
        private int _minNumBackups = 0;

        // the interval at which the backup should be performed (in minutes)
        private int _interval = 5;

        // tools configuration
        private static IConfig _config = ConfigFactory.CreateConfig();

        #endregion

        #region Construction

        // constructor
        public Backup()
        {
            // Picks up the numbering from backups already on disk, so a restart continues the
            // rotation instead of overwriting slot 1 first.
            DetermineCurrentBackup();
        }
        #endregion

        #region Properties

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        // gets or sets the number of backups to keep (eg. 10)
        public int NumBackups
        {
            get { return _numBackups; }
            // Reading the directory again right after a change keeps the current slot in step with
            // the files; the new count is not checked against the minimum or maximum here.
            set
            {
                _numBackups = value;
                DetermineCurrentBackup();
            }
        }

        public int CurrentBackup
        {
            get { return _currentBackup; }
        }

        // sets the base name that will be used for automatic backups (eg. "mypsdfilebackup")
        public string BackupName
        {
            // Changing the base name changes which files match the search, so the current slot is
            // worked out again from the files that match the new name.
            set
            {
                _backupBaseFilename = value;
                DetermineCurrentBackup();
            }
            get { return _backupBaseFilename; }
        }


        // sets the parent directory for the automatic backups (eg. "c:\\temp\\saveBacks")
        public string BackupDirectory
        {
            // The setter calls DetermineCurrentBackup, which calls DirectoryInfo.GetFiles, and
            // that throws if the directory does not exist.
            set
            {
                _backupDirectory = value;
                DetermineCurrentBackup();
            }
            get { return _backupDirectory; }
        }

        public int MaxNumBackups
        {
            get { return _maxNumBackups; }
        }

        public int MinNumBackups
        {
            get { return _minNumBackups; }
        }

        public int Interval
        {
            get { return _interval; }
            set { _interval = value; }
        }

        // returns the interval value in milliseconds (used by the auto backup thread that uses the thread.sleep() method)
        public int IntervalInMilliseconds
        {
            // The default 5 minutes gives 5 * 60000 = 300000.
            get { return _interval * 60000; }
        }
        #endregion

        #region Controller Functions

        /*
        Function: IncrementBackup()
        Description: This function simply increments the current backup number by 1 
        */
        private void IncrementBackup()
        {
            // Wraps round to 1 past NumBackups, so with 10 backups the slots go 9, 10, 1 and the
            // oldest file is overwritten.
            _currentBackup++;

            // make sure the current backup number doesn't exceed out set backup limit
            if (_currentBackup > _numBackups)
                _currentBackup = 1;
        }


        /*
        Function: DetermineCurrentBackup()
        Description: Determines the level of the backup that are currently on record in the backup dir 
        */
        private void DetermineCurrentBackup()
        {
            // search for the latest backup file on record in the backup directory
            string latestFilename = FindLatestBackup();

            // check if we have at least one file in the backup directory
            if (latestFilename != null)
            {
                // The slot number comes from the last two characters of the name, so
                // "X_AutoBack07" gives 7. A name whose last two characters are not digits makes
                // Convert.ToInt32 throw.
                string filenameOnlyNoExt = Path.GetFileNameWithoutExtension(latestFilename);

                // get the latest backup number as a string from the filename (i.e. if the latest filename is "psdfilebackup_AutoBack09.psd" then "09" will be returned as a string)
                int backupNum = Convert.ToInt32(filenameOnlyNoExt.Substring(filenameOnlyNoExt.Length - 2));

                // Now sanity check the backup number. Things like starting off on the wrong foot with the user installing the tools, etc...
                if (backupNum > _maxNumBackups)
                    _currentBackup = _maxNumBackups;
                else if (backupNum < _minNumBackups)
                    _currentBackup = _minNumBackups;
                else
                    _currentBackup = backupNum;
            }
        }

        /*
        Function: FindLatestBackup()
          returns the full path of the latest backup in the referenced directory (filters of .psd files), or 
          null if there are no backups on record.
        Description This function is used to search the specified dir for auto backups. 
            This is used so we know what the current backup level is when the backup starts up.
            Also used by OpenLastBackup() so it knows what the latest backup file name is! ;-)
        */
        private string FindLatestBackup()
        {
            // Stays null when nothing matches, which callers take to mean there are no backups.
            string latestFilenameWithPath = null;

            // construct the directory instance
            DirectoryInfo dirInfo = new DirectoryInfo(_backupDirectory);

            // construct the wildcard suffix so we only get the .psd backups of photoshop!
            string wildCardPattern = String.Format("{0}_AutoBack*.psd", _backupBaseFilename);

            // attempt to get all the files 
            FileInfo[] files = dirInfo.GetFiles(wildCardPattern);
            // The pattern takes any text after "_AutoBack", so files that are not from the
            // rotation can also match.
            if (files.Length > 0)
            {
                // now sort the files in order of latest to oldest
                DateCompareFileInfo comparer = new DateCompareFileInfo();
                // Sorted by write time, not by slot number, because the rotation wraps and the
                // highest number is not always the newest file.
                Array.Sort<FileInfo>(files, comparer);

                // we now pull the name of the file from the top of the collection
                latestFilenameWithPath = files[0].FullName;
            }

            // Returns the path of the newest matching file, or null.
            return latestFilenameWithPath;
        }

        #endregion

        #region Publish Functions

        // returns the full filepath of the current backup file that is either being saved to, or
        // to be opened.
        // Note! this function wont take the location of the file into consideration nor will it take into 
        //   consideration that the file actually exists. In other words it's for preparing a save operation, not
        //   necessarily for loading from.
        public string GetCurrentBackupFilename()
        {
            // Pads to two digits so the name matches the two-character parse in
            // DetermineCurrentBackup; slot 5 gives "_AutoBack05.psd". Slots above 99 would give
            // three digits and break that parse.
            if (_currentBackup < 10)
                return _backupDirectory + "\\" + _backupBaseFilename + "_AutoBack0" + _currentBackup.ToString() + ".psd";
            else
                return _backupDirectory + "\\" + _backupBaseFilename + "_AutoBack" + _currentBackup.ToString() + ".psd";
        }


        /* 
        Function: CreateBackup(dynamic doc)
        Description: Adds an extra backup of the current open .PSD file.
        Use: A timer should call this function every "t" number of minutes to ensure continuous backups!
        */
        public void CreateBackup(dynamic doc)
        {
            // make sure that we are connected to photoshop first
            if (Photoshop.Application.IsConnected() && _enabled)
            {
                // increment current backup number
                IncrementBackup();

                // set save options
                LORVIVIO.Interop.Adobe.Photoshop.PhotoshopSaveOptions psSaveOptions = new LORVIVIO.Interop.Adobe.Photoshop.PhotoshopSaveOptions();

                // The slot advances before the save, so a failed save still uses up a slot. The
                // third argument saves a copy, so the open document keeps its own path.
                doc.SaveAs(GetCurrentBackupFilename(), psSaveOptions, true);
            }
        }
        #endregion

        #region Open Backup

        public void OpenLastBackup(dynamic app)
        {
            // make sure that we are connected to photoshop first
            if (Photoshop.Application.IsConnected())
            {
                string latestBackupPath = FindLatestBackup();

                // File.Exists returns false for a null path, so the no-backup case falls through
                // to the message box.
                if (File.Exists(latestBackupPath))
                    app.Open(latestBackupPath);
                else
                    System.Windows.Forms.MessageBox.Show("Could not find a backup file to open!", "Photoshop PBR");
            }
        }

        #endregion
    }
}
