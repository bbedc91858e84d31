using System.Collections.Generic;

namespace LORVIVIO.Interop.Adobe.Photoshop
{

    /// <summary>
    /// Helper functions for using Photoshop.
    /// </summary>
    public sealed class Helpers
    {
        #region Variables
        /// <summary>
        /// Photoshop application object.
        /// </summary>
        private Application m_app;
        #endregion

        #region Constructors/Destructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="application">Photoshop application interop object</param>
        public Helpers(Application application)
        {
            m_app = application;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Constructs a layer path from the given items.
        /// </summary>
        /// <param name="items">List of items to create path</param>
        public string ConstructLayerPath(params string[] items)
        {
            // Items are joined with '/' and the trailing separator is trimmed, so ("A", "B", "C")
            // gives "A/B/C". No items give an empty string, and an item that already ends in '/'
            // loses that slash as well.
            string path = "";
            foreach (string item in items)
            {
                path = path + string.Format("{0}/", item);
            }
            path = path.TrimEnd('/');
            return path;
        }

        /// <summary>
        /// Loads the named color settings file
        /// </summary>
        /// <param name="colorSettingsFilename">Color settings file to load</param>
        public void LoadColorSettings(string colorSettingsFilename)
        {
            // This builds an action-manager "set" on the application's colorSettings property. The
            // file path goes in under the "Usng" key, and no dialogs are shown.
            int classID = m_app.CharIDToTypeID("setd");
            ActionDescriptor descriptor = new ActionDescriptor();
            int keyID = m_app.CharIDToTypeID("null");
            ActionReference reference = new ActionReference();
            int typeID = m_app.CharIDToTypeID("Prpr");
            int colorSettingsID = m_app.StringIDToTypeID("colorSettings");
            reference.PutProperty(typeID, colorSettingsID);
            int cappid = m_app.CharIDToTypeID("capp");
            int ordnid = m_app.CharIDToTypeID("Ordn");
            int trgtid = m_app.CharIDToTypeID("Trgt");
            reference.PutEnumerated(cappid, ordnid, trgtid);
            descriptor.PutReference(keyID, reference);
            int toKeyID = m_app.CharIDToTypeID("T   ");
            ActionDescriptor colorSettingsDescriptor = new ActionDescriptor();
            int usingKeyID = m_app.CharIDToTypeID("Usng");
            colorSettingsDescriptor.PutPath(usingKeyID, colorSettingsFilename);
            descriptor.PutObject(toKeyID, colorSettingsID, colorSettingsDescriptor);
            m_app.ExecuteAction(classID, descriptor, DialogModes.DisplayNoDialogs);
        }


        /// <summary>
        /// Finds a layer given a path seperated by / for any subgroups. 
        /// </summary>
        /// <param name="doc">Document to search</param>
        /// <param name="path">Path to search including any identifers for group layer sets</param>
        /// <param name="createLayer">Optional. If layer does not exist, create a layer with the specified name. Default is TRUE</param>
        /// <returns>An Adobe Photoshop ArtLayer corresponding to the specified path. Returns null if layer does not exist</returns>
        public ArtLayer FindLayerByPath(Document doc, string path, bool createLayer = true)
        {
            if (m_app.IsConnected())
            {
                // The last segment is the layer name and everything before it is the group path.
                // For "A/B/Layer" the group path is "A/B" and the layer name is "Layer".
                string[] items = path.Split('/');
                string childLayerName = items[items.Length - 1];
                string pathToLayerGroup = "";
                for (int i = 0; i < items.Length - 1; i++)
                {
                    pathToLayerGroup = pathToLayerGroup + items[i] + "/";
                }
                // A path with no '/' leaves the group path empty: the layer is at the document root.
                string fullPathToLayerGroup = pathToLayerGroup.TrimEnd('/');
                // Groups are searched with creation turned off, so a missing group along the path
                // gives null even when createLayer is true.
                ArtLayers foundLayers = items.Length == 1 ? doc.ArtLayers : FindLayerGroupByPath(doc, fullPathToLayerGroup, false)?.ArtLayers;
                if (foundLayers != null)
                {
                    //we've found the layergroup, now look for the layer
                    foreach (ArtLayer layer in foundLayers)
                    {

                        // Only the first layer whose name matches is returned. Duplicate names
                        // further down the group are never reached.
                        if (layer.Name == childLayerName)
                        {
                            return layer;
                        }
                    }
                    //we didn't find the layer - if specified, create the layer and return it.
                    if (createLayer)
                    {
                        // The new layer is added to the found group and only then renamed, so it
                        // briefly carries the editor's default name.
                        ArtLayer newLayer = foundLayers.Add();
                        newLayer.Name = childLayerName;
                        return newLayer;
                    }
                }
            }
            // Null is returned both when the editor is not connected and when the group or layer
            // is missing and nothing was created.
            return null;
        }

        /// <summary>
        /// Finds a layergroup given a path seperated by '/' for any subgroups.
        /// Can also create the layer group if the layer groups do not exist on the path.
        /// </summary>
        /// <param name="doc">Current photoshop document</param>
        /// <param name="path">Path to search seperated by '/' for any subgroups</param>
        /// <param name="create">Optional. Should the last layer group name be created if it does not exist? Default is false</param>
        /// <param name="currentLayerSet">Optional. Layer set to search in. (Will specify the whole document if unspecified).</param>
        public LayerSet FindLayerGroupByPath(Document doc, string path, bool create = false, LayerSet currentLayerSet = null)
        {
            // The first segment is matched at this level and the rest is handled by recursion. For
            // "A/B/C", "A" is looked up here and "B/C" is passed on with A as the set to search.
            string[] items = path.Split('/');
            string layerGroupName = items[0];
            LayerSets layerSets = null;
            if (currentLayerSet == null)
            {
                layerSets = doc.LayerSets;
            }
            else
            {
                layerSets = currentLayerSet.LayerSets;
            }
            LayerSet foundLayerSet = null;
            foreach (LayerSet set in layerSets)
            {
                // Only the first group with a matching name is used. Groups are matched by exact,
                // case-sensitive name.
                if (set.Name == layerGroupName)
                {
                    foundLayerSet = set;
                    break;
                }
            }

            if (foundLayerSet == null)
            {
                if (create)
                {
                    // When create is set, only the current segment is added here. Deeper segments
                    // are then resolved by the recursive call, so each missing group on the path
                    // gets created.
                    foundLayerSet = layerSets.Add();
                    foundLayerSet.Name = layerGroupName;

                }
            }

            if (foundLayerSet != null)
            {
                if (items.Length > 1)
                {
                    string pathToLayerGroup = "";
                    for (int i = 1; i < items.Length; i++)
                    {
                        pathToLayerGroup = pathToLayerGroup + items[i] + "/";
                    }
                    string remainingPath = pathToLayerGroup.TrimEnd('/');
                    // The remaining segments are joined back together and resolved inside the
                    // found group, which carries the create flag down to every level.
                    return FindLayerGroupByPath(doc, remainingPath, create, foundLayerSet);
                }
            }

            // When a segment is missing and create is false, null is returned no matter how many
            // segments remain.
            return foundLayerSet;
        }

        /// <summary>
        /// Blocks the Photoshop GUI from repainting itself. 
        /// Use this function at the start of long running scripts to reduce GUI flicker and speed-up refreshing.
        /// </summary>
        public void BlockRefresh()
        {
            if (m_app.IsConnected())
            {
                // This sets the application's playback options to the "accelerated" performance
                // mode.
                int classID = m_app.CharIDToTypeID("setd");
                ActionDescriptor descriptor = new ActionDescriptor();
                int keyID = m_app.CharIDToTypeID("null");
                ActionReference reference = new ActionReference();
                int typeID = m_app.CharIDToTypeID("Prpr");
                int propID = m_app.CharIDToTypeID("PbkO");
                reference.PutProperty(typeID, propID);
                int cappid = m_app.CharIDToTypeID("capp");
                int ordnid = m_app.CharIDToTypeID("Ordn");
                int trgtid = m_app.CharIDToTypeID("Trgt");
                reference.PutEnumerated(cappid, ordnid, trgtid);
                descriptor.PutReference(keyID, reference);
                int toKeyID = m_app.CharIDToTypeID("T   ");
                ActionDescriptor playbackOptionsDescriptor = new ActionDescriptor();
                int performanceID = m_app.StringIDToTypeID("performance");
                int acceleratedID = m_app.StringIDToTypeID("accelerated");
                playbackOptionsDescriptor.PutEnumerated(performanceID, performanceID, acceleratedID);
                descriptor.PutObject(toKeyID, propID, playbackOptionsDescriptor);
                m_app.ExecuteAction(classID, descriptor, DialogModes.DisplayNoDialogs);
            }
        }

        /// <summary>
        /// Creates a fill layer in Photoshop
        /// </summary>
        /// <param name="doc">Photoshop document to create the fill layer in</param>
        /// <param name="r">The red component</param>
        /// <param name="g">The green component</param>
        /// <param name="b">The blue component</param>
        /// <param name="invertMask">Flag telling us whether we should invert the mask or not</param>
        /// <returns>The created layer</returns>
        public ArtLayer CreateFillLayer(Document doc, double r, double g, double b, bool invertMask = true)
        {
            if (m_app.IsConnected())
            {
                //Create the fill layer
                int classID = m_app.CharIDToTypeID("Mk  ");
                ActionDescriptor fillLayerDescriptor = new ActionDescriptor();
                int keyID = m_app.CharIDToTypeID("null");
                ActionReference reference = new ActionReference();
                int contentLayerID = m_app.StringIDToTypeID("contentLayer");
                reference.PutClass(contentLayerID);
                fillLayerDescriptor.PutReference(keyID, reference);
                int usingID = m_app.CharIDToTypeID("Usng");
                ActionDescriptor usingSettingsDescriptor = new ActionDescriptor();
                int typeID = m_app.CharIDToTypeID("Type");
                ActionDescriptor typeDescriptor = new ActionDescriptor();
                int clrId = m_app.CharIDToTypeID("Clr ");
                ActionDescriptor colorDescriptor = new ActionDescriptor();
                int rdId = m_app.CharIDToTypeID("Rd  ");
                colorDescriptor.PutDouble(rdId, r);
                int grnId = m_app.CharIDToTypeID("Grn ");
                colorDescriptor.PutDouble(grnId, g);
                int blId = m_app.CharIDToTypeID("Bl  ");
                colorDescriptor.PutDouble(blId, b);
                int rgbcId = m_app.CharIDToTypeID("RGBC");
                typeDescriptor.PutObject(clrId, rgbcId, colorDescriptor);
                int solidColorID = m_app.StringIDToTypeID("solidColorLayer");
                usingSettingsDescriptor.PutObject(typeID, solidColorID, typeDescriptor);
                fillLayerDescriptor.PutObject(usingID, contentLayerID, usingSettingsDescriptor);
                m_app.ExecuteAction(classID, fillLayerDescriptor, DialogModes.DisplayNoDialogs);

                //Hide the resulting selection
                int selectID = m_app.CharIDToTypeID("slct");
                ActionDescriptor selectMaskDescriptor = new ActionDescriptor();
                ActionReference maskReference = new ActionReference();
                int chnlId = m_app.CharIDToTypeID("Chnl");
                int mskId = m_app.CharIDToTypeID("Msk ");
                maskReference.PutEnumerated(chnlId, chnlId, mskId);
                selectMaskDescriptor.PutReference(keyID, maskReference);
                int mkvsId = m_app.CharIDToTypeID("MkVs");
                selectMaskDescriptor.PutBoolean(mkvsId, false);
                m_app.ExecuteAction(selectID, selectMaskDescriptor, DialogModes.DisplayNoDialogs);

                //Invert the layer mask
                if (invertMask)
                {
                    ((dynamic)m_app.ComObject).ActiveDocument.ActiveLayer.Invert();
                }
                // The result is whatever layer is active after the actions run, which the steps
                // above arrange to be the new fill layer.
                return (ArtLayer)m_app.ActiveDocument.ActiveLayer;
            }
            return null;
        }

        /// <summary>
        /// Sets the color of the outline in layers panel
        /// </summary>
        /// <param name="uiColor">Enum indicating which color to use</param>
        public void SetLayerUIColor(LayerUIColor uiColor)
        {
            int classID = m_app.CharIDToTypeID("setd");
            ActionDescriptor descriptor = new ActionDescriptor();
            int keyID = m_app.CharIDToTypeID("null");
            ActionReference reference = new ActionReference();
            int layerClassID = m_app.CharIDToTypeID("Lyr ");
            int enumType = m_app.CharIDToTypeID("Ordn");
            int enumValue = m_app.CharIDToTypeID("Trgt");
            reference.PutEnumerated(layerClassID, enumType, enumValue);
            descriptor.PutReference(keyID, reference);
            int toKeyID = m_app.CharIDToTypeID("T   ");
            ActionDescriptor uiColorDescriptor = new ActionDescriptor();
            int colorKeyID = m_app.CharIDToTypeID("Clr ");
            // Any LayerUIColor value not covered by the switch falls back to "None", which clears
            // the panel colour.
            string colorCharID = "None";

            switch (uiColor)
            {
                case LayerUIColor.NoColor:
                    colorCharID = "None";
                    break;
                case LayerUIColor.Red:
                    colorCharID = "Rd  ";
                    break;
                case LayerUIColor.Orange:
                    colorCharID = "Orng";
                    break;
                case LayerUIColor.Yellow:
                    colorCharID = "Ylw ";
                    break;
                case LayerUIColor.Green:
                    colorCharID = "Grn ";
                    break;
                case LayerUIColor.Blue:
                    colorCharID = "Bl  ";
                    break;
                case LayerUIColor.Violet:
                    colorCharID = "Vlt ";
                    break;
                case LayerUIColor.Gray:
                    colorCharID = "Gry ";
                    break;
            }

            // The character IDs are four characters long and padded with spaces, so "Rd  " must
            // keep its two trailing spaces.
            int colorValueID = m_app.CharIDToTypeID(colorCharID);
            uiColorDescriptor.PutEnumerated(colorKeyID, colorKeyID, colorValueID);
            descriptor.PutObject(toKeyID, layerClassID, uiColorDescriptor);
            m_app.ExecuteAction(classID, descriptor, DialogModes.DisplayNoDialogs);

        }

        /// <summary>
        /// Remove any layer masks on the current layer
        /// </summary>
        public void DeleteLayerMask()
        {
            if (m_app.IsConnected())
            {
                // This deletes the target channel of the active layer, which here is meant to be
                // its mask.
                int classID = m_app.CharIDToTypeID("Dlt ");
                ActionDescriptor descriptor = new ActionDescriptor();
                int keyID = m_app.CharIDToTypeID("null");
                ActionReference reference = new ActionReference();
                int typeID = m_app.CharIDToTypeID("Chnl");
                int enumType = m_app.CharIDToTypeID("Ordn");
                int enumValue = m_app.CharIDToTypeID("Trgt");
                reference.PutEnumerated(typeID, enumType, enumValue);
                descriptor.PutReference(keyID, reference);
                m_app.ExecuteAction(classID, descriptor, DialogModes.DisplayNoDialogs);
            }
        }

        /// <summary>
        /// Create a layer mask on the current layer
        /// </summary>
        /// <param name="maskType">Type of mask to be created</param>
        public void CreateLayerMask(LayerMaskType maskType)
        {
            if (m_app.IsConnected())
            {
                int classID = m_app.CharIDToTypeID("Mk  ");
                ActionDescriptor descriptor = new ActionDescriptor();
                int keyID = m_app.CharIDToTypeID("Nw  ");
                int channelID = m_app.CharIDToTypeID("Chnl");
                descriptor.PutClass(keyID, channelID);
                int atKeyID = m_app.CharIDToTypeID("At  ");
                ActionReference reference = new ActionReference();
                int maskID = m_app.CharIDToTypeID("Msk ");
                reference.PutEnumerated(channelID, channelID, maskID);
                descriptor.PutReference(atKeyID, reference);
                int usingKeyID = m_app.CharIDToTypeID("Usng");
                int userMaskID = m_app.CharIDToTypeID("UsrM");
                // "HdAl" is the default, so a LayerMaskType value not matched below creates a
                // hide-all mask.
                string enumStr = "HdAl";

                if (maskType == LayerMaskType.RevealAll)
                {
                    enumStr = "RvlA";
                }
                else if (maskType == LayerMaskType.RevealSelection)
                {
                    enumStr = "RvlS";
                }
                else if (maskType == LayerMaskType.HideAll)
                {
                    enumStr = "HdAl";
                }
                else if (maskType == LayerMaskType.HideSelection)
                {
                    enumStr = "HdSl";
                }


                int maskTypeID = m_app.CharIDToTypeID(enumStr);
                descriptor.PutEnumerated(usingKeyID, userMaskID, maskTypeID);
                m_app.ExecuteAction(classID, descriptor, DialogModes.DisplayNoDialogs);
            }
        }

        /// <summary>
        /// Selects the layer mask for the active document.
        /// </summary>
        public void SelectLayerMask()
        {
            if (m_app.IsConnected())
            {
                int classID = m_app.CharIDToTypeID("slct");
                ActionDescriptor descriptor = new ActionDescriptor();
                int keyID = m_app.CharIDToTypeID("null");
                ActionReference reference = new ActionReference();
                int channelID = m_app.CharIDToTypeID("Chnl");
                int maskID = m_app.CharIDToTypeID("Msk ");
                reference.PutEnumerated(channelID, channelID, maskID);
                descriptor.PutReference(keyID, reference);
                int mkvsId = m_app.CharIDToTypeID("MkVs");
                descriptor.PutBoolean(mkvsId, false);
                m_app.ExecuteAction(classID, descriptor, DialogModes.DisplayNoDialogs);
            }
        }

        /// <summary>
        /// Creates a clipping mask on current active layer
        /// </summary>
        public void CreateClippingMask()
        {
            if (m_app.IsConnected())
            {
                int classID = m_app.CharIDToTypeID("GrpL");
                ActionDescriptor descriptor = new ActionDescriptor();
                int keyID = m_app.CharIDToTypeID("null");
                ActionReference reference = new ActionReference();
                int typeID = m_app.CharIDToTypeID("Lyr ");
                int enumType = m_app.CharIDToTypeID("Ordn");
                int enumValue = m_app.CharIDToTypeID("Trgt");
                reference.PutEnumerated(typeID, enumType, enumValue);
                descriptor.PutReference(keyID, reference);
                m_app.ExecuteAction(classID, descriptor, DialogModes.DisplayNoDialogs);
            }
        }

        /// <summary>
        /// Create a selection from the current active layer mask
        /// </summary>
        public void CreateSelectionFromLayerMask()
        {
            if (m_app.IsConnected())
            {
                // The selection ("fsel") is set from the target channel of the active layer, which
                // is expected to be a mask.
                int classID = m_app.CharIDToTypeID("setd");
                ActionDescriptor descriptor = new ActionDescriptor();
                int keyID = m_app.CharIDToTypeID("null");
                ActionReference reference = new ActionReference();
                int channelID = m_app.CharIDToTypeID("Chnl");
                int selectionID = m_app.CharIDToTypeID("fsel");
                reference.PutProperty(channelID, selectionID);
                descriptor.PutReference(keyID, reference);
                int toKeyID = m_app.CharIDToTypeID("T   ");
                ActionReference targetReference = new ActionReference();
                int enumType = m_app.CharIDToTypeID("Ordn");
                int enumValue = m_app.CharIDToTypeID("Trgt");
                targetReference.PutEnumerated(channelID, enumType, enumValue);
                descriptor.PutReference(toKeyID, targetReference);
                m_app.ExecuteAction(classID, descriptor, DialogModes.DisplayNoDialogs);
            }
        }

        /// <summary>
        /// Gets the color of the given fill layer.
        /// </summary>
        /// <param name="layer">Fill layer to get the color of.</param>
        /// <returns>A solid color with RGB Value for the color.</returns>
        public SolidColor GetFillLayerColor(ArtLayer layer)
        {
            if (m_app.IsConnected())
            {
                //Get the Fill Layer's color value
                m_app.ActiveDocument.ActiveLayer = layer;
                ActionReference reference = new ActionReference();
                reference.PutEnumerated(m_app.CharIDToTypeID("Lyr "), m_app.CharIDToTypeID("Ordn"), m_app.CharIDToTypeID("Trgt"));
                ActionDescriptor layerDescriptor = m_app.ExecuteActionGet(reference);
                ActionList adjustments = layerDescriptor.GetList(m_app.StringIDToTypeID("adjustment"));
                // The colour is read from the first adjustment entry. Its first three keys are
                // taken as red, green and blue in that order.
                ActionDescriptor colorDescriptor = adjustments.GetObjectValue(0).GetObjectValue(m_app.StringIDToTypeID("color"));
                double redValue = colorDescriptor.GetUnitDoubleValue(colorDescriptor.GetKey(0));
                double greenValue = colorDescriptor.GetUnitDoubleValue(colorDescriptor.GetKey(1));
                double blueValue = colorDescriptor.GetUnitDoubleValue(colorDescriptor.GetKey(2));
                SolidColor color = new SolidColor();
                color.RGB.Red = redValue;
                color.RGB.Green = greenValue;
                color.RGB.Blue = blueValue;
                return color;
            }
            return null;
        }

        /// <summary>
        /// Sets the color value of the specified fill layer.
        /// </summary>
        /// <param name="layer">Photoshop fill layer</param>
        /// <param name="r">The red component of the new color</param>
        /// <param name="g">The green component of the new color</param>
        /// <param name="b">The blue component of the new color</param>
        public void SetFillLayerColor(ArtLayer layer, double r, double g, double b)
        {
            if (m_app.IsConnected())
            {
                // This replaces the active layer of the document, so the selection a caller had
                // before is not restored.
                m_app.ActiveDocument.ActiveLayer = layer;
                int classID = m_app.CharIDToTypeID("setd");
                ActionDescriptor descriptor = new ActionDescriptor();
                int keyID = m_app.CharIDToTypeID("null");
                ActionReference reference = new ActionReference();
                int contentLayerID = m_app.StringIDToTypeID("contentLayer");
                int enumType = m_app.CharIDToTypeID("Ordn");
                int enumValue = m_app.CharIDToTypeID("Trgt");
                reference.PutEnumerated(contentLayerID, enumType, enumValue);
                descriptor.PutReference(keyID, reference);
                int toKeyID = m_app.CharIDToTypeID("T   ");
                ActionDescriptor contentLayerDescriptor = new ActionDescriptor();
                int clrKeyID = m_app.CharIDToTypeID("Clr ");
                ActionDescriptor colorDesc = new ActionDescriptor();
                int rdId = m_app.CharIDToTypeID("Rd  ");
                colorDesc.PutDouble(rdId, r);
                int grnId = m_app.CharIDToTypeID("Grn ");
                colorDesc.PutDouble(grnId, g);
                int blId = m_app.CharIDToTypeID("Bl  ");
                colorDesc.PutDouble(blId, b);
                int rgbcId = m_app.CharIDToTypeID("RGBC");
                contentLayerDescriptor.PutObject(clrKeyID, rgbcId, colorDesc);
                int solidColorID = m_app.StringIDToTypeID("solidColorLayer");
                descriptor.PutObject(toKeyID, solidColorID, contentLayerDescriptor);
                m_app.ExecuteAction(classID, descriptor, DialogModes.DisplayNoDialogs);
            }
        }

        /// <summary>
        /// Sets the color value of the specified fill layer.
        /// </summary>
        /// <param name="layer">Photoshop fill layer</param>
        /// <param name="color">Color to set the fill layer to</param>
        public void SetFillLayerColor(ArtLayer layer, System.Drawing.Color color)
        {
            // System.Drawing bytes run from 0 to 255 and are passed on as doubles, so Color.Red
            // gives 255, 0, 0.
            SetFillLayerColor(layer, color.R, color.G, color.B);
        }

        /// <summary>
        /// Set which channels are active for the specified document.
        /// </summary>
        /// <param name="doc">Document to set the active channels of</param>
        /// <param name="red">Should the red channel be active</param>
        /// <param name="green">Should the green channel be active</param>
        /// <param name="blue">Should the blue channel be active</param>
        /// <param name="alpha">Should the alpha channel be active</param>
        public void SetActiveChannels(Document doc, bool red = true, bool green = true, bool blue = true, bool alpha = true)
        {
            if (m_app.IsConnected())
            {
                List<object> activeChannels = new List<object>();
                // Channels are matched on a lowercase substring of their name. A channel whose
                // name holds more than one of the words is added once for each word that matches
                // and is enabled.
                foreach (Channel c in doc.Channels)
                {
                    //this is a bit ugly - but the order of channels returned by photoshop - and no way to get the channel index necessitates the name search
                    //e.g. RrGgBb
                    if (c.Name.ToLower().Contains("red"))
                    {
                        if (red)
                        {
                            activeChannels.Add(c.ComObject);
                        }
                    }
                    if (c.Name.ToLower().Contains("green"))
                    {
                        if (green)
                        {
                            activeChannels.Add(c.ComObject);
                        }
                    }
                    if (c.Name.ToLower().Contains("blue"))
                    {
                        if (blue)
                        {
                            activeChannels.Add(c.ComObject);
                        }
                    }
                    if (c.Name.ToLower().Contains("alpha"))
                    {
                        if (alpha)
                        {
                            activeChannels.Add(c.ComObject);
                        }
                    }
                }
                // Channels that are not listed here end up inactive, so passing false for every
                // flag assigns an empty set.
                doc.ActiveChannels = activeChannels.ToArray();
            }
        }

        /// <summary>
        /// Gets the active path for the specified document.
        /// </summary>
        /// <param name="doc">The document to get the active path from.</param>
        /// <returns>The current active path item.</returns>
        public PathItem GetActivePath(Document doc)
        {
            if (m_app.IsConnected())
            {
                PathItem pathItem = null;
                try
                {
                    ActionReference reference = new ActionReference();
                    reference.PutEnumerated(m_app.CharIDToTypeID("Dcmn"), m_app.CharIDToTypeID("Ordn"), m_app.CharIDToTypeID("Trgt"));
                    ActionDescriptor context = m_app.ExecuteActionGet(reference);
                    // TrgP is the index of the target path, and -1 means no path is targeted.
                    int idx = context.GetInteger(m_app.CharIDToTypeID("TrgP"));
                    if (idx != -1)
                    {
                        pathItem = doc.PathItems[idx];
                    }
                }
                catch
                {
                }
                return pathItem;
            }
            return null;
        }

        /// <summary>
        /// Selects all areas of the active layer that match the current color.
        /// </summary>
        /// <param name="doc">The document to perform the selection in.</param>
        /// <param name="color">The color to use for thresholding.</param>
        /// <param name="fuzziness">Color threshold fuzziness</param>
        public void SelectByColor(Document doc, SolidColor color, int fuzziness = 0)
        {
            if (m_app.IsConnected())
            {
                // The foreground colour is saved here and set to white for the colour-range
                // action, then put back afterwards.
                SolidColor foregroundColor = m_app.ForegroundColor;
                SolidColor white = new SolidColor();
                white.RGB.Red = 255;
                white.RGB.Green = 255;
                white.RGB.Blue = 255;
                m_app.ForegroundColor = white;

                ActionDescriptor colorRangeDescriptor = new ActionDescriptor();
                colorRangeDescriptor.PutInteger(m_app.CharIDToTypeID("Fzns"), fuzziness);
                ActionDescriptor colorDescriptor = new ActionDescriptor();
                colorDescriptor.PutDouble(m_app.CharIDToTypeID("Rd  "), color.RGB.Red);
                colorDescriptor.PutDouble(m_app.CharIDToTypeID("Grn "), color.RGB.Green);
                colorDescriptor.PutDouble(m_app.CharIDToTypeID("Bl  "), color.RGB.Blue);
                // The minimum and maximum are the same colour, so the selection is that exact
                // colour widened only by the fuzziness.
                colorRangeDescriptor.PutObject(m_app.CharIDToTypeID("Mnm "), m_app.CharIDToTypeID("RGBC"), colorDescriptor);
                colorRangeDescriptor.PutObject(m_app.CharIDToTypeID("Mxm "), m_app.CharIDToTypeID("RGBC"), colorDescriptor);
                colorRangeDescriptor.PutInteger(m_app.StringIDToTypeID("colorModel"), 0);
                m_app.ExecuteAction(m_app.CharIDToTypeID("ClrR"), colorRangeDescriptor, DialogModes.DisplayNoDialogs);
                // If ExecuteAction throws, this line is never reached and the foreground colour
                // stays white.
                m_app.ForegroundColor = foregroundColor;
            }
        }

        /// <summary>
        /// Toggles the specified layer's visibility by path.
        /// </summary>
        /// <param name="doc">Document to toggle the visibility of</param>
        /// <param name="layerGroupPath">Path to the layer group to toggle the visibility on by name</param>
        /// <param name="layerName">The name of the layer inside the specified layer group to toggle the visibility of</param>
        /// <param name="visibility">The visibility state to set the layer to</param>
        /// <param name="currentLayerSet">Optional. Layer set to search in. (Will specify the whole document if unspecified).</param>
        public void SetLayerVisibilityByPath(Document doc, string layerGroupPath, string layerName, bool visibility, LayerSet currentLayerSet = null)
        {
            string[] items = layerGroupPath.Split('/');
            LayerSets layerSets = null;
            if (currentLayerSet == null)
            {
                layerSets = doc.LayerSets;
            }
            else
            {
                layerSets = currentLayerSet.LayerSets;
            }
            LayerSet foundLayerSet = null;
            foreach (LayerSet set in layerSets)
            {
                // Every group at this level is hidden first. Only the group named by the first
                // segment is then shown again, with the requested visibility.
                set.Visible = false;

                if (set.Name == items[0])
                {
                    set.Visible = visibility;
                    foundLayerSet = set;
                    foreach (ArtLayer layer in set.ArtLayers)
                    {
                        // Layers with this name are searched only in the last group of the path;
                        // the recursion below reaches it.
                        if (items.Length == 1 && layer.Name == layerName)
                        {
                            layer.Visible = visibility;
                        }
                    }
                }
            }

            if (foundLayerSet != null)
            {
                if (items.Length > 1)
                {
                    string pathToLayerGroup = "";
                    for (int i = 1; i < items.Length; i++)
                    {
                        pathToLayerGroup = pathToLayerGroup + items[i] + "/";
                    }
                    string remainingPath = pathToLayerGroup.TrimEnd('/');
                    // The deeper segments hide their sibling groups at each level in the same way.
                    SetLayerVisibilityByPath(doc, remainingPath, layerName, visibility, foundLayerSet);
                }
            }
        }

        /// <summary>
        /// Toggles the specified layer's visibility by path.
        /// </summary>
        /// <param name="doc">Document to toggle the visibility of</param>
        /// <param name="layerGroupPath">Path to the layer group to toggle the visibility via name</param>
        /// <param name="visibility">The visibility state to set the layer to</param>
        /// <param name="currentLayerSet">Optional. Layer set to search in. (Will specify the whole document if unspecified).</param>
        public void SetLayerGroupVisibilityByPath(Document doc, string layerGroupPath, bool visibility, LayerSet currentLayerSet = null)
        {
            string[] items = layerGroupPath.Split('/');
            LayerSets layerSets = null;
            if (currentLayerSet == null)
            {
                layerSets = doc.LayerSets;
            }
            else
            {
                layerSets = currentLayerSet.LayerSets;
            }
            LayerSet foundLayerSet = null;
            foreach (LayerSet set in layerSets)
            {
                // Every sibling group is hidden, and only the matching one gets the requested
                // visibility. If several share the name, the last match is the one recursed into.
                set.Visible = false;

                if (set.Name == items[0])
                {
                    set.Visible = visibility;
                    foundLayerSet = set;
                }
            }

            if (foundLayerSet != null)
            {
                if (items.Length > 1)
                {
                    string pathToLayerGroup = "";
                    for (int i = 1; i < items.Length; i++)
                    {
                        pathToLayerGroup = pathToLayerGroup + items[i] + "/";
                    }
                    string remainingPath = pathToLayerGroup.TrimEnd('/');
                    SetLayerGroupVisibilityByPath(doc, remainingPath, visibility, foundLayerSet);
                }
            }
        }

        #endregion

    }

}
