using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using LORVIVIO.Base.Configuration;
using LORVIVIO.Base.Logging;
using LORVIVIO.Base.Logging.Universal;
using LORVIVIO.Interop.Adobe.Photoshop;
using LORVIVIO.SourceControl.Perforce;


namespace LORVIVIO.Pipeline.PBR
{

    /// <summary>
    /// Shared static state for one Photoshop connection, its helpers, Perforce access, logging and
    /// backups.
    /// </summary>
    public static class Photoshop
    {
        static public Application Application
        {
            get
            {
                return _app;
            }
        }

        static public Helpers Helpers
        {
            get
            {
                return _helpers;
            }
        }

        static public bool Initialized
        {
            get { return _initialized; }
        }

        static public bool UseSourceControl
        {
            get { return _useSourceControl; }
            set { _useSourceControl = value; }
        }

        static public Backup Backup
        {
            get { return _backup; }
        }
        
        /// <summary>
        /// Initializes the Photoshop application
        /// </summary>
        static public void Initialize()
        {
            // With no Photoshop connection, initialisation is skipped and Initialized stays false.
            if (_app.IsConnected())
            {
                LogFactory.Initialize(null, true);
                LogFactory.CreateApplicationConsoleLogTarget();
                _ulog = LogFactory.ApplicationLog;
                // This is set before Name is assigned; the order follows the logging setup calls.
                LogFactory.ApplicationShutdown(LogFactory.ShutdownMode.Immediate);
                _ulog.Name = "Photoshop PBR";

                Directory.CreateDirectory(PBR.Export.TempExportDirectory);

                string namingConventionFile = _config.ToolsRoot + @"\techart\etc\config\material\namingConventions.xml";
                string settingsFile = _config.ToolsRoot + @"\techart\etc\config\material\DalmeRexPBR.csf";

                if (_useSourceControl)
                {
                    // Without a valid Perforce login the whole process exits, since nothing could
                    // be checked out.
                    if (_p4.IsValidConnection(true, true))
                    {
                        _p4.Connect();
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("Could not connect to Perforce!  Please make sure you are logged in.\n\nQuitting.", "Photoshop PBR", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                        Environment.Exit(0);
                    }

                    // A sync failure is swallowed; the local copies, if any, are used.
                    try
                    {
                        // Sync the latest everything.
                        _p4.Run("sync", namingConventionFile);
                        _p4.Run("sync", settingsFile);
                        // The trailing "\..." is Perforce wildcard syntax for every file under the
                        // images root.
                        _p4.Run("sync", SurfaceManager.ImagesRoot + @"\...");
                    }
                    catch { }
                }

                // Load color settings.
                if (File.Exists(settingsFile))
                {
                    // A missing settings file only brings up a message; initialisation still goes
                    // on.
                    _helpers.LoadColorSettings(settingsFile);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Could not load color settings!  Please ensure you have the following file:\n\n" + settingsFile, "Photoshop PBR");
                }

                // Detail maps and naming conventions must be loaded before any output reads
                // TextureNamingConvention.
                DetailMapManager.Load();
                TextureNamingConvention.LoadFromConfig(namingConventionFile);
                Photoshop.Backup.BackupName = "PhotoshopPBR";
                _ulog.MessageCtx("Initialize", "Finished initializing Photoshop PBR Pipeline.");
                // Set last, so Initialized is true only after every step above has run.
                _initialized = true;
            }
        }

        /// <summary>
        /// Quit Photoshop
        /// </summary>
        /// <param name="save">Whether or not to save, if "true" then the save dialog won't appear and it's automatically set to save</param>
        static public void Quit(bool save = false)
        {
            // Every open document is closed with the same save choice before Photoshop quits.
            SaveOptions options = SaveOptions.DoNotSaveChanges;
            if (save)
            {
                options = SaveOptions.SaveChanges;
            }

            // Close all the open documents
            foreach (Document doc in _app.Documents)
            {
                doc.Close(options);
            }


            _app.Quit();
            // After Quit, Initialize must be called again before further use.
            _initialized = false;
        }

        /// <summary>
        /// Pack whatever channels are present into one tif
        /// </summary>
        /// <param name="redChannelFilename">The file to the red channel image</param>
        /// <param name="greenChannelFilename">The file to the green channel image</param>
        /// <param name="blueChannelFilename">The file to the blue channel image</param>
        /// <param name="alphaChannelFilename">The file to the alpha channel image</param>
        /// <returns>The filename for the exported image</returns>
        static public string PackMap(Document doc, ExportOptions options, string outputFilename, string redChannelFilename, string greenChannelFilename, string blueChannelFilename, string alphaChannelFilename)
        {
            // Create a new document (treat it as 16-bit)
            Document packDoc = _app.Documents.Add(doc.Width, doc.Height, 72, "__PACKING_MAP__", NewDocumentMode.NewRGB, DocumentFill.White, 1.0, BitsPerChannelType.Document16Bits, @"sRGB IEC61966-2.1");
            
            //make sure we only paste the red 
            Document redDoc;
            // A null filename leaves that channel at the white fill of the new document.
            if (redChannelFilename != null)
            {
                redDoc = _app.Open(redChannelFilename);
                _helpers.SetActiveChannels(redDoc, true, false, false, false);
                redDoc.Selection.SelectAll();
                redDoc.Selection.Copy();
                redDoc.Close(SaveOptions.DoNotSaveChanges);

                // Paste goes to the active document and the active channels, so packDoc is made
                // active and only the target channel is enabled.
                _app.ActiveDocument = packDoc;
                _helpers.SetActiveChannels(packDoc, true, false, false, false);
                packDoc.Paste(false);
            }
            
            //make sure we only paste the green 
            Document greenDoc;
            if (greenChannelFilename != null)
            {
                greenDoc = _app.Open(greenChannelFilename);
                _helpers.SetActiveChannels(greenDoc, false, true, false, false);
                greenDoc.Selection.SelectAll();
                greenDoc.Selection.Copy();
                greenDoc.Close(SaveOptions.DoNotSaveChanges);

                _app.ActiveDocument = packDoc;
                _helpers.SetActiveChannels(packDoc, false, true, false, false);
                packDoc.Paste(false);
            }

            //make sure we only paste the blue 
            Document blueDoc;
            if (blueChannelFilename != null)
            {
                blueDoc = _app.Open(blueChannelFilename);
                _helpers.SetActiveChannels(blueDoc, false, false, true, false);
                blueDoc.Selection.SelectAll();
                blueDoc.Selection.Copy();
                blueDoc.Close(SaveOptions.DoNotSaveChanges);

                _app.ActiveDocument = packDoc;
                _helpers.SetActiveChannels(packDoc, false, false, true, false);
                packDoc.Paste(false);
            }
                        
            // Records whether an alpha channel was created, so the TIF saves alpha only in that
            // case.
            bool hasAlpha = false;
            Channel alphaChannel;
            Document alphaDoc;
            if (alphaChannelFilename != null)
            {
                _app.ActiveDocument = packDoc;
                // A new document has only RGB, so the alpha channel must be added before the paste
                // can target it.
                alphaChannel = packDoc.Channels.Add();
                alphaChannel.Name = "Alpha";

                //make sure we only paste the alpha 
                alphaDoc = _app.Open(alphaChannelFilename);
                _helpers.SetActiveChannels(alphaDoc, false, false, false, true);
                alphaDoc.Selection.SelectAll();
                alphaDoc.Selection.Copy();
                alphaDoc.Close(SaveOptions.DoNotSaveChanges);

                _app.ActiveDocument = packDoc;
                _helpers.SetActiveChannels(packDoc, false, false, false, true);
                packDoc.Paste(false);           
                // The paste leaves a selection; it is cleared before saving.
                packDoc.Selection.Deselect();

                hasAlpha = true;
            }            

            // Save it and close it.
            TiffSaveOptions tiffSaveOptions = new TiffSaveOptions();
            // Saved flattened; only the packed channels are kept.
            tiffSaveOptions.Layers = false;
            tiffSaveOptions.AlphaChannels = hasAlpha;
            // The file name is built as the options path, a backslash, the output name and ".tif".
            string outputFile = options.Path + "\\" + outputFilename + ".tif";

            // The save is skipped when the file can't be checked out or made writable, but the
            // path is still returned.
            if (CheckoutFile(outputFile, false))
            {
                packDoc.SaveAs(outputFile, tiffSaveOptions, false, ExtensionType.LowerCase);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Could not save following file because it is not writable!\n\n" + outputFile, "Photoshop PBR");
            }
            
            
            packDoc.Close(SaveOptions.DoNotSaveChanges);
            // Leaves the source document active again for the callers that follow.
            _app.ActiveDocument = doc;
            return outputFile;
        }

        /// <summary>
        /// A function used to make a file writable (in either Perforce or set the flag to writable)
        /// </summary>
        /// <param name="filename">Filename to make writable</param>
        /// <param name="quiet">If quiet then the message box won't show when trying to make the file writable</param>
        /// <returns></returns>
        static public bool MakeFileWritable(string filename, bool quiet = false)
        {
            // A file that doesn't exist counts as writable, so new outputs pass.
            if (File.Exists(filename))
            {
                FileInfo readOnlyFile = new FileInfo(filename);
                if (readOnlyFile.IsReadOnly)
                {
                    // In non-quiet mode, answering No leaves the file read-only and the method
                    // returns false.
                    if (!quiet)
                    {
                        System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show("The current file is read-only!  Make writable?\n\n" + filename, "Photoshop PBR", System.Windows.Forms.MessageBoxButtons.YesNo);

                        if (result == System.Windows.Forms.DialogResult.Yes)
                        {
                            File.SetAttributes(filename, FileAttributes.Normal);
                        }
                    }
                    else
                    {
                        File.SetAttributes(filename, FileAttributes.Normal);
                    }
                }
            
                // The attributes are read again, so the result reflects the final state on disk.
                FileInfo writableFile = new FileInfo(filename);
                return (!writableFile.IsReadOnly);
            }
            else
            {
                return true;
            }            
        }

        /// <summary>
        /// Checkout a file (via perforce or set as writable only)
        /// </summary>
        /// <param name="filename">Filename to edit</param>
        /// <param name="quiet">If quiet then the message box won't show</param>
        /// <returns>Returns if the file could be edited or not</returns>
        static public bool CheckoutFile(string filename, bool quiet = false)
        {
            // Under source control this always returns true, whatever edit or add did.
            if (_useSourceControl)
            {
                if (_p4.Exists(filename))
                {
                    _p4.Run("edit", filename);
                }
                else
                {
                    // New files are added as binary with the +m modifier.
                    _p4.Run("add", "-t", "binary+m", filename);
                }
            }
            else
            {
                return MakeFileWritable(filename, quiet);
            }
            
            return true;
        }

        /// <summary>
        /// Converts a TIF to PSD (and handles the source control)
        /// </summary>
        /// <returns>Returns whether or not the TIF was converted (and removed, if necessary)</returns>
        static public bool ConvertTifToPsd(Document doc, bool quiet = false)
        {
            // Only names ending in lowercase ".tif" are converted; anything else returns false
            // unchanged.
            if (doc.Name.EndsWith(".tif"))
            {
                // Convert it to a PSD
                PhotoshopSaveOptions saveOptions = new PhotoshopSaveOptions();
                string originalFilename = doc.FullName;
                string originalPath = Path.GetDirectoryName(originalFilename);
                string originalFilenameWithoutExtension = Path.GetFileNameWithoutExtension(originalFilename);
                string newFilename = string.Format(@"{0}\{1}.psd", originalPath, originalFilenameWithoutExtension);
                // The PSD is saved beside the TIF with the same base name.
                doc.SaveAs(newFilename, saveOptions, false, ExtensionType.LowerCase);

                // Handle the source control
                if (UseSourceControl)
                {
                    // A separate connection is made here rather than reusing _p4, and closed after.
                    P4 p4Conn = new P4();
                    try
                    {
                        p4Conn.Connect();

                        // We can't "rename" the file in Perforce, so we have to add a PSD and delete the original TIF
                        p4Conn.Run("add", "-t", "binary+m", newFilename);
                        p4Conn.Run("delete", originalFilename);

                        return true;
                    }
                    catch
                    {
                        if (!quiet)
                        {                            
                            System.Windows.Forms.MessageBox.Show("An unknown error occurred while attempting to add the PSD file, or delete the TIF file in Perforce!  The document has already been converted, so please add/delete the files manually.", "Photoshop PBR");
                        }

                        // False here means the PSD already exists on disk but the Perforce add or
                        // delete failed.
                        return false;
                    }
                    finally
                    {
                        p4Conn.Disconnect();
                    }
                }
                else
                {
                    return true;
                }

            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Saves a backup copy of the current document
        /// </summary>
        /// <param name="doc"></param>
        static public void SaveBackup(Document doc)
        {
            if (_app.IsConnected())
            {
                _backup.CreateBackup(doc);
            }
        }

        /// <summary>
        /// Checks to see if the document has any visible translucent layers (ignoring the "clean" layer)
        /// </summary>
        static public bool HasTranslucency(Document doc)
        {
            if (_app.IsConnected())
            {
                IMasterMaterialDocument pbrDoc = PBR.Documents.MasterMaterialDocumentFactory.FromPhotoshopDocument(doc);
                // A missing translucency group counts as no translucency.
                LayerSet translucencyGroup = _helpers.FindLayerGroupByPath(doc, pbrDoc.LayerGroup.Translucency, false);
                if (translucencyGroup != null && translucencyGroup.ArtLayers.Count > 0)
                {                    
                    foreach (ArtLayer layer in translucencyGroup.ArtLayers)
                    {
                        // Any single visible top-level art layer in the group is enough.
                        if (layer.Visible)
                        {
                            return true;
                        }
                    }
                }
                
                return false;
            }

            return false;
        }
        
        /// <summary>
        /// Checks to see if the layer group is empty (no layers or layersets inside it)
        /// </summary>
        /// <param name="doc">Document to check for the given layer group</param>
        /// <param name="layerGroup">The layer group to check is empty</param>
        static public bool IsLayerGroupEmpty(Document doc, string layerGroupPath, LayerSet currentLayerSet = null)
        {
            // Recursive: a null currentLayerSet means start from the group found by path.
            LayerSet layerGroup;
            // Get the layer group, if currentLayerSet is null it uses the root document one
            if (currentLayerSet == null)
            {
                layerGroup = _helpers.FindLayerGroupByPath(doc, layerGroupPath, false);
            }
            else
            {
                layerGroup = currentLayerSet;
            }
            
            // Check the current LayerSet
            if (layerGroup != null)
            {
                foreach (LayerSet currentLayerGroup in layerGroup.LayerSets)
                {
                    // Any non-empty nested group makes the whole group non-empty.
                    if (!IsLayerGroupEmpty(doc, layerGroupPath, currentLayerGroup))
                    {
                        return false;
                    }
                }

                if (layerGroup.ArtLayers.Count == 0)
                {
                    return true;
                }

                return false;
            }
            else
            {
                // A group that can't be found is treated as empty.
                return true;
            }            
        }

        /// <summary>
        /// Stores the current layer fill colors (used for live updates so when it gets exported it doesn't affect the layer values)
        /// </summary>
        /// <param name="doc">The photoshop document</param>
        /// <returns>A dictionary containing the layers and their initial layer colors</returns>
        static public Dictionary<ArtLayer, System.Drawing.Color> StoreCurrentLayerFillColors(Document doc)
        {            
            IMasterMaterialDocument pbrDoc = PBR.Documents.MasterMaterialDocumentFactory.FromPhotoshopDocument(doc);
            Dictionary<ArtLayer, System.Drawing.Color> layerColors = new Dictionary<ArtLayer, Color>();

            List<PBR.Surface> currentSurfaces = pbrDoc.GetSurfaces();
            foreach (PBR.Surface currentSurface in currentSurfaces)
            {
                // Keyed by layer, so two surfaces sharing a layer would make Add throw on the
                // duplicate key.
                SolidColor layerColor = _helpers.GetFillLayerColor(currentSurface.Layer);
                // RGB components are truncated to int, so fractional values are rounded down on
                // restore.
                Color systemColor = Color.FromArgb((int)layerColor.RGB.Red, (int)layerColor.RGB.Green, (int)layerColor.RGB.Blue);
                layerColors.Add(currentSurface.Layer, systemColor);
            }

            return layerColors;
        }

        /// <summary>
        /// Restores the fill colors of a document after a live update export
        /// </summary>
        /// <param name="colors">The layer fill colors to restore (have to follow format of the StoreCurrentLayerFillColors)</param>
        static public void RestoreLayerFillColors(Dictionary<ArtLayer, System.Drawing.Color> colors)
        {
            // The dictionary must come from StoreCurrentLayerFillColors for the same document.
            foreach (KeyValuePair<ArtLayer, System.Drawing.Color> pair in colors)
            {
                // pair.Key = Layer
                // pair.Value = Color
                _helpers.SetFillLayerColor(pair.Key, pair.Value);
            }
        }

        #region Private Members
        /// <summary>
        /// These static fields are created on first use of the class, before Initialize runs.
        /// </summary>
        private static Application _app = new Application();
        private static Helpers _helpers = new Helpers(_app);
        private static IConfig _config = ConfigFactory.CreateConfig();
        private static readonly string _ulogViewer = _config.ToolsBin + @"\UniversalLogViewer\UniversalLogViewer.exe";
        private static bool _initialized = false;

        // Perforce members
        private static bool _useSourceControl = true;
        private static P4 _p4 = new P4();


        private static IUniversalLog _ulog;

        // The backup object
        private static Backup _backup = new Backup();
        #endregion
    }
}
