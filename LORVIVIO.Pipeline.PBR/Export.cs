/*
 * Exports layered Photoshop .psd material documents as flattened TIFF texture maps. DoExport
 * handles a batch in three stages. PreExport closes leftover export copies, switches ruler units
 * to pixels and blocks screen refresh. Each valid document is then duplicated, its map flags are
 * narrowed to the groups that hold content, and the duplicate exports itself. Finally, PostExport
 * restores the units and can trigger a remote texture reload. The public per-map methods each
 * isolate one layer group or display mode and save a TIFF, either under the caller's path or in a
 * fixed cache folder. Several of them add fill layers to or merge groups in the document they
 * receive.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LORVIVIO.Base.Configuration;
using LORVIVIO.Interop.Adobe.Photoshop;
using LORVIVIO.Pipeline.PBR.Documents;
using LORVIVIO.SourceControl.Perforce;
using LORVIVIO.RAG.RemoteConnection;

namespace LORVIVIO.Pipeline.PBR
{
    public static class Export
    {
        /// <summary>
        /// Read once, when the class is first used; only its project cache folder is used here, as
        /// the root of every temporary map path.
        /// </summary>
        private static IConfig _config = ConfigFactory.CreateConfig();
        /// <summary>
        /// Name given to each export duplicate. PreExport closes any open document with this name
        /// before a batch starts.
        /// </summary>
        private static string _exportDocName = "___EXPORTING___";

        /// <summary>
        /// All temporary maps live in a "pbr" folder under the project cache. A cache of X gives
        /// X\pbr, so the next path becomes X\pbr\tempAlbedoMetalnessMap.tif.
        /// </summary>
        public static readonly String TempExportDirectory = String.Format("{0}\\pbr", _config.Project.Cache);
        /// <summary>
        /// Methods in this class write these paths: detail, detail intensity, ambient occlusion,
        /// translucency, height, roughness, sheen and unmodified metalness. ExportLayerGroup
        /// rebuilds the same names from the temp folder plus a base name such as "tempHeightMap".
        /// </summary>
        public static readonly String TempAlbedoMetalnessMap = String.Format("{0}\\tempAlbedoMetalnessMap.tif", TempExportDirectory);
        public static readonly String TempMetalnessMap = String.Format("{0}\\tempMetalnessMap.tif", TempExportDirectory);
        public static readonly String TempRoughnessChannelMap = String.Format("{0}\\tempRoughnessChannelMap.tif", TempExportDirectory);
        public static readonly String TempRoughnessMap = String.Format("{0}\\tempRoughnessMap.tif", TempExportDirectory);
        public static readonly String TempRoughnessModifierMap = String.Format("{0}\\tempRoughnessModifierMap.tif", TempExportDirectory);
        public static readonly String TempSheenChannelMap = String.Format("{0}\\tempSheenChannelMap.tif", TempExportDirectory);
        public static readonly String TempSheenMap = String.Format("{0}\\tempSheenMap.tif", TempExportDirectory);
        public static readonly String TempUnmodifiedMetalnessMap = String.Format("{0}\\tempUnmodifiedMetalnessMap.tif", TempExportDirectory);
        public static readonly String TempUnmodifiedRoughnessMap = String.Format("{0}\\tempUnmodifiedRoughnessMap.tif", TempExportDirectory);
        public static readonly String TempDetailMap = String.Format("{0}\\tempDetailMap.tif", TempExportDirectory);
        public static readonly String TempDetailIntensityMap = String.Format("{0}\\tempDetailIntensityMap.tif", TempExportDirectory);
        public static readonly String TempAmbientOcclusionMap = String.Format("{0}\\tempAmbientOcclusionMap.tif", TempExportDirectory);
        public static readonly String TempTranslucencyMap = String.Format("{0}\\tempTranslucencyMap.tif", TempExportDirectory);
        public static readonly String TempHeightMap = String.Format("{0}\\tempHeightMap.tif", TempExportDirectory);

        /// <summary>
        /// Holds the user's ruler units between PreExport and PostExport. It is a single static
        /// slot, so each PreExport has to be followed by its own PostExport before the next one
        /// runs.
        /// </summary>
        private static Units _currentRulerUnits;

        /// <summary>
        /// Accepts a document only if its file name ends in .psd, compared in lower case so
        /// "Wall.PSD" passes. Reading FullName on a document that was never saved throws; that case
        /// returns false, with a message unless quiet is set. A null document also returns false.
        /// </summary>
        public static bool IsValidToExport(Document doc, bool quiet = false)
        {
            if (doc != null)
            {
                try
                {
                    return doc.FullName.ToLower().EndsWith(".psd");
                }
                catch
                {
                    if (!quiet)
                        MessageBox.Show("Cannot export a new document that hasn't been saved to disk!  Aborting export.", "Photoshop PBR");
                }
            }
            return false;
        }

        /// <summary>
        /// Applies the same lower-case .psd test to a plain path string.
        /// </summary>
        public static bool IsValidToExport(string filename, bool quiet = false)
        {
            return filename.ToLower().EndsWith(".psd");
        }

        /// <summary>
        /// Tests the wrapped Photoshop document's file name. Unlike the Document overload, it does
        /// not catch the exception thrown for an unsaved document.
        /// </summary>
        public static bool IsValidToExport(IMasterMaterialDocument doc, bool quiet = false)
        {
            return doc.Document.FullName.ToLower().EndsWith(".psd");
        }

        /// <summary>
        /// Must run before a batch. It starts the Photoshop connection when needed, then closes
        /// unsaved every document still carrying the export name, so no earlier copy stays open
        /// beside the new duplicate. It stores the user's ruler units, switches to pixels and
        /// blocks screen refresh.
        /// </summary>
        private static void PreExport(ExportOptions options)
        {
            if (!Photoshop.Initialized)
                Photoshop.Initialize();

            foreach (var document in Photoshop.Application.Documents)
            {
                if (document.Name == _exportDocName)
                {
                    document.Close(SaveOptions.DoNotSaveChanges);
                }
            }


            _currentRulerUnits = Photoshop.Application.Preferences.RulerUnits;
            Photoshop.Application.Preferences.RulerUnits = Units.Pixels;
            Photoshop.Helpers.BlockRefresh();
        }

        /// <summary>
        /// Puts back the ruler units saved by PreExport. With LiveUpdate on, it asks a remote
        /// connection to press a reload-textures button, doing nothing if no connection is up. A
        /// completion message follows unless Quiet is set.
        /// </summary>
        private static void PostExport(ExportOptions options)
        {
            Photoshop.Application.Preferences.RulerUnits = _currentRulerUnits;
            if (options.LiveUpdate)
            {
                string reloadTexturesButtonPath = "_LiveEdit_/Shader Edit/reload all textures";
                RemoteConnection connection = new RemoteConnection();
                if (connection.IsConnected())
                {
                    connection.PressButton(reloadTexturesButtonPath);
                }
            }

            if (!options.Quiet)
                System.Windows.Forms.MessageBox.Show("Export complete.", "Northwind Studios");
        }

        /// <summary>
        /// Exports every .psd document in docs and returns the paths of all files produced,
        /// document after document. Documents that fail the check are skipped without a message,
        /// and an empty input gives an empty array. Each document's per-map flags start from the
        /// caller's request and are cleared for groups with no content, then the duplicate's own
        /// Export writes the maps. After the loop, options still holds the last document's name and
        /// flags, and PostExport only reads Quiet and LiveUpdate from it.
        /// </summary>
        public static String[] DoExport(IEnumerable<IMasterMaterialDocument> docs, ExportOptions options)
        {
            PreExport(options);


            List<String> exportedFiles = new List<string>();
            // The maps the caller asked for; each document's empty groups turn them off for it alone.
            bool exportAlbedo = options.ExportAlbedo, exportAlpha = options.ExportAlpha, exportEmissive = options.ExportEmissive,
                exportMaterialMapA = options.ExportMaterialMapA, exportMaterialMapB = options.ExportMaterialMapB, exportNormal = options.ExportNormal;
            foreach (IMasterMaterialDocument masterMaterialDoc in docs)
            {
                if (IsValidToExport(masterMaterialDoc, false))
                {
                    // The same options object is reused for every document and changed in place;
                    // each document's flags start again from the caller's.
                    options.Name = masterMaterialDoc.Document.Name;
                    options.FullName = masterMaterialDoc.Document.FullName;

                    // Work happens on a duplicate under the fixed export name, which is closed
                    // unsaved below, so layer changes made while exporting never reach the source
                    // document. The duplicate is made active so Photoshop operations target it.
                    IMasterMaterialDocument copyDoc = MasterMaterialDocumentFactory.FromPhotoshopDocument(masterMaterialDoc.Document.Duplicate(_exportDocName, false));
                    Photoshop.Application.ActiveDocument = copyDoc.Document;

                    // Example: albedo is requested but the copy's Albedo group is empty, so
                    // ExportAlbedo becomes false for this document only. A map the caller did not
                    // request stays false.
                    if (exportAlbedo)
                    {
                        options.ExportAlbedo = !Photoshop.IsLayerGroupEmpty(copyDoc.Document, copyDoc.LayerGroup.Albedo);
                    }
                    
                    if (exportAlpha)
                    {
                        options.ExportAlpha = !Photoshop.IsLayerGroupEmpty(copyDoc.Document, copyDoc.LayerGroup.Alpha);
                    }
                    
                    if (exportEmissive)
                    {
                        options.ExportEmissive = !Photoshop.IsLayerGroupEmpty(copyDoc.Document, copyDoc.LayerGroup.Emissive);
                    }
                    
                    if (exportMaterialMapA)
                    {
                        options.ExportMaterialMapA = !Photoshop.IsLayerGroupEmpty(copyDoc.Document, copyDoc.LayerGroup.Material);
                    }
                    
                    if (exportMaterialMapB)
                    {
                        // Material map B is kept when any one of the translucency, height or
                        // detail ID groups has content. It is turned off only when all three are
                        // empty.
                        options.ExportMaterialMapB = (!Photoshop.IsLayerGroupEmpty(copyDoc.Document, copyDoc.LayerGroup.Translucency) ||
                                                      !Photoshop.IsLayerGroupEmpty(copyDoc.Document, copyDoc.LayerGroup.Height) ||
                                                      !Photoshop.IsLayerGroupEmpty(copyDoc.Document, copyDoc.LayerGroup.DetailMapsID));
                    }

                    if (exportNormal)
                    {
                        options.ExportNormal = !Photoshop.IsLayerGroupEmpty(copyDoc.Document, copyDoc.LayerGroup.Normal);
                    }
                    
                    // A null result adds no paths, and the document still goes through the close
                    // and serialize steps.
                    String[] exportedMapFiles = copyDoc.Export(options);
                    if (exportedMapFiles != null)
                    {
                        foreach (String file in exportedMapFiles)
                        {
                            exportedFiles.Add(file);
                        }
                    }

                    copyDoc.Document.Close(SaveOptions.DoNotSaveChanges);
                    // The source document is serialized after its copy is gone, then made active
                    // again for the next pass.
                    masterMaterialDoc.Serialize();

                    Photoshop.Application.ActiveDocument = masterMaterialDoc.Document;
                }
            }

            PostExport(options);

            return exportedFiles.ToArray();
        }
        /// <summary>
        /// Flattens one layer group into outputFilename.tif inside options.Path and returns that
        /// path. It returns an empty string when Photoshop is not connected, with a message, or
        /// when doc is null. Only top-level art layers are hidden before the named group is shown,
        /// so the visibility of other groups and of layers nested in them is left unchanged.
        /// </summary>
        public static string ExportLayerGroup(Document doc, ExportOptions options, string layerGroupPath, string outputFilename)
        {
            string tifLocation = "";
            if (Photoshop.Application.IsConnected())
            {
                if (doc != null)
                {
                    bool hasDocumentBeenSaved = false;
                    try
                    {
                        var path = options.FullName;
                        hasDocumentBeenSaved = true;
                    }
                    catch
                    { 
                        // Document is new and has not yet been saved
                        hasDocumentBeenSaved = false;
                    }

                    if (hasDocumentBeenSaved)
                    {
                        foreach (ArtLayer layer in doc.ArtLayers)
                            layer.Visible = false;

                        Photoshop.Helpers.SetLayerGroupVisibilityByPath(doc, layerGroupPath, true);

                        // Example: Path X\pbr with outputFilename "tempHeightMap" gives
                        // X\pbr\tempHeightMap.tif.
                        tifLocation = String.Format("{0}\\{1}.tif", options.Path, outputFilename);
                        // A path containing the temp folder is saved directly. Any other path must
                        // first be checked out through Photoshop.CheckoutFile, and if that fails a
                        // message is shown and nothing is saved. The test is a substring match, so
                        // subfolders of the temp folder count as temp too.
                        if (options.Path.Contains(TempExportDirectory))
                        {
                            // Alpha channels are kept and layers are not, so the TIFF holds the
                            // flattened visible image.
                            TiffSaveOptions saveOptions = new TiffSaveOptions();
                            saveOptions.AlphaChannels = true;
                            saveOptions.Layers = false;
                            doc.SaveAs(tifLocation, saveOptions, false);
                        }
                        else
                        {
                            if (Photoshop.CheckoutFile(tifLocation, false))
                            {
                                TiffSaveOptions saveOptions = new TiffSaveOptions();
                                saveOptions.AlphaChannels = true;
                                saveOptions.Layers = false;
                                doc.SaveAs(tifLocation, saveOptions, false);
                            }
                            else
                                MessageBox.Show("Could not export the following file because it could not be checked out!\n\n" + tifLocation, "Photoshop PBR");
                        }
                    }
                    else
                    {
                        MessageBox.Show("The Photoshop file has not yet been saved!");
                    }
                }
            }
            else
            {
                MessageBox.Show("The tool is not connected to Photoshop!  Cannot export.", "Photoshop PBR");
            }
            return tifLocation;
        }

        /// <summary>
        /// Switches the document to its detail intensity view and saves the whole document to
        /// TempDetailIntensityMap, returning that path, or null when not connected. If the
        /// intensity group exists but has no art layers, a black fill is added to it first, so the
        /// saved view has content there.
        /// </summary>
        public static string ExportDetailMapIntensity(IMasterMaterialDocument doc)
        {
            if (Photoshop.Application.IsConnected())
            {
                doc.DisplayDetailMapIntensity();

                LayerSet detailMapIntensityLayerSet = Photoshop.Helpers.FindLayerGroupByPath(doc.Document, doc.LayerGroup.DetailMapsIntensity);
                if (detailMapIntensityLayerSet != null && detailMapIntensityLayerSet.ArtLayers.Count == 0)
                {
                    doc.Document.ActiveLayer = detailMapIntensityLayerSet;
                    ArtLayer solidColorLayer = Photoshop.Helpers.CreateFillLayer(doc.Document, 0, 0, 0);
                    solidColorLayer.Name = "Detail Map Intensity BG";
                }
                TiffSaveOptions saveOptions = new TiffSaveOptions();
                saveOptions.AlphaChannels = true;
                saveOptions.Layers = false;
                doc.Document.SaveAs(TempDetailIntensityMap, saveOptions, false);

                return TempDetailIntensityMap;
            }
            return null;
        }

        /// <summary>
        /// Same flow as ExportDetailMapIntensity, but for the detail ID view and group. It also
        /// uses a black fill when the group is empty and saves to TempDetailMap.
        /// </summary>
        public static string ExportDetailMapID(IMasterMaterialDocument doc)
        {
            if (Photoshop.Application.IsConnected())
            {
                doc.DisplayDetailMapIDs();

                LayerSet detailMapIDLayerSet = Photoshop.Helpers.FindLayerGroupByPath(doc.Document, doc.LayerGroup.DetailMapsID);
                if (detailMapIDLayerSet != null && detailMapIDLayerSet.ArtLayers.Count == 0)
                {
                    doc.Document.ActiveLayer = detailMapIDLayerSet;
                    ArtLayer solidColorLayer = Photoshop.Helpers.CreateFillLayer(doc.Document, 0, 0, 0);
                    solidColorLayer.Name = "Detail Map ID BG";
                }
                TiffSaveOptions saveOptions = new TiffSaveOptions();
                saveOptions.AlphaChannels = true;
                saveOptions.Layers = false;
                doc.Document.SaveAs(TempDetailMap, saveOptions, false);

                return TempDetailMap;
            }
            return null;
        }

        /// <summary>
        /// Adds a white (255) fill when the ambient occlusion group has no art layers, then exports
        /// only that group through ExportLayerGroup. Path is set to the temp folder, so no checkout
        /// happens. The base name matches TempAmbientOcclusionMap, which is the path returned; null
        /// is returned when not connected.
        /// </summary>
        public static string ExportAmbientOcclusion(IMasterMaterialDocument doc)
        {
            if (Photoshop.Application.IsConnected())
            {
                LayerSet aoLayerSet = Photoshop.Helpers.FindLayerGroupByPath(doc.Document, doc.LayerGroup.AmbientOcclusion);
                if (aoLayerSet != null && aoLayerSet.ArtLayers.Count == 0)
                {
                    doc.Document.ActiveLayer = aoLayerSet;
                    ArtLayer solidColorLayer = Photoshop.Helpers.CreateFillLayer(doc.Document, 255, 255, 255);
                    solidColorLayer.Name = "Ambient Occlusion BG";
                }

                ExportOptions exportOptions = new ExportOptions(doc.Document);
                exportOptions.Path = TempExportDirectory;
                return ExportLayerGroup(doc.Document, exportOptions, doc.LayerGroup.AmbientOcclusion, "tempAmbientOcclusionMap");
            }
            return null;
        }

        /// <summary>
        /// Shows the material group and switches its fills to roughness values. For each surface it
        /// merges the roughness modifier group into one layer, blended with Lighter Color, then
        /// saves the whole document to TempRoughnessMap. Merging replaces each modifier group, so
        /// this changes the document's layer structure. Returns null when not connected.
        /// </summary>
        public static string ExportRoughness(IMasterMaterialDocument doc)
        {
            if (Photoshop.Application.IsConnected())
            {
                LayerSet materialLayerSet = Photoshop.Helpers.FindLayerGroupByPath(doc.Document, doc.LayerGroup.Material);
                materialLayerSet.Visible = true;
                doc.SetLayerFillColorsToRoughness();
                List<Surface> surfaces = doc.GetSurfaces();

                foreach(Surface surface in surfaces)
                {
                    // Ensures every modifier group has at least one art layer when it is merged
                    // below.
                    if (surface.RoughnessModifierLayer.ArtLayers.Count == 0)
                    {
                        doc.Document.ActiveLayer = surface.RoughnessModifierLayer;
                        // An empty modifier group gets black, which adds nothing under the
                        // lighter color blend below.
                        ArtLayer solidColorLayer = Photoshop.Helpers.CreateFillLayer(doc.Document, 0, 0, 0);
                        solidColorLayer.Move(surface.RoughnessModifierLayer, ElementPlacement.PlaceInside);
                    }
                    ArtLayer mergedLayer = surface.RoughnessModifierLayer.Merge();
                    mergedLayer.Visible = true;
                    mergedLayer.Opacity = 100.0;
                    // Fill opacity scales the modifier's effect. A limit of 0.25 gives 25 percent,
                    // so Lighter Color can raise the roughness underneath by at most a quarter of
                    // the way toward the modifier's color.
                    mergedLayer.FillOpacity = (surface.RoughnessModifierLimit * 100.0);
                    mergedLayer.BlendMode = BlendMode.LighterColor;
                    surface.Layer.Visible = true;
                }

                TiffSaveOptions saveOptions = new TiffSaveOptions();
                saveOptions.AlphaChannels = true;
                saveOptions.Layers = false;
                doc.Document.SaveAs(TempRoughnessMap, saveOptions, false);
                return TempRoughnessMap;
            }
            return null;
        }

        /// <summary>
        /// Switches fills to sheen values and shows the sheen view, adds a black fill below the
        /// material group and saves the whole document to TempSheenMap. Every call adds another
        /// fill layer. Returns null when not connected.
        /// </summary>
        public static string ExportSheen(IMasterMaterialDocument doc)
        {
            if (Photoshop.Application.IsConnected())
            {
                doc.SetLayerFillColorsToSheen();
                doc.DisplaySheen();
                LayerSet materialLayerSet = Photoshop.Helpers.FindLayerGroupByPath(doc.Document, doc.LayerGroup.Material);
                doc.Document.ActiveLayer = materialLayerSet;
                // A black fill is placed below the material group, so areas without sheen export
                // as 0.
                ArtLayer solidColorLayer = Photoshop.Helpers.CreateFillLayer(doc.Document, 0, 0, 0);
                solidColorLayer.Move(materialLayerSet, ElementPlacement.PlaceAfter);
                TiffSaveOptions saveOptions = new TiffSaveOptions();
                saveOptions.AlphaChannels = true;
                saveOptions.Layers = false;
                doc.Document.SaveAs(TempSheenMap, saveOptions, false);
                return TempSheenMap;
            }
            return null;
        }
        
        /// <summary>
        /// Builds file names from options.Name with the texture naming rules and writes them under
        /// options.Path. When both ExportAlpha and PackAlbedoAlpha are set, the albedo is saved
        /// under the AlbedoAlpha name and the alpha group's image is pasted into an added channel
        /// of that TIFF. Otherwise, only the albedo group is exported under the Albedo name.
        /// Returns the albedo path, or null when not connected.
        /// </summary>
        public static string ExportAlbedo(IMasterMaterialDocument doc, ExportOptions options)
        {
            if (Photoshop.Application.IsConnected())
            {
                if (options.ExportAlpha && options.PackAlbedoAlpha)
                {
                    // Pack the alpha channel into the albedo map

                    // Setup names
                    string exportFilenameAlbedoAlpha = TextureNamingConvention.AlbedoAlpha.Transform(options.Name);

                    // Export albedo layer group
                    string exportedAlbedo = ExportLayerGroup(doc.Document, options, doc.LayerGroup.Albedo, exportFilenameAlbedoAlpha);

                    // Export alpha layer group to a temporary file
                    ExportOptions exportOptions = new ExportOptions();
                    // The alpha goes to the temp folder, so it is saved without checkout. Its file
                    // name is the Alpha naming rule applied to "tempAlpha".
                    exportOptions.Name = "tempAlpha";
                    exportOptions.FullName = String.Format("{0}\\tempAlpha.tif", TempExportDirectory);
                    exportOptions.Path = TempExportDirectory;
                    string exportedAlpha = ExportAlpha(doc, exportOptions);
                    Document alphaDoc = Photoshop.Application.Open(exportedAlpha);
                    alphaDoc.Selection.SelectAll();
                    alphaDoc.Selection.Copy(false);
                    alphaDoc.Close(SaveOptions.DoNotSaveChanges);

                    // Open new image
                    Document alphaAlbedoDoc = Photoshop.Application.Open(exportedAlbedo);
                    Channel alphaChannel = alphaAlbedoDoc.Channels.Add();
                    alphaChannel.Name = "Alpha";

                    // Paste
                    Photoshop.Helpers.SetActiveChannels(alphaAlbedoDoc, false, false, false, true);
                    alphaAlbedoDoc.Paste(false);
                    // Saving in place writes the packed channel into the albedo TIFF, so closing
                    // without saving afterwards loses nothing. The source document is then made
                    // active again, because opening files changed the active document.
                    alphaAlbedoDoc.Save();
                    alphaAlbedoDoc.Close(SaveOptions.DoNotSaveChanges);

                    Photoshop.Application.ActiveDocument = doc.Document;

                    return exportedAlbedo;
                }
                else
                {
                    // Export just the albedo map without an alpha channel
                    string exportFilenameAlbedo = TextureNamingConvention.Albedo.Transform(options.Name);
                    return ExportLayerGroup(doc.Document, options, doc.LayerGroup.Albedo, exportFilenameAlbedo);
                }
            }
            return null;
        }

        /// <summary>
        /// Shows the normal group. If none of its direct art layers is visible, including when it
        /// has none, a 128,128,255 fill is added, which decodes to the flat normal (0,0,1):
        /// 128/255*2-1 ≈ 0 and 255/255*2-1 = 1. Layers inside nested groups are not checked. The
        /// group is then exported under the Normal name to options.Path.
        /// </summary>
        public static string ExportNormal(IMasterMaterialDocument doc, ExportOptions options)
        {
            if (Photoshop.Application.IsConnected())
            {
                Photoshop.Helpers.SetLayerGroupVisibilityByPath(doc.Document, doc.LayerGroup.Normal, true);
                LayerSet normalGroup = Photoshop.Helpers.FindLayerGroupByPath(doc.Document, doc.LayerGroup.Normal);
                if (normalGroup != null)
                {
                    bool isEmpty = true;
                    foreach (ArtLayer layer in normalGroup.ArtLayers)
                    {
                        if (layer.Visible)
                        {
                            isEmpty = false;
                            break;
                        }
                    }

                    if (isEmpty)
                    {
                        doc.Document.ActiveLayer = normalGroup;
                        Photoshop.Helpers.CreateFillLayer(doc.Document, 128, 128, 255);
                    }
                }
                string exportFilenameNormal = TextureNamingConvention.Normal.Transform(options.Name);
                return ExportLayerGroup(doc.Document, options, doc.LayerGroup.Normal, exportFilenameNormal);
            }
            return null;
        }

        /// <summary>
        /// Exports the emissive group under the Emissive name to options.Path, or returns null when
        /// not connected.
        /// </summary>
        public static string ExportEmissive(IMasterMaterialDocument doc, ExportOptions options)
        {
            if (Photoshop.Application.IsConnected())
            {
                string exportFilenameEmissive = TextureNamingConvention.Emissive.Transform(options.Name);
                return ExportLayerGroup(doc.Document, options, doc.LayerGroup.Emissive, exportFilenameEmissive);
            }
            return null;
        }

        /// <summary>
        /// Exports the alpha group under the Alpha name to options.Path. ExportAlbedo also uses it
        /// with a temp-folder path when packing.
        /// </summary>
        public static string ExportAlpha(IMasterMaterialDocument doc, ExportOptions options)
        {
            if (Photoshop.Application.IsConnected())
            {
                string exportFilenameAlpha = TextureNamingConvention.Alpha.Transform(options.Name);
                return ExportLayerGroup(doc.Document, options, doc.LayerGroup.Alpha, exportFilenameAlpha);
            }
            return null;
        }

        /// <summary>
        /// Adds a white (255) fill when the translucency group has no art layers, then exports the
        /// group to the temp folder as tempTranslucencyMap, matching TempTranslucencyMap. It uses
        /// its own Helpers instance rather than Photoshop.Helpers.
        /// </summary>
        public static string ExportTranslucency(IMasterMaterialDocument doc)
        {
            if (Photoshop.Application.IsConnected())
            {
                Helpers helpers = new Helpers(Photoshop.Application);
                LayerSet translucencyLayerSet = helpers.FindLayerGroupByPath(doc.Document, doc.LayerGroup.Translucency);
                if (translucencyLayerSet.ArtLayers.Count == 0)
                {
                    doc.Document.ActiveLayer = translucencyLayerSet;
                    ArtLayer solidColorLayer = helpers.CreateFillLayer(doc.Document, 255, 255, 255);
                    solidColorLayer.Name = "Translucency BG";
                }

                ExportOptions exportOptions = new ExportOptions(doc.Document);
                exportOptions.Path = TempExportDirectory;
                return ExportLayerGroup(doc.Document, exportOptions, doc.LayerGroup.Translucency, "tempTranslucencyMap");
            }
            return null;
        }

        /// <summary>
        /// Same flow as ExportTranslucency for the height group, but the fill for an empty group is
        /// mid grey 128, the midpoint of 0 to 255. Writes tempHeightMap, matching TempHeightMap.
        /// </summary>
        public static string ExportHeight(IMasterMaterialDocument doc)
        {
            if (Photoshop.Application.IsConnected())
            {
                Helpers helpers = new Helpers(Photoshop.Application);
                LayerSet heightLayerSet = helpers.FindLayerGroupByPath(doc.Document, doc.LayerGroup.Height);
                if (heightLayerSet.ArtLayers.Count == 0)
                {
                    doc.Document.ActiveLayer = heightLayerSet;
                    ArtLayer solidColorLayer = helpers.CreateFillLayer(doc.Document, 128, 128, 128);
                    solidColorLayer.Name = "Height BG";
                }
                
                ExportOptions exportOptions = new ExportOptions(doc.Document);
                exportOptions.Path = TempExportDirectory;
                return ExportLayerGroup(doc.Document, exportOptions, doc.LayerGroup.Height, "tempHeightMap");
            }
            return null;
        }

        /// <summary>
        /// Ensures a black, locked base layer sits below the material group. It is found by name
        /// inside the material group, or created if missing. The method then switches fills to
        /// metalness and shows the metalness view before saving the whole document to
        /// TempUnmodifiedMetalnessMap. Returns that path, or null when not connected.
        /// </summary>
        public static String ExportMetalness(IMasterMaterialDocument doc)
        {
            if (Photoshop.Application.IsConnected())
            {
                ArtLayer metalnessExportBGLayer = Photoshop.Helpers.FindLayerByPath(doc.Document, string.Format("{0}/DO NOT PAINT - FOR EXPORT ONLY", doc.LayerGroup.Material), false);
                LayerSet materialLayerSet = doc.GetMaterialLayerSet();
                if (metalnessExportBGLayer == null)
                {
                    doc.Document.ActiveLayer = materialLayerSet;
                    metalnessExportBGLayer = Photoshop.Helpers.CreateFillLayer(doc.Document, 0, 0, 0);
                    metalnessExportBGLayer.Name = "DO NOT PAINT - FOR EXPORT ONLY";
                }
                if (metalnessExportBGLayer != null)
                {
                    metalnessExportBGLayer.Visible = true;
                    metalnessExportBGLayer.AllLocked = true;
                    // The layer is moved below the material group, in the same way as the sheen
                    // black fill.
                    metalnessExportBGLayer.Move(materialLayerSet, ElementPlacement.PlaceAfter);
                }
                
                doc.SetLayerFillColorsToMetalness();
                doc.DisplayMetalness();

                TiffSaveOptions saveOptions = new TiffSaveOptions();
                saveOptions.AlphaChannels = true;
                saveOptions.Layers = false;
                doc.Document.SaveAs(TempUnmodifiedMetalnessMap, saveOptions, false);

                if (metalnessExportBGLayer != null)
                {
                    // Hidden again after the save, so the black base appears only in this map's
                    // output. It stays in the document and is found by name on the next call.
                    metalnessExportBGLayer.Visible = false;
                }

                return TempUnmodifiedMetalnessMap;
            }
            return null;
        }
    }
}
