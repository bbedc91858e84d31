/*
 * Wraps a Photoshop document as a PBR master material document. It keeps the document type, format
 * version, export size and color cycle position as XML in the document's metadata, and it keeps
 * surfaces as layer groups under the material group. Both constructors follow one order: get the
 * document and its metadata (Serialize for a new document, Deserialize for an existing one), let
 * the subclass build its layer groups in Setup, then run VersionUpdate to migrate old layouts and
 * apply surface renames from a versioning file. Most edits end in Serialize, which reads the
 * surface list through GetSurfaces, so the metadata follows the live layer structure. Export runs
 * each registered map output against the document, while the Display and SetLayerFillColors
 * methods change layer visibility and fill colors to preview single channels.
 */
using LORVIVIO.Base.Configuration;
using LORVIVIO.Interop.Adobe.Photoshop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Windows.Forms;

namespace LORVIVIO.Pipeline.PBR
{
    /// <summary>
    /// Abstract master material document.
    /// </summary>
    public abstract class BaseMasterMaterialDocument : IMasterMaterialDocument
    {
        #region Constants

        /// <summary>
        /// Element names of the metadata XML. Serialize writes all of them and Deserialize reads
        /// all but the root by name, so renaming one makes existing documents lose that value on
        /// load; a missing Version, for one, reads as 1.0 and triggers the version 1 migration.
        /// </summary>
        private readonly string XML_ROOT = "Solvitra";
        private readonly string XML_DOC_TYPE = "DocumentType";
        private readonly string XML_EXPORT_WIDTH = "ExportWidth";
        private readonly string XML_EXPORT_HEIGHT = "ExportHeight";
        private readonly string XML_VERSION = "Version";
        private readonly string XML_LAST_LAYER_UI_COLOR = "LastLayerUIColor";

        #endregion

        #region Private Properties

        /// <summary>
        /// Used only in VersionUpdate, to find the tools root that holds the versioning file.
        /// </summary>
        private IConfig _config = ConfigFactory.CreateConfig();
        private Document _doc;
        /// <summary>
        /// Registered map outputs keyed by output name; Export walks the values, and AddOutput
        /// keeps the first output registered under a name.
        /// </summary>
        private Dictionary<string, IMapOutput> _outputs;
        private ILayerGroup _layerGroup;
        private MasterMaterialDocumentType _type;
        /// <summary>
        /// Starts at 2.0 so a newly created document skips the version 1 migration; Deserialize
        /// replaces it with the stored value, or with 1.0 when the metadata has no Version element.
        /// </summary>
        private double _version = 2.0;
        /// <summary>
        /// Overwritten by the new-document constructor with the requested size and by Deserialize
        /// with the stored or document size.
        /// </summary>
        private int _exportWidth = -1;
        private int _exportHeight = -1;
        /// <summary>
        /// Colors handed out in turn by SetLayerUIColor; with seven entries, the eighth group
        /// colored gets Red again.
        /// </summary>
        private LayerUIColor[] _layerUIColors = new LayerUIColor[] 
        {
            LayerUIColor.Red,
            LayerUIColor.Green,
            LayerUIColor.Orange,
            LayerUIColor.Blue,
            LayerUIColor.Violet,
            LayerUIColor.Yellow,
            LayerUIColor.Gray
        };
        /// <summary>
        /// Index of the next color in _layerUIColors; Serialize stores it as LastLayerUIColor and
        /// Deserialize restores it, so the cycle carries on after the document is reopened.
        /// </summary>
        private int _currentLayerUIColor = 0;
        private Dictionary<LayerSet, bool> _layerSets = new Dictionary<LayerSet, bool>();
        private string _name;

        #endregion

        #region Abstract Properties

        public abstract string AssignedDetailMapGroup { get; }

        #endregion // Abstract Properties

        #region Constructor(s)

        /// <summary>
        /// Creates a new Photoshop document of the given pixel size; when Photoshop isn't connected
        /// nothing is done, and _doc and _outputs stay null.
        /// </summary>
        public BaseMasterMaterialDocument(MasterMaterialDocumentType type, double width, double height, double resolution = 72.0, NewDocumentMode mode = NewDocumentMode.NewRGB, bool createLayerGroups = false)
        {
            if (Photoshop.Application.IsConnected())
            {
                // Ruler units are switched to pixels while the document is added so width and
                // height are read as pixels, then restored so the user's preference is left as it
                // was.
                Units oldUnit = Photoshop.Application.Preferences.RulerUnits;
                Photoshop.Application.Preferences.RulerUnits = Units.Pixels;
                string fileName = string.Format("Untitled {0} Material", type.ToString());
                // The document is created transparent, at 16 bits per channel, in sRGB, the same
                // depth ConvertTo16bpp enforces before export.
                _doc = Photoshop.Application.Documents.Add(width, height, resolution, fileName, mode, DocumentFill.Transparent, 1.0, BitsPerChannelType.Document16Bits, "sRGB IEC61966-2.1");
                Photoshop.Application.Preferences.RulerUnits = oldUnit;

                _outputs = new Dictionary<string, IMapOutput>();
                _type = type;
                // The cast drops any fraction, so a width of 1024.5 gives an export width of 1024.
                _exportWidth = (int)width;
                _exportHeight = (int)height;
                _name = type.ToString();

                // Serialize runs before Setup, so the metadata exists before any groups are built;
                // the surface list it writes is empty whenever _layerGroup is still null here.
                Serialize();
                Setup(createLayerGroups);
                // VersionUpdate reads the layer group paths, so it has to come after Setup.
                VersionUpdate();
            }
        }

        /// <summary>
        /// Wraps an existing Photoshop document whose metadata must hold XML with at least a
        /// DocumentType element, as written by Serialize, because Deserialize parses it with no
        /// fallback.
        /// </summary>
        public BaseMasterMaterialDocument(Document doc, bool createLayerGroups = false)
        {
            _doc = doc;
            _outputs = new Dictionary<string, IMapOutput>();
            // Deserialize may call Serialize itself when it fills in export sizes, and that
            // happens before Setup.
            Deserialize();
            Setup(createLayerGroups);
            VersionUpdate();
        }

        #endregion

        #region Public Abstract Methods

        /// <summary>
        /// Sets up the document for use.
        /// </summary>
        public abstract void Setup(bool createLayerGroups);

        #endregion

        #region Public Interface Properties

        public virtual string Name
        {
            get { return _name; }
        }

        public MasterMaterialDocumentType Type
        {
            get { return _type; }
        }

        public Document Document
        {
            get { return _doc; }
        }

        /// <summary>
        /// Holds the group paths used throughout the class; GetSurfaces returns nothing while it is
        /// null, and the other lookups read it directly.
        /// </summary>
        public ILayerGroup LayerGroup
        {
            get { return _layerGroup; }
            set { _layerGroup = value; }
        }

        /// <summary>
        /// Setting either export size or the version rewrites the metadata at once, so the stored
        /// XML never lags behind these properties.
        /// </summary>
        public int ExportWidth
        {
            get
            {
                return _exportWidth;
            }
            set
            {
                _exportWidth = value;
                Serialize();
            }
        }

        public int ExportHeight
        {
            get
            {
                return _exportHeight;
            }
            set
            {
                _exportHeight = value;
                Serialize();
            }
        }

        public double Version
        {
            get
            {
                return _version;
            }

            set
            {
                _version = value;
                Serialize();
            }
        }

        #endregion

        #region Public Methods

        public void SetLayerUIColor(ILayer layer)
        {
            // The color helper takes no layer argument, so the layer is made active before the
            // next color in the cycle is applied.
            Document.ActiveLayer = layer;
            LayerUIColor color = _layerUIColors[_currentLayerUIColor];
            Photoshop.Helpers.SetLayerUIColor(color);
            _currentLayerUIColor++;

            // Example: with the index at 6 (Gray) the layer turns gray and the index becomes 7,
            // which this check resets to 0; the new index is stored only on the next Serialize.
            if (_currentLayerUIColor > (_layerUIColors.Length - 1))
            {
                _currentLayerUIColor = 0;
            }
        }

        /// <summary>
        /// Updates Surface Name
        /// </summary>
        /// <param name="oldName">Name of the group.surface (i.e. Plastic.Orange Plastic)</param>
        /// <param name="newName">The new group.surface (i.e. Plastics.Orange Plastic)</param>
        /// <returns>true/false</returns>
        public virtual bool UpdateSurfaceName(string oldName, string newName)
        {
            //Just do surface migration if they are both in the proper format
            if (oldName.Contains('.') && newName.Contains('.'))
            {
                // Only the first two dot-separated parts count, so "Metal.Steel.Old" is read as
                // group "Metal" and surface "Steel".
                var oldNameSplit = oldName.Split('.');
                var oldGroupName = oldNameSplit[0];
                var oldSurfaceName = oldNameSplit[1];
                var newNameSplit = newName.Split('.');
                var newGroupName = newNameSplit[0];
                var newSurfaceName = newNameSplit[1];

            
                // Surface layers are addressed by slash paths under the material group, e.g.
                // "Plastic.Orange Plastic" becomes "<material group>/Plastic/Orange Plastic".
                var oldMaterialSetPath = string.Format("{0}/{1}", LayerGroup.Material, oldGroupName);
                var oldSurfaceLayerPath = string.Format("{0}/{1}", oldMaterialSetPath, oldSurfaceName);
                
                var newMaterialSetPath = string.Format("{0}/{1}", LayerGroup.Material, newGroupName);
                var newSurfaceLayerPath = string.Format("{0}/{1}", newMaterialSetPath, newSurfaceName);

                // The old surface is looked up as an art layer; if none is at that path, the
                // method returns false with no change and no message.
                ArtLayer layer = Photoshop.Helpers.FindLayerByPath(_doc, oldSurfaceLayerPath, false);

                if (layer != null)
                {
                    // The rename comes first; when the group stays the same, this rename is the
                    // whole migration.
                    layer.Name = newSurfaceName;

                    if (oldGroupName != newGroupName)
                    {
                        // The active layer is saved because creating groups and moving the layer
                        // change it, and it is restored after the move.
                        var currentLayer = _doc.ActiveLayer;
                        var materialSet = Photoshop.Helpers.FindLayerGroupByPath(_doc, _layerGroup.Material);
                        var newGroupSet = Photoshop.Helpers.FindLayerGroupByPath(_doc, newMaterialSetPath, false, null);
                        // A missing target group is created under the material group, and a
                        // missing material group is created at the document's top level first.
                        if (newGroupSet == null)
                        {
                            if (materialSet == null)
                            {
                                materialSet = _doc.LayerSets.Add();
                                materialSet.Name = _layerGroup.Material;
                            }

                            _doc.ActiveLayer = materialSet;
                            newGroupSet = materialSet.LayerSets.Add();
                            newGroupSet.Name = newGroupName;
                        }

                        _doc.ActiveLayer = newGroupSet;
                        // Example: "Plastic.Orange Plastic" to "Plastics.Orange Plastic" keeps the
                        // layer name and moves the layer from the Plastic group into the Plastics
                        // group.
                        layer.Move(newGroupSet, ElementPlacement.PlaceInside);
                        _doc.ActiveLayer = currentLayer;
                    }

                    string message = string.Format("The material surface \"{0}\\{1}\" was migrated to \"{2}\\{3}\".", oldGroupName, oldSurfaceName, newGroupName, newSurfaceName);
                    // Each successful migration shows a modal message, so VersionUpdate raises one
                    // box per renamed surface.
                    MessageBox.Show(message, "Photoshop PBR", MessageBoxButtons.OK);
                    return true;
                }
            }
            // Reached when either name lacks a dot or the old surface layer isn't found.
            return false;
        }

        #endregion

        #region Virtual Methods

        /// <summary>
        /// If the old layer structure is detected, migrates it to the new layer structure
        /// </summary>
        private void HandleVersion1Update()
        {
            // Only an exact 1.0 triggers this; Deserialize yields 1.0 for documents whose metadata
            // has no Version element.
            if (_version == 1.0)
            {
                MessageBox.Show("This document needs to be updated!  There is a new format for how materials and modifiers are organized, which will be re-organized for you now.  You will be messaged once the process has finished.\n\nPlease press OK to start the process.", "Photoshop PBR - Update", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // The Temp group receives the material group's art layers whose names start with
                // "DO NOT".
                LayerSet tempSet = Photoshop.Helpers.FindLayerGroupByPath(Document, LayerGroup.Temp, true);
                LayerSet materialLayerSet = Photoshop.Helpers.FindLayerGroupByPath(Document, LayerGroup.Material);

                if (materialLayerSet != null)
                {
                    foreach (ArtLayer exportLayer in materialLayerSet.ArtLayers)
                    {
                        if (exportLayer.Name.StartsWith("DO NOT"))
                        {
                            exportLayer.Move(tempSet, ElementPlacement.PlaceInside);
                        }
                    }

                    bool layerSetMarkedForDelete;

                    // Each old group under the material group is walked from the end, and so is
                    // each of its art layers; an art layer counts as a surface only when
                    // SurfaceManager resolves its group name and layer name together.
                    foreach (LayerSet layerSet in materialLayerSet.LayerSets.AsEnumerable().Reverse())
                    {
                        layerSetMarkedForDelete = false;
                        foreach (ArtLayer layer in layerSet.ArtLayers.AsEnumerable().Reverse())
                        {
                            Surface surface = SurfaceManager.GetSurface(layerSet.Name, layer.Name);
                            if (surface != null)
                            {
                                
                                // The new surface group is added under the material group and
                                // named by the surface's full name, the layout GetSurfaces and
                                // GetSurfaceLayerSet look up.
                                Document.ActiveLayer = materialLayerSet;
                                LayerSet surfaceSet = materialLayerSet.LayerSets.Add();
                                surfaceSet.Name = surface.FullName;

                                SetLayerUIColor(surfaceSet);

                                // The old layer's fill color is read before the new fill layer is
                                // made, so the surface keeps its color.
                                SolidColor albedoColor = Photoshop.Helpers.GetFillLayerColor(layer);

                                Document.ActiveLayer = surfaceSet;
                                ArtLayer fillLayer = Photoshop.Helpers.CreateFillLayer(Document, albedoColor.RGB.Red, albedoColor.RGB.Green, albedoColor.RGB.Blue, false);
                                fillLayer.Name = surface.FullName;

                                // The new fill layer's own mask is removed so that the group's
                                // mask alone decides where the surface shows.
                                Photoshop.Helpers.SelectLayerMask();
                                Photoshop.Helpers.DeleteLayerMask();

                                // The old layer's mask is turned into a selection, and a revealing
                                // mask is built from it on the new group, which carries the
                                // painted area over.
                                Document.ActiveLayer = layer;
                                Photoshop.Helpers.SelectLayerMask();
                                Photoshop.Helpers.CreateSelectionFromLayerMask();

                                Document.ActiveLayer = surfaceSet;
                                Photoshop.Helpers.CreateLayerMask(LayerMaskType.RevealSelection);

                                Document.ActiveLayer = surfaceSet;
                                // Each migrated surface gets a "Modifier" subgroup, the first
                                // child group that GetSurfaces takes as its modifier.
                                LayerSet roughnessModifierLayerSet = surfaceSet.LayerSets.Add();
                                roughnessModifierLayerSet.BlendMode = BlendMode.NormalBlend;
                                roughnessModifierLayerSet.Name = "Modifier";

                                layerSetMarkedForDelete = true;
                            }
                        }

                        // A group is deleted when at least one of its art layers matched a
                        // surface; groups with no match stay in place.
                        if (layerSetMarkedForDelete) layerSet.Delete();
                    }
                }


                //Obsolete modifiers
                LayerSet modifierLayerSet = Photoshop.Helpers.FindLayerGroupByPath(Document, LayerGroup.Modifiers, false, null);
                if (modifierLayerSet != null)
                {
                    // The old top-level modifiers group is only renamed, not moved or deleted, so
                    // its content stays where it was.
                    modifierLayerSet.Name += " [OBSOLETE - PLEASE MIGRATE TO EACH MATERIAL]";
                }


                //Update version
                _version = 2.0;
                // Stored at once, so the versioning step that follows compares against 2.0, and a
                // document saved afterwards isn't migrated again.
                Serialize();

                string combinedMessage = "Update complete!  Here are notes about what just happened:\n\n";
                combinedMessage += "- There is a new layer group named \"Temp [DOES NOT EXPORT]\".  Feel free to put whatever you'd like there, it won't participate in the export process.\n\n";
                combinedMessage += "- The top-level \"Modifiers\" layer group is now obsolete!  Each material surface now has its own \"Modifiers\" layer group, so you will need to manually migrate your modifiers appropriately.\n\n";
                combinedMessage += "- Feel free to delete anything marked as obsolete.  Also feel free to delete the \"DO NOT PAINT - FOR EXPORT ONLY\" layers.  Those aren't necessary any longer.";

                MessageBox.Show(combinedMessage, "Photoshop PBR - Update", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Update/Migrate the PSD file to the current version
        /// </summary>
        public virtual void VersionUpdate()
        {
            // The version 1 migration runs first, so the entries read below are compared against
            // 2.0 rather than 1.0.
            HandleVersion1Update();

            // The versioning file is optional; when it is missing, only the version 1 migration
            // applies.
            string versioningFilename = string.Format("{0}\\techart\\etc\\config\\material\\masterMaterialDocumentVersions.xml", _config.ToolsRoot);
            if (File.Exists(versioningFilename))
            {
                Dictionary<int, XmlNode> versions = new Dictionary<int, XmlNode>();

                XmlDocument xmlDocument = new XmlDocument();
                // With no resolver set, loading resolves no external resources referenced by the
                // file.
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(versioningFilename);

                // Entries without a Version attribute are skipped, and only versions above the
                // document's current one are kept.
                XmlNodeList nodes = xmlDocument.GetElementsByTagName("MaterialMaterialDocumentVersion");
                foreach (XmlNode node in nodes)
                {
                    var versionAttribute = node.Attributes.GetNamedItem("Version");
                    if (versionAttribute != null)
                    {
                        // Convert.ToInt32 throws on a non-integer value such as "2.5", and two
                        // entries with the same number make Dictionary.Add throw.
                        int versionNumber = Convert.ToInt32(versionAttribute.Value);
                        if (versionNumber > _version)
                        {
                            versions.Add(versionNumber, node);
                        }
                    }
                }

                List<int> keys = versions.Keys.ToList();
                // Versions are applied in ascending order: with the document at 2.0 and entries 5
                // and 3 in the file, 3 is applied before 5.
                keys.Sort();

                foreach (int key in keys)
                {
                    XmlNode verNode = versions[key];
                    if (verNode != null)
                    {
                        // The double slash finds SurfaceNameChange elements at any depth under
                        // SurfaceNameChanges; each needs Old and New attributes, since
                        // GetNamedItem returns null for a missing one and reading its Value then
                        // throws.
                        XmlNodeList nameChanges = verNode.SelectNodes("SurfaceNameChanges//SurfaceNameChange");
                        foreach (XmlNode nameChange in nameChanges)
                        {
                            string oldName = nameChange.Attributes.GetNamedItem("Old").Value;
                            string newName = nameChange.Attributes.GetNamedItem("New").Value;
                            // The version rises only when a rename in that entry succeeds, and
                            // setting Version reserializes; if none succeeds, the document keeps
                            // its version and the same entry is tried again on the next load.
                            if (UpdateSurfaceName(oldName, newName))
                            {
                                Version = key;
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Exports the textures to their destination.
        /// </summary>
        public virtual string[] Export(ExportOptions options)
        {
            // Metadata is refreshed before anything else, even when the checkout fails and nothing
            // is exported.
            Serialize();

            List<string> exportedFilenames = new List<string>();

            // A failed checkout gives an empty array, while the validation failures below return
            // null, so callers get two different results for "nothing exported".
            if (Photoshop.CheckoutFile(options.FullName, false))
            {

                #region Validation

                // Resolution must be exactly 72; Quiet only suppresses the message, and the export
                // is skipped either way.
                if (_doc.Resolution != 72)
                {
                    if (!options.Quiet)
                        MessageBox.Show("The resolution of \"" + options.Name + "\" is not 72!  It is currently set to " + _doc.Resolution + ".  Skipping export of this document until the resolution is fixed.", "Photoshop PBR");
                    return null;
                }

                // Lower-casing first makes ".PSD" pass as well.
                if (!options.FullName.ToLower().EndsWith(".psd"))
                {
                    if (!options.Quiet)
                        MessageBox.Show("Can only export from a .PSD file!  Skipping export of this document.", "Photoshop PBR");
                    return null;
                }

                #endregion // Validation

                #region Transform/Save

                // The document is forced to 16 bits per channel before any output reads it, and
                // the change stays on the open document.
                ConvertTo16bpp();

                if (options.SaveBackup) Photoshop.SaveBackup(_doc);

                string outputPath = options.Path;

                // The PSD's own folder becomes the output path and is written back into options,
                // so every output export below gets that folder.
                if (options.UseDocumentAsExportPath)
                {
                    outputPath = Path.GetDirectoryName(options.FullName);
                    options.Path = outputPath;
                }
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(outputPath);

                // A resize is needed when the stored export size differs from the document's pixel
                // size; an export width of 1024 on a 2048-wide document halves each written map.
                bool resized = (ExportWidth != _doc.Width || ExportHeight != _doc.Height);

                string alphaMapFilename = null;
                foreach (IMapOutput output in _outputs.Values)
                {
                    // An output returns null when it wrote nothing, and such outputs skip the
                    // resize and live update steps.
                    string exportedFilename = output.Export(_doc, options);

                    if (exportedFilename != null)
                    {
                        exportedFilenames.Add(exportedFilename);
                        // The alpha file name is kept for a later albedo output's live update; it
                        // reaches the albedo output only when the alpha output came earlier in
                        // this loop.
                        if (output.Name == TextureNamingConvention.Alpha.Name)
                        {
                            alphaMapFilename = exportedFilename;
                        }

                        if (resized || options.LiveUpdate)
                        {
                            // The written file is opened as its own document so it can be resized
                            // at 72 dpi with bicubic resampling and saved over itself.
                            Document document = Photoshop.Application.Open(exportedFilename);

                            if (resized)
                            {
                                document.ResizeImage(ExportWidth, ExportHeight, 72.0, ResampleMethod.Bicubic, 1.0);
                                document.Save();
                            }

                            if (options.LiveUpdate)
                            {
                                if (output.Name == TextureNamingConvention.Albedo.Name && alphaMapFilename != null)
                                {
                                    output.AlphaMapFilename = alphaMapFilename;
                                }

                                output.ExportLiveUpdateMap(document, options);
                            }

                            // The copy is closed without saving further changes, since the resize
                            // was already saved, and the master document is made active again for
                            // the next output.
                            document.Close(LORVIVIO.Interop.Adobe.Photoshop.SaveOptions.DoNotSaveChanges);
                            Photoshop.Application.ActiveDocument = _doc;
                        }
                    }
                }

                #endregion // Transform/Save
            }

            return exportedFilenames.ToArray();
        }

        /// <summary>
        /// Converts this document to a new document type.  (Both store the data in the same way).
        /// </summary>
        public virtual void ConvertToType(MasterMaterialDocumentType toType)
        {
            // Setup is called with true so the subclass builds the groups the new type needs, and
            // the Serialize after it records the new type in metadata.
            _type = toType;
            Setup(true);
            Serialize();
        }

        /// <summary>
        /// Returns the materials contained in this document.
        /// </summary>
        public virtual List<Surface> GetSurfaces()
        {
            Dictionary<string, Surface> surfaces = new Dictionary<string, Surface>();
            // Without a layer group configuration there is nothing to look up, so the result is
            // empty.
            if (_layerGroup != null)
            {
                LayerSet materialSet = GetMaterialLayerSet();
                if (materialSet != null)
                {
                    foreach (LayerSet materialLayerSet in materialSet.LayerSets)
                    {
                        // A child group counts as a surface only when SurfaceManager resolves its
                        // name; other groups are ignored.
                        Surface surface = SurfaceManager.GetSurface(materialLayerSet.Name);
                        if (surface != null)
                        {
                            surface.RootLayer = materialLayerSet;
                            // The surface's fill is taken to be the group's first art layer, and
                            // its modifier the group's first child group, whatever that group is
                            // named.
                            surface.Layer = materialLayerSet.ArtLayers[0];

                            // Reading surfaces can change the document: a surface group with no
                            // child group gets a "Modifier" group, and since Serialize calls this
                            // method, serializing can add such groups too.
                            if(materialLayerSet.LayerSets.Count == 0)
                            {
                                LayerSet modifierSet = materialLayerSet.LayerSets.Add();
                                modifierSet.Name = "Modifier";
                            }

                            surface.RoughnessModifierLayer = materialLayerSet.LayerSets[0];
                            // Keyed by full name, so two groups resolving to the same surface give
                            // one entry, the last one found.
                            surfaces[surface.FullName] = surface;
                        }
                    }
                }
            }

            return surfaces.Values.ToList();
        }

        /// <summary>
        /// Selects the material layer based on a material name.  Creates the layer if it doesn't exist
        /// </summary>
        /// <param name="groupName">Group of the surface.</param>
        /// <param name="surfaceName">Name of the surface.</param>
        public virtual LayerSet SelectSurface(string groupName, string surfaceName)
        {
            Surface surface = SurfaceManager.GetSurface(groupName, surfaceName);

            // Returns null when SurfaceManager doesn't know the group and surface pair; otherwise
            // the Surface overload does the work.
            return (surface != null) ? SelectSurface(surface) : null;
        }

        /// <summary>
        /// Selects the material layer based on a material name.  Creates the layer if it doesn't exist
        /// </summary>
        /// <param name="surface">Surface to select.</param>
        public virtual LayerSet SelectSurface(Surface surface)
        {
            LORVIVIO.Interop.Adobe.Photoshop.Helpers helpers = new Helpers(Photoshop.Application);
            
            LayerSet materialSet = GetMaterialLayerSet();
            LayerSet surfaceSet = GetSurfaceLayerSet(surface);

            // An existing surface group is only made active with its mask selected; the else
            // branch builds a new group.
            if (surfaceSet != null)
            {
                Document.ActiveLayer = surfaceSet;
                helpers.SelectLayerMask();
            }
            else
            {
                // An active path, if there is one, becomes the selection that the new group's mask
                // reveals.
                PathItem path = helpers.GetActivePath(Document);

                if (path != null)
                {
                    path.MakeSelection(0.0, true, SelectionType.ReplaceSelection);
                }

                LayerMaskType maskType = LayerMaskType.RevealAll;
                // Reading Selection.Bounds throws when nothing is selected; the empty catch keeps
                // RevealAll, so with no selection the new surface covers the whole document.
                try
                {
                    var bounds = Document.Selection.Bounds;
                    maskType = LayerMaskType.RevealSelection;
                }
                catch { }

                // The new surface group is added under the material group, takes the next UI
                // color, and gets its mask while it is active.
                Document.ActiveLayer = materialSet;
                surfaceSet = materialSet.LayerSets.Add();
                surfaceSet.Name = surface.FullName;
                SetLayerUIColor(surfaceSet);
                helpers.CreateLayerMask(maskType);
                ArtLayer fillLayer = helpers.CreateFillLayer(Document, surface.MaskColor.R, surface.MaskColor.G, surface.MaskColor.B, false);     
                fillLayer.Name = surface.FullName;

                // Removing the fill layer's own mask leaves the group mask as the only one
                // controlling the surface's area.
                Photoshop.Helpers.SelectLayerMask();
                Photoshop.Helpers.DeleteLayerMask();

                // Adds or activates the surface's "Modifier" subgroup, which works only once the
                // surface group exists.
                SelectSurfaceModifier(surface);

                // If the surface has an albedo color and it is metal
                if (surface.IsMetal && (surface.AlbedoColor.R != 0 || surface.AlbedoColor.G != 0 || surface.AlbedoColor.B != 0))
                {
                    // Example: an albedo color of (0,0,0) skips this step, while (180,180,180) on
                    // a metal surface adds a fill layer named after the surface plus " Metal
                    // Albedo".
                    helpers.CreateSelectionFromLayerMask();
                    LayerSet albedoSet = helpers.FindLayerGroupByPath(Document, LayerGroup.Albedo, false, null);
                    // When the albedo group isn't found, no albedo layer is made and no error is
                    // raised.
                    if (albedoSet != null)
                    {
                        Document.ActiveLayer = albedoSet;
                        fillLayer = helpers.CreateFillLayer(Document, surface.AlbedoColor.R, surface.AlbedoColor.G, surface.AlbedoColor.B, false);
                        fillLayer.Name = surface.FullName + " Metal Albedo";
                    }
                }
            }

            // Both branches end with the surface group's mask selected and white as the foreground
            // color.
            Document.ActiveLayer = surfaceSet;
            helpers.SelectLayerMask();

            SolidColor color = new SolidColor();
            color.RGB.Red = 255.0; color.RGB.Green = 255.0; color.RGB.Blue = 255.0;
            Photoshop.Application.ForegroundColor = color;

            // Serialize lists the surfaces again, so a newly created surface appears in metadata
            // straight away.
            Serialize();

            return surfaceSet;
        }

        /// <summary>
        /// Returns the Material Layer Set.
        /// </summary>
        public virtual LayerSet GetMaterialLayerSet()
        {
            LORVIVIO.Interop.Adobe.Photoshop.Helpers helpers = new Helpers(Photoshop.Application);
            return helpers.FindLayerGroupByPath(Document, LayerGroup.Material);
        }

        /// <summary>
        /// Returns the Material LayerSet containing this material
        /// </summary>
        /// <param name="surface">Surface to look up.</param>
        public virtual LayerSet GetSurfaceLayerSet(Surface surface)
        {
            LORVIVIO.Interop.Adobe.Photoshop.Helpers helpers = new Helpers(Photoshop.Application);
            // Surface groups are found at the material group path plus the full name, the same
            // name that SelectSurface and the migration give them.
            return helpers.FindLayerGroupByPath(Document, string.Format("{0}/{1}", LayerGroup.Material, surface.FullName), false);
        }

        public virtual LayerSet GetSurfaceModifierLayerSet(Surface surface)
        {
            LORVIVIO.Interop.Adobe.Photoshop.Helpers helpers = new Helpers(Photoshop.Application);

            // Here the modifier group must be named exactly "Modifier", whereas GetSurfaces takes
            // the first child group whatever its name.
            return helpers.FindLayerGroupByPath(Document, string.Format("{0}/{1}/Modifier", LayerGroup.Material, surface.FullName), false);
        }

        public virtual LayerSet SelectSurfaceModifier(Surface surface)
        {
            LayerSet modifierSet = GetSurfaceModifierLayerSet(surface);
            // The surface group must already exist, because a missing modifier group is added to
            // it; SelectSurface calls this only after creating that group.
            if (modifierSet == null)
            {
                LayerSet surfaceSet = GetSurfaceLayerSet(surface);
                modifierSet = surfaceSet.LayerSets.Add();
                modifierSet.Name = "Modifier";
            }

            // The modifier group is made visible, since DisplayRoughness and similar methods can
            // hide it, and made active for painting.
            modifierSet.Visible = true;
            Document.ActiveLayer = modifierSet;
            return modifierSet;
        }

        /// <summary>
        /// Saves information in the PSD to the document itself.  Doesn't save to disk, you must do that on your own.
        /// </summary>
        public virtual void Serialize()
        {
            // The XML is built by string formatting; a version of 2.0 is written as 2, which
            // Deserialize reads back as 2.0.
            string xml = string.Format("<{0}>\n", XML_ROOT);

            xml += string.Format("\t<{0}>{1}</{0}>\n", XML_DOC_TYPE, _type);
            xml += string.Format("\t<{0}>{1}</{0}>\n", XML_VERSION, _version);
            xml += string.Format("\t<{0}>{1}</{0}>\n", XML_EXPORT_WIDTH, _exportWidth.ToString());
            xml += string.Format("\t<{0}>{1}</{0}>\n", XML_EXPORT_HEIGHT, _exportHeight.ToString());
            xml += string.Format("\t<{0}>{1}</{0}>\n", XML_LAST_LAYER_UI_COLOR, _currentLayerUIColor.ToString());

            xml += "\t<Surfaces>\n";
            // The surface names are written here but Deserialize doesn't read them back; the list
            // always comes from the live layers through GetSurfaces.
            List<Surface> surfaces = GetSurfaces();
            foreach (Surface surface in surfaces)
            {
                xml += string.Format("\t\t<Surface>{0}</Surface>\n", surface.FullName);
            }
            xml += "\t</Surfaces>\n";

            xml += string.Format("</{0}>\n", XML_ROOT);

            // The assignment replaces whatever metadata the document held before.
            _doc.Metadata = xml;
        }

        /// <summary>
        /// Pulls information from the PSD's metadata, if it is set.
        /// </summary>
        public virtual void Deserialize()
        {
            bool flagForSerialize = false;

            string xml = _doc.Metadata;
            // Parsing throws when the metadata isn't well-formed XML, as for a document never
            // written by Serialize.
            XDocument xDoc = XDocument.Parse(xml);

            // DocumentType is required and must name a MasterMaterialDocumentType member;
            // Enum.Parse throws on an unknown name.
            _type = (MasterMaterialDocumentType)Enum.Parse(typeof(MasterMaterialDocumentType), xDoc.Root.Element(XML_DOC_TYPE).Value);

            XElement xLastLayerUIColor = xDoc.Root.Element(XML_LAST_LAYER_UI_COLOR);
            if (xLastLayerUIColor != null)
            {
                // The explicit XElement conversion parses the text as an integer; without the
                // element, the color cycle starts again at Red.
                _currentLayerUIColor = (int)xLastLayerUIColor;
            }

            XElement xElementWidth = xDoc.Root.Element(XML_EXPORT_WIDTH);
            XElement xElementHeight = xDoc.Root.Element(XML_EXPORT_HEIGHT);

            //Handle width (and also if its NOT a power of 2, set it to whatever the document width is and flag for serialization)
            if (xElementWidth != null)
            {
                // Only power-of-two sizes are kept: a stored 1024 stays, while a stored 1000 is
                // replaced by the document's current width and the metadata is rewritten.
                if (!IsPowerOfTwo((ulong)xElementWidth))
                {
                    _exportWidth = (int)_doc.Width;
                    flagForSerialize = true;
                }
                else
                {
                    _exportWidth = Convert.ToInt32(xDoc.Root.Element(XML_EXPORT_WIDTH).Value);
                }
            }
            else
            {
                // A missing element falls back to the document's width, truncated to an integer,
                // and is then written out.
                _exportWidth = (int)_doc.Width;
                flagForSerialize = true;
            }

            //Handle height (and also if its NOT a power of 2, set it to whatever the document height is and flag for serialization)
            if (xElementHeight != null)
            {
                // Height follows the width rule on its own, so a stored 1024 by 1000 keeps the
                // width and takes the height from the document.
                if (!IsPowerOfTwo((ulong)xElementHeight))
                {
                    _exportHeight = (int)_doc.Height;
                    flagForSerialize = true;
                }
                else
                {
                    _exportHeight = Convert.ToInt32(xDoc.Root.Element(XML_EXPORT_HEIGHT).Value);
                }
            }
            else
            {
                _exportHeight = (int)_doc.Height;
                flagForSerialize = true;
            }

            //Handle version
            XElement xElementVersion = xDoc.Root.Element(XML_VERSION);
            if (xElementVersion != null)
            {
                _version = Convert.ToDouble(xDoc.Root.Element(XML_VERSION).Value);
            }
            else
            {
                // A missing Version marks the document as version 1, which makes VersionUpdate run
                // the layout migration.
                _version = 1.0;
            }

            _name = _type.ToString();

            // Metadata is rewritten only when a size was filled in or replaced; since this runs
            // before Setup, the surface list written here depends on _layerGroup already being
            // set.
            if (flagForSerialize)
            {
                Serialize();
            }
        }

        #endregion

        #region Private Methods

        bool IsPowerOfTwo(ulong x)
        {
            // x & (x - 1) clears the lowest set bit, leaving zero only when a single bit was set:
            // 1024 & 1023 is 0, while 1000 & 999 is 992. Zero is excluded because 0 - 1 wraps to
            // the largest ulong, and the AND would give 0 too.
            return (x != 0) && ((x & (x - 1)) == 0);
        }

        /// <summary>
        /// Converts a PSD file to 16 bits-per-channel, if it needs to be
        /// </summary>
        public void ConvertTo16bpp()
        {
            // The depth is assigned only when it differs, so a document already at 16 bits isn't
            // touched.
            if( _doc.BitsPerChannel != BitsPerChannelType.Document16Bits )
                _doc.BitsPerChannel = BitsPerChannelType.Document16Bits;
        }

        #endregion

        #region Public Map Output Methods

        public void AddOutput(IMapOutput output)
        {
            // A second output under a name already registered is ignored, so the first keeps that
            // name until RemoveOutput.
            if (!_outputs.ContainsKey(output.Name))
            {
                _outputs.Add(output.Name, output);
            }
        }

        public void RemoveOutput(string outputName)
        {
            // Removing a name that isn't registered does nothing.
            if (_outputs.ContainsKey(outputName))
            {
                _outputs.Remove(outputName);
            }
        }

        #endregion

        #region Public Visualization Methods

        #region General Methods

        /// <summary>
        /// Returns true if a given layer is a roughness modifier layer
        /// </summary>
        public bool IsRoughnessModifierLayer(ArtLayer layer)
        {
            // Decided by the name prefix alone, with the prefix supplied by SurfaceManager.
            return layer.Name.StartsWith(SurfaceManager.ModifierPrefix);
        }

        #endregion

        #region Displaying

        /// <summary>
        /// Shows all materials, uninhibited
        /// </summary>
        public void DisplayAllMaterials()
        {
            if (Photoshop.Application.IsConnected())
            {
                Helpers helpers = new Helpers(Photoshop.Application);
                // The material group is shown, then every surface's fill layer and modifier group;
                // after that, background layers among the document's top-level art layers are
                // hidden.
                helpers.SetLayerGroupVisibilityByPath(Document, LayerGroup.Material, true);

                List<Surface> surfaces = GetSurfaces();
                foreach (Surface surface in surfaces)
                {
                    surface.Layer.Visible = true;
                    surface.RoughnessModifierLayer.Visible = true;
                }

                foreach (ArtLayer layer in Document.ArtLayers)
                {
                    if (layer.IsBackgroundLayer)
                    {
                        layer.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Only shows Albedo
        /// </summary>
        public void DisplayAlbedo()
        {
            LORVIVIO.Interop.Adobe.Photoshop.Helpers helpers = new Helpers(Photoshop.Application);
            // Sets the albedo group visible by its path; the alpha, ambient occlusion, height,
            // translucency, normal and emissive displays below do the same with their own group.
            helpers.SetLayerGroupVisibilityByPath(Document, LayerGroup.Albedo, true);
        }

        /// <summary>
        /// Only shows Alpha
        /// </summary>
        public void DisplayAlpha()
        {
            LORVIVIO.Interop.Adobe.Photoshop.Helpers helpers = new Helpers(Photoshop.Application);
            helpers.SetLayerGroupVisibilityByPath(Document, LayerGroup.Alpha, true);
        }

        /// <summary>
        /// Only shows AmbientOcclusion
        /// </summary>
        public void DisplayAmbientOcclusion()
        {
            LORVIVIO.Interop.Adobe.Photoshop.Helpers helpers = new Helpers(Photoshop.Application);
            helpers.SetLayerGroupVisibilityByPath(Document, LayerGroup.AmbientOcclusion, true);
        }

        /// <summary>
        /// Only shows Height
        /// </summary>
        public void DisplayHeight()
        {
            LORVIVIO.Interop.Adobe.Photoshop.Helpers helpers = new Helpers(Photoshop.Application);
            helpers.SetLayerGroupVisibilityByPath(Document, LayerGroup.Height, true);
        }

        /// <summary>
        /// Shows Translucency
        /// </summary>
        public void DisplayTranslucency()
        {
            LORVIVIO.Interop.Adobe.Photoshop.Helpers helpers = new Helpers(Photoshop.Application);
            helpers.SetLayerGroupVisibilityByPath(Document, LayerGroup.Translucency, true);
        }

        /// <summary>
        /// Only shows Normal
        /// </summary>
        public void DisplayNormal()
        {
            LORVIVIO.Interop.Adobe.Photoshop.Helpers helpers = new Helpers(Photoshop.Application);
            helpers.SetLayerGroupVisibilityByPath(Document, LayerGroup.Normal, true);
        }

        /// <summary>
        /// Displays the emissive
        /// </summary>
        public void DisplayEmissive()
        {
            LORVIVIO.Interop.Adobe.Photoshop.Helpers helpers = new Helpers(Photoshop.Application);
            helpers.SetLayerGroupVisibilityByPath(Document, LayerGroup.Emissive, true);
        }

        /// <summary>
        /// Only shows Roughness
        /// </summary>
        public void DisplayRoughness()
        {
            if (Photoshop.Application.IsConnected())
            {
                Helpers helpers = new Helpers(Photoshop.Application);
                // Roughness view: each surface's fill is visible and each modifier group hidden,
                // so only the base fills show.
                helpers.SetLayerGroupVisibilityByPath(Document, LayerGroup.Material, true);

                List<Surface> surfaces = GetSurfaces();
                foreach (Surface surface in surfaces)
                {
                    surface.Layer.Visible = true;
                    surface.RoughnessModifierLayer.Visible = false;
                }
            }
        }

        /// <summary>
        /// Shows Roughness with the modifiers
        /// </summary>
        public void DisplayModifier()
        {
            if (Photoshop.Application.IsConnected())
            {
                Helpers helpers = new Helpers(Photoshop.Application);
                helpers.SetLayerGroupVisibilityByPath(Document, LayerGroup.Material, true);

                List<Surface> surfaces = GetSurfaces();
                foreach (Surface surface in surfaces)
                {
                    // Each surface has its own try, so one whose layers fail doesn't stop the
                    // rest; forcing full opacity and normal blending undoes any value set by
                    // SetModifierOpacity.
                    try
                    {
                        surface.Layer.Visible = true;
                        surface.RoughnessModifierLayer.Visible = true;
                        surface.RoughnessModifierLayer.Opacity = 100;
                        surface.RoughnessModifierLayer.BlendMode = BlendMode.NormalBlend;
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Only shows Metalness
        /// </summary>
        public void DisplayMetalness()
        {
            if (Photoshop.Application.IsConnected())
            {
                Helpers helpers = new Helpers(Photoshop.Application);
                helpers.SetLayerGroupVisibilityByPath(Document, LayerGroup.Material, true);

                List<Surface> surfaces = GetSurfaces();
                foreach (Surface surface in surfaces)
                {
                    // Only metal surfaces keep a visible fill, and modifier groups are hidden for
                    // all surfaces.
                    if (surface.IsMetal)
                    {
                        surface.Layer.Visible = true;
                    }
                    else
                    {
                        surface.Layer.Visible = false;
                    }

                    surface.RoughnessModifierLayer.Visible = false;
                }
            }
        }

        /// <summary>
        /// Only shows Detail Map Intensity
        /// </summary>
        public void DisplayDetailMapIntensity()
        {
            if (Photoshop.Application.IsConnected())
            {
                Helpers helpers = new Helpers(Photoshop.Application);
                helpers.SetLayerGroupVisibilityByPath(Document, LayerGroup.DetailMapsIntensity, true);
            }
        }

        /// <summary>
        /// Only shows Detail Map IDs
        /// </summary>
        public void DisplayDetailMapIDs()
        {
            if (Photoshop.Application.IsConnected())
            {
                Helpers helpers = new Helpers(Photoshop.Application);
                helpers.SetLayerGroupVisibilityByPath(Document, LayerGroup.DetailMapsID, true);
            }
        }

        /// <summary>
        /// Only shows Sheen
        /// </summary>
        public void DisplaySheen()
        {
            if (Photoshop.Application.IsConnected())
            {
                Helpers helpers = new Helpers(Photoshop.Application);
                helpers.SetLayerGroupVisibilityByPath(Document, LayerGroup.Material, true);

                List<Surface> surfaces = GetSurfaces();
                foreach (Surface surface in surfaces)
                {
                    // Same pattern as DisplayMetalness, with IsSheen as the test.
                    if (surface.IsSheen)
                    {
                        surface.Layer.Visible = true;
                    }
                    else
                    {
                        surface.Layer.Visible = false;
                    }

                    surface.RoughnessModifierLayer.Visible = false;
                }
            }
        }

        #endregion

        #region Visualizing

        /// <summary>
        /// Sets all fill layers to their roughness value, so they are grayscale correctly
        /// </summary>
        public void SetLayerFillColorsToRoughness()
        {
            List<Surface> surfaces = GetSurfaces();

            foreach (Surface surface in surfaces)
            {
                try
                {
                    // Opacity is reset to full, and a failure to do so is ignored so that the fill
                    // color below is still applied.
                    surface.Layer.Opacity = 100;
                }
                catch { }

                // This changes the fill layers' actual colors; SetLayerFillColorsChannelMask sets
                // them back to each surface's mask color.
                Photoshop.Helpers.SetFillLayerColor(surface.Layer, surface.Roughness);
            }
        }

        /// <summary>
        /// Sets all fill layers to their metalness value, so they are grayscale correctly
        /// </summary>
        public void SetLayerFillColorsToMetalness()
        {
            List<Surface> surfaces = GetSurfaces();

            foreach (Surface surface in surfaces)
            {
                try
                {
                    surface.Layer.Opacity = 100;
                }
                catch { }

                // Same steps as the roughness version, using each surface's metalness value.
                Photoshop.Helpers.SetFillLayerColor(surface.Layer, surface.Metalness);
            }
        }

        /// <summary>
        /// Sets all fill layers to their sheen value, so they are grayscale correctly
        /// </summary>
        public void SetLayerFillColorsToSheen()
        {
            List<Surface> surfaces = GetSurfaces();

            foreach (Surface surface in surfaces)
            {
                try
                {
                    surface.Layer.Opacity = 100;
                }
                catch { }

                // Same steps again, using each surface's sheen value.
                Photoshop.Helpers.SetFillLayerColor(surface.Layer, surface.Sheen);
            }
        }

        /// <summary>
        /// Sets all the roughness opacities to a given value
        /// </summary>
        public void SetRoughnessOpacity(double opacity)
        {
            List<Surface> surfaces = GetSurfaces();
            foreach (Surface surface in surfaces)
            {
                try
                {
                    // The opacity goes on each surface's root group, so fill and modifier are
                    // scaled together, and the group is made visible first.
                    surface.RootLayer.Visible = true;
                    surface.RootLayer.Opacity = opacity;
                }
                catch { }
            }
        }

        /// <summary>
        /// Sets all the modifier opacities to a given value
        /// </summary>
        public void SetModifierOpacity(double opacity)
        {
            List<Surface> surfaces = GetSurfaces();
            foreach (Surface surface in surfaces)
            {
                try
                {
                    // Applies to each surface's first child group, the one GetSurfaces chose as
                    // modifier; a surface that fails is skipped.
                    surface.RoughnessModifierLayer.Visible = true;
                    surface.RoughnessModifierLayer.Opacity = opacity;
                }
                catch { }
            }
        }

        /// <summary>
        /// Sets all fill layers to their mask color values
        /// </summary>
        public void SetLayerFillColorsChannelMask()
        {
            List<Surface> surfaces = GetSurfaces();

            foreach (Surface surface in surfaces)
            {
                try
                {
                    surface.Layer.Opacity = 100;
                }
                catch { }

                // Restores each fill to the surface's mask color, the color SelectSurface gives a
                // new surface's fill layer.
                Photoshop.Helpers.SetFillLayerColor(surface.Layer, surface.MaskColor);
            }
        }

        /// <summary>
        /// Selects the layer of the given detail map, creating it if it doesn't exist
        /// </summary>
        public void SelectDetailMap(DetailMap detailMap)
        {
            if (Photoshop.Application.IsConnected())
            {
                // The layer is looked up by name inside the detail map ID group before any groups
                // are created.
                ArtLayer detailMapLayer = Photoshop.Helpers.FindLayerByPath(Document, LayerGroup.DetailMapsID + "/" + detailMap.LayerName, false);
                LayerSet detailMapsSet = Photoshop.Helpers.FindLayerGroupByPath(Document, LayerGroup.DetailMaps, false);
                LayerSet detailMapsIDSet = Photoshop.Helpers.FindLayerGroupByPath(Document, LayerGroup.DetailMapsID, false);
                LayerSet detailMapsIntensitySet = Photoshop.Helpers.FindLayerGroupByPath(Document, LayerGroup.DetailMapsIntensity, false);

                // Missing groups are created in order: the detail maps group at the document's top
                // level, then its "ID" and "Intensity" subgroups; groups that were found are used
                // where they are.
                if (detailMapsSet == null)
                {
                    detailMapsSet = Document.LayerSets.Add();
                    detailMapsSet.Name = LayerGroup.DetailMaps;
                }

                if (detailMapsIDSet == null)
                {
                    detailMapsIDSet = detailMapsSet.LayerSets.Add();
                    detailMapsIDSet.Name = "ID";
                }

                if (detailMapsIntensitySet == null)
                {
                    detailMapsIntensitySet = detailMapsSet.LayerSets.Add();
                    detailMapsIntensitySet.Name = "Intensity";
                }

                if (detailMapLayer != null)
                {
                    // An existing layer is made active with its mask selected, and no new layer is
                    // created.
                    Document.ActiveLayer = detailMapLayer;
                    Photoshop.Helpers.SelectLayerMask();
                }
                else
                {
                    Document.ActiveLayer = detailMapsIDSet;
                    SolidColor color = new SolidColor();
                    // Only Brightness is set, from the detail map's value, and the color is read
                    // back as RGB for the fill layer, so that value is carried as the fill's
                    // color.
                    HSBColor hsbColor = new HSBColor();
                    hsbColor.Brightness = (double)detailMap.Value;
                    color.HSB = hsbColor;
                    detailMapLayer = Photoshop.Helpers.CreateFillLayer(Document, color.RGB.Red, color.RGB.Green, color.RGB.Blue, true);
                    // Named by the detail map's layer name, the name the lookup above uses, so the
                    // next call selects this layer instead of making another.
                    detailMapLayer.Name = detailMap.LayerName;
                }
            }
        }

        #endregion

        #endregion
    }
}
