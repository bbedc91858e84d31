/*
 * Four generators each rebuild one map of a master material document. Each exports a source map to
 * the temp export directory, renders it through a Substance archive with SbsWrapper at the
 * document's pixel size, and pastes the rendered image into a "Substance ..." layer of the target
 * group. Albedo feeds the albedo and normal generators, the normal map feeds height, and the
 * height map feeds ambient occlusion. Every method returns early when Photoshop is not connected
 * or doc is null, and stops before pasting when the export returns "" or the render yields
 * anything but exactly one file. The image travels through the clipboard, so the copy must come
 * before the master document is made active and pasted into.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using LORVIVIO.Interop.Adobe.Photoshop;
using LORVIVIO.Interop.Substance;



namespace LORVIVIO.Pipeline.PBR
{
    public static class Substance
    {

        /// <summary>
        /// The four amounts are sent as text to the archive inputs Light_Equalizer,
        /// Highlights_Cancel, Shadows_Cancel and Diffuse_2_Albedo; no range is checked here.
        /// </summary>
        public static void CreateAlbedoMap(IMasterMaterialDocument doc, float lightEqualizer, float highlightsCancel, float shadowsCancel, float diffuseToAlbedo)
        {
            if (!Photoshop.Application.IsConnected())
                return;

            if (doc == null)
                return;

            string artlayerName = "Substance Diffuse to Albedo";
            string tempFolder = Export.TempExportDirectory;

            // The previous Substance result is hidden and the Albedo group shown before exporting,
            // so the export reads the albedo without the layer this method rewrites; these
            // visibility changes stay even if a later step stops.
            Photoshop.Helpers.SetLayerVisibilityByPath(doc.Document, doc.LayerGroup.Albedo, artlayerName, false);
            Photoshop.Helpers.SetLayerGroupVisibilityByPath(doc.Document, doc.LayerGroup.Albedo, true);


            //Trim the document name since we don't want the _MM on exported textures
            TextureNamingConvention.Albedo.Transform(doc.Document.Name);

            ExportOptions options = new ExportOptions();
            options.Path = tempFolder;
            options.Name = doc.Document.Name;
            // ExportAlbedo writes into the temp folder under the document's name; an empty return
            // ends the method before any render.
            string albedoFilename = Export.ExportAlbedo(doc, options);


            if (albedoFilename != "")
            {

                //Get the Sbsar file from p4
                string sbsarFilename = LORVIVIO.Interop.Substance.Path.Archives + @"\Diffuse_to_Albedo.sbsar";
                // This is the only generator that syncs its archive; the others render whatever
                // copy is on disk under Path.Archives.
                LORVIVIO.SourceControl.Perforce.P4 p4 = new LORVIVIO.SourceControl.Perforce.P4();
                p4.Connect();
                p4.Run("sync", sbsarFilename);

                //Render using the sbsar and get the output			
                SbsWrapper wrapper = new SbsWrapper(sbsarFilename, "tif");
                // The output, input and parameter names must match identifiers inside the archive,
                // and the render asks for a tif at the document's size, with Width and Height cast
                // to int.
                wrapper.SetOutputName("diffuse_to_albedo");
                wrapper.SetInputImage("inputDiffuse", albedoFilename);
                wrapper.SetInputParameter("Light_Equalizer", lightEqualizer.ToString());
                wrapper.SetInputParameter("Highlights_Cancel", highlightsCancel.ToString());
                wrapper.SetInputParameter("Shadows_Cancel", shadowsCancel.ToString());
                wrapper.SetInputParameter("Diffuse_2_Albedo", diffuseToAlbedo.ToString());
                wrapper.SetOutputSize((int)doc.Document.Width, (int)doc.Document.Height);
                List<string> outputFilenames = wrapper.Render(tempFolder);

                // Any output count other than one skips the paste and leaves the layers as they
                // are.
                if (outputFilenames.Count == 1)
                {
                    string outputFilename = outputFilenames[0];
                    // Opening the render, copying all of it and closing it unsaved puts the pixels
                    // on the clipboard without leaving a second document open.
                    Document tempDoc = Photoshop.Application.Open(outputFilename);
                    tempDoc.Selection.SelectAll();
                    tempDoc.Selection.Copy();
                    tempDoc.Close(SaveOptions.DoNotSaveChanges);

                    // Opening the temporary document made it active, so the master document is
                    // switched back before the layers are found and the paste goes into it.
                    Photoshop.Application.ActiveDocument = doc.Document;
                    ArtLayer artlayer = Photoshop.Helpers.FindLayerByPath(doc.Document, doc.LayerGroup.Albedo + "/" + artlayerName);
                    LayerSet layerSet = Photoshop.Helpers.FindLayerGroupByPath(doc.Document, doc.LayerGroup.Albedo);

                    // When the Substance layer is missing it is created; if its group is also
                    // missing, the group is created at the document root and named by
                    // TextureNamingConvention.Albedo.
                    if (artlayer == null)
                    {
                        if (layerSet == null)
                        {
                            layerSet = doc.Document.LayerSets.Add();
                            layerSet.Name = TextureNamingConvention.Albedo.Name;
                        }

                        artlayer = layerSet.ArtLayers.Add();
                        artlayer.Name = artlayerName;
                    }

					// The view is switched to albedo, then the target layer is made active, shown
					// and emptied before the paste.
					doc.DisplayAlbedo();
                    doc.Document.ActiveLayer = artlayer;
                    artlayer.Visible = true;
                    artlayer.Clear();

                    // Paste returns the new pasted layer, which takes the same name as the emptied
                    // one.
                    ArtLayer substanceLayer = doc.Document.Paste(true);
                    substanceLayer.Name = artlayerName;
                }
            }
        }



        /// <summary>
        /// spreading is passed as text to the archive's spreading input.
        /// </summary>
        public static void CreateAmbientOcclusionMap(IMasterMaterialDocument doc, float spreading)
        {
            if (!Photoshop.Application.IsConnected())
                return;

            if (doc == null)
                return;


            string tempFolder = Export.TempExportDirectory;

            //Trim the document name since we don't want the _MM on exported textures
            TextureNamingConvention.Height.Transform(doc.Document.Name);

            ExportOptions options = new ExportOptions();
            options.Path = tempFolder;
            // ExportHeight exports the height map from the document alone, and an empty result
            // ends the method.
            string heightFilename = Export.ExportHeight(doc);

            if (heightFilename != "")
            {
                // Each archive is found under Path.Archives by a fixed file name.
                string sbsarFilename = LORVIVIO.Interop.Substance.Path.Archives + @"\Height_to_Ambient_Occlusion.sbsar";

                //Render using the sbsar and get the output			
                SbsWrapper wrapper = new SbsWrapper(sbsarFilename, "tif");
                wrapper.SetOutputName("height_to_ambient_occlusion");
                wrapper.SetInputImage("inputHeight", heightFilename);
                wrapper.SetInputParameter("spreading", spreading.ToString());
                wrapper.SetOutputSize((int)doc.Document.Width, (int)doc.Document.Height);
                List<string> outputFilenames = wrapper.Render(tempFolder);

                if (outputFilenames.Count == 1)
                {
                    string outputFilename = outputFilenames[0];
                    Document tempDoc = Photoshop.Application.Open(outputFilename);
                    tempDoc.Selection.SelectAll();
                    tempDoc.Selection.Copy();
                    tempDoc.Close(SaveOptions.DoNotSaveChanges);

                    Photoshop.Application.ActiveDocument = doc.Document;
                    // The layer and both groups are looked up first, so the nesting below creates
                    // only what is missing: Misc at the root, the AO group inside Misc, then the
                    // layer.
                    ArtLayer artlayer = Photoshop.Helpers.FindLayerByPath(doc.Document, doc.LayerGroup.AmbientOcclusion + "/Substance Ambient Occlusion");
					LayerSet aoGroup = Photoshop.Helpers.FindLayerGroupByPath(doc.Document, doc.LayerGroup.AmbientOcclusion);
                    LayerSet misc = Photoshop.Helpers.FindLayerGroupByPath(doc.Document, doc.LayerGroup.Miscellaneous);

                    if (artlayer == null)
                    {
                        if (aoGroup == null)
                        {
                            if (misc == null)
                            {
                                misc = doc.Document.LayerSets.Add();
                                misc.Name = "Misc";
                            }

                            misc.Visible = true;

                            aoGroup = misc.LayerSets.Add();
                            aoGroup.Name = TextureNamingConvention.AmbientOcclusion.Name;
                        }


                        artlayer = aoGroup.ArtLayers.Add();
                        artlayer.Name = "Substance Ambient Occlusion";
                    }

					// Misc is shown, and of its direct child groups only the one named by the
					// AmbientOcclusion convention stays visible, so the pasted result is what the
					// document displays.
					misc.Visible = true;

					foreach(LayerSet layerSet in misc.LayerSets)
					{
						if(layerSet.Name == TextureNamingConvention.AmbientOcclusion.Name)
							layerSet.Visible = true;
						else
							layerSet.Visible = false;
					}

                    doc.Document.ActiveLayer = artlayer;
                    // The target layer is activated and emptied before the paste, and the pasted
                    // layer is renamed to match it.
                    artlayer.Clear();

                    ArtLayer substanceLayer = doc.Document.Paste(true);
                    substanceLayer.Name = "Substance Ambient Occlusion";
                }
            }
        }



        /// <summary>
        /// A missing Misc or Height group is created, and the Substance Height layer in it.
        /// </summary>
        public static void CreateHeightMap(IMasterMaterialDocument doc)
        {
            if (!Photoshop.Application.IsConnected())
                return;

            if (doc == null)
                return;


            string tempFolder = Export.TempExportDirectory;

            //Trim the document name since we don't want the _MM on exported textures
            TextureNamingConvention.Normal.Transform(doc.Document.Name);

            ExportOptions options = new ExportOptions();
            options.Path = tempFolder;
            options.Name = doc.Document.Name;
            // The Normal group is exported to the temp folder under the document's name and
            // becomes the archive's inputNormal image.
            string normalFilename = Export.ExportNormal(doc, options);

            if (normalFilename != "")
            {
                string sbsarFilename = LORVIVIO.Interop.Substance.Path.Archives + @"\Normal_to_Height.sbsar";

                //Render using the sbsar and get the output			
                SbsWrapper wrapper = new SbsWrapper(sbsarFilename, "tif");
                wrapper.SetOutputName("normal_to_height");
                wrapper.SetInputImage("inputNormal", normalFilename);
                wrapper.SetOutputSize((int)doc.Document.Width, (int)doc.Document.Height);
                List<string> outputFilenames = wrapper.Render(tempFolder);

                if (outputFilenames.Count == 1)
                {
                    string outputFilename = outputFilenames[0];
                    Document tempDoc = Photoshop.Application.Open(outputFilename);
                    tempDoc.Selection.SelectAll();
                    tempDoc.Selection.Copy();
                    tempDoc.Close(SaveOptions.DoNotSaveChanges);

                    Photoshop.Application.ActiveDocument = doc.Document;
					LayerSet heightGroup = Photoshop.Helpers.FindLayerGroupByPath(doc.Document, doc.LayerGroup.Height, true);
                    ArtLayer artlayer = Photoshop.Helpers.FindLayerByPath(doc.Document, doc.LayerGroup.Height + "/Substance Height");
                    LayerSet misc = Photoshop.Helpers.FindLayerGroupByPath(doc.Document, doc.LayerGroup.Miscellaneous);

					// As in CreateAmbientOcclusionMap, Misc is shown and only its child group
					// named by the Height convention stays visible.
					misc.Visible = true;

					foreach(LayerSet layerSet in misc.LayerSets)
					{
						if(layerSet.Name == TextureNamingConvention.Height.Name)
							layerSet.Visible = true;
						else
							layerSet.Visible = false;
					}

                    doc.Document.ActiveLayer = artlayer;
                    artlayer.Clear();

                    ArtLayer substanceLayer = doc.Document.Paste(true);
                    substanceLayer.Name = "Substance Height";
                }
            } // if we've got a normal file
        }



        public static void CreateNormalMap(IMasterMaterialDocument doc, float intensity)
        {
            if (!Photoshop.Application.IsConnected())
                return;

            if (doc == null)
                return;


            string tempFolder = Export.TempExportDirectory;

            ExportOptions options = new ExportOptions();
            options.Path = tempFolder;
            // The export name comes from the Albedo naming convention applied to the document
            // name, and the Albedo group is exported by its path through ExportLayerGroup rather
            // than through ExportAlbedo.
            string albedoName = TextureNamingConvention.Albedo.Transform(doc.Document.Name);
            string albedoFilename = Export.ExportLayerGroup(doc.Document, options, doc.LayerGroup.Albedo, albedoName);

            if (albedoFilename != "")
            {

                string sbsarFilename = LORVIVIO.Interop.Substance.Path.Archives + @"\Albedo_to_Normal.sbsar";

                //Render using the sbsar and get the output			
                SbsWrapper wrapper = new SbsWrapper(sbsarFilename, "tif");
                wrapper.SetOutputName("albedo_to_normal");
                wrapper.SetInputImage("inputAlbedo", albedoFilename);
                // intensity reaches the archive as text; the result is a normal map at the
                // document's size.
                wrapper.SetInputParameter("intensity", intensity.ToString());
                wrapper.SetOutputSize((int)doc.Document.Width, (int)doc.Document.Height);
                List<string> outputFilenames = wrapper.Render(tempFolder);

                if (outputFilenames.Count == 1)
                {
                    string outputFilename = outputFilenames[0];
                    Document tempDoc = Photoshop.Application.Open(outputFilename);
                    tempDoc.Selection.SelectAll();
                    tempDoc.Selection.Copy();
                    tempDoc.Close(SaveOptions.DoNotSaveChanges);

                    Photoshop.Application.ActiveDocument = doc.Document;
                    // As in CreateHeightMap, a missing Misc or Normal group is created, and the
                    // Substance Normal layer in it.
					LayerSet normalGroup = Photoshop.Helpers.FindLayerGroupByPath(doc.Document, doc.LayerGroup.Normal, true);
                    ArtLayer artlayer = Photoshop.Helpers.FindLayerByPath(doc.Document, doc.LayerGroup.Normal + "/Substance Normal");
                    LayerSet misc = Photoshop.Helpers.FindLayerGroupByPath(doc.Document, doc.LayerGroup.Miscellaneous);

					misc.Visible = true;

					// After this loop only the Misc child group named by the Normal convention is
					// visible.
					foreach(LayerSet layerSet in misc.LayerSets)
					{
						if(layerSet.Name == TextureNamingConvention.Normal.Name)
							layerSet.Visible = true;
						else
							layerSet.Visible = false;
					}

                    doc.Document.ActiveLayer = artlayer;
                    artlayer.Clear();

                    ArtLayer substanceLayer = doc.Document.Paste(true);
                    substanceLayer.Name = "Substance Normal";
                }
            }
        }
    }

}
