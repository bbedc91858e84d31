/*
 * Checks the files written by exporting a saved master material document. It covers their names
 * and folder, the packed channel values read back as pixels, resizing to the export size, and the
 * DDS files a live update adds. It also covers the cases where export returns null and writes
 * nothing.
 */
using System.IO;
using System.Linq;
using LORVIVIO.Interop.Adobe.Photoshop;
using LORVIVIO.Pipeline.PBR;
using LORVIVIO.Pipeline.PBR.Documents;
using Xunit;

namespace PhotoshopPBR.Tests
{
    /// <summary>
    /// The export of a saved document: the step Export.DoExport runs on each document's duplicate.
    /// </summary>
    public class ExportTests
    {
        public ExportTests()
        {
            Pipeline.Load();
        }

        private static string[] Export(IMasterMaterialDocument doc, ExportOptions options)
        {
            // The export acts on a copy. The copy is closed afterwards and the original is made
            // active again, so later steps in the test act on the original.
            IMasterMaterialDocument copy = MasterMaterialDocumentFactory.FromPhotoshopDocument(doc.Document.Duplicate("___EXPORTING___"));
            string[] exported = copy.Export(options);
            copy.Document.Close();
            Photoshop.Application.ActiveDocument = doc.Document;
            return exported;
        }

        private static ExportOptions Quiet(IMasterMaterialDocument doc)
        {
            // Starts with Quiet on and LiveUpdate and SaveBackup off; each test changes single
            // options from here.
            return new ExportOptions(doc.Document) { Quiet = true, LiveUpdate = false, SaveBackup = false };
        }

        [Fact]
        public void ExportWritesEveryMapBesideTheDocumentPackingTheMaterialMaps()
        {
            IMasterMaterialDocument doc = Pipeline.SavedDocument();
            doc.SelectSurface("Fabric", "Velvet");
            doc.SelectSurface("Metal", "Steel");

            string[] exported = Export(doc, Quiet(doc));

            // All six maps are written, including an MA and an MB file for the two packed material
            // maps, into the folder that holds the document.
            Assert.Equal(new[] { "rock_A.tif", "rock_E.tif", "rock_MA.tif", "rock_MB.tif", "rock_N.tif", "rock_O.tif" },
                exported.Select(Path.GetFileName).OrderBy(n => n));
            Assert.All(exported, file => Assert.Equal(Path.GetDirectoryName(doc.Document.FullName), Path.GetDirectoryName(file)));
            string folder = Path.GetDirectoryName(doc.Document.FullName) + @"\";
            // Albedo: the metal's albedo fill; normal: the flat normal of an empty normal group.
            Assert.Equal(System.Drawing.Color.FromArgb(196, 199, 200), Pipeline.Pixel(folder + "rock_A.tif"));
            Assert.Equal(System.Drawing.Color.FromArgb(128, 128, 255), Pipeline.Pixel(folder + "rock_N.tif"));
            // Material map A: metalness, roughness, sheen, ambient occlusion (white when empty).
            // Steel's roughness on top, which its empty modifier leaves as it is; velvet's sheen.
            System.Drawing.Color mapA = Pipeline.Pixel(folder + "rock_MA.tif");
            // With four arguments, FromArgb takes alpha first and then red, green and blue.
            Assert.Equal(System.Drawing.Color.FromArgb(255, 255, 89, 204), mapA);
            // Material map B: detail intensity, detail ID, height (grey when empty), translucency.
            Assert.Equal(System.Drawing.Color.FromArgb(255, 0, 0, 128), Pipeline.Pixel(folder + "rock_MB.tif"));
        }

        [Fact]
        public void AlphaIsPackedIntoTheAlbedo()
        {
            IMasterMaterialDocument doc = Pipeline.SavedDocument();
            doc.SelectSurface("Stone", "Concrete");
            doc.Document.ActiveLayer = Pipeline.Group(doc, doc.LayerGroup.Alpha);
            Photoshop.Helpers.CreateFillLayer(doc.Document, 100, 100, 100);
            doc.Document.ActiveLayer = Pipeline.Group(doc, doc.LayerGroup.Albedo);
            Photoshop.Helpers.CreateFillLayer(doc.Document, 120, 90, 60);
            ExportOptions options = Quiet(doc);
            options.PackAlbedoAlpha = true;

            string[] exported = Export(doc, options);

            // With PackAlbedoAlpha set, the alpha goes into an AA map and no separate O map is
            // written.
            Assert.Contains(exported, file => file.EndsWith("rock_AA.tif"));
            Assert.DoesNotContain(exported, file => file.EndsWith("rock_O.tif"));
            // The alpha fill's 100 becomes the pixel's alpha, and the albedo fill's 120, 90, 60
            // become its colour.
            Assert.Equal(System.Drawing.Color.FromArgb(100, 120, 90, 60), Pipeline.Pixel(exported.Single(file => file.EndsWith("rock_AA.tif"))));
            // Where no metal surface is, the metalness is black.
            Assert.Equal(0, Pipeline.Pixel(exported.Single(file => file.EndsWith("rock_MA.tif"))).R);
        }

        [Fact]
        public void MapsAreResizedToTheExportSizeAndLiveUpdateWritesDds()
        {
            IMasterMaterialDocument doc = Pipeline.SavedDocument();
            doc.SelectSurface("Metal", "Gold");
            doc.ExportWidth = 32;
            doc.ExportHeight = 16;
            ExportOptions options = Quiet(doc);
            options.LiveUpdate = true;

            string normal = Export(doc, options).Single(file => file.EndsWith("rock_N.tif"));

            using (System.Drawing.Bitmap map = new System.Drawing.Bitmap(normal.Replace('\\', '/')))
                Assert.Equal(new System.Drawing.Size(32, 16), map.Size);
            foreach (string name in new[] { "Albedo", "Normal", "Material Map A", "Material Map B" })
                Assert.True(File.Exists(LORVIVIO.Pipeline.PBR.Export.TempExportDirectory + @"\" + name + ".dds"), name);
        }

        [Fact]
        public void ExportRefusesADocumentNotAt72DpiOrNotAPsd()
        {
            IMasterMaterialDocument doc = Pipeline.SavedDocument();
            ExportOptions tif = Quiet(doc);
            tif.FullName = Path.ChangeExtension(doc.Document.FullName, ".tif");
            // A target name with a .tif extension makes Export return null.
            Assert.Null(Export(doc, tif));

            doc.Document.ResizeImage(64, 64, 96, ResampleMethod.Bicubic, 1.0);
            // After ResizeImage sets a resolution of 96, export is refused as well, and neither
            // refusal left a tif beside the document.
            Assert.Null(Export(doc, Quiet(doc)));
            Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(doc.Document.FullName), "*.tif"));
        }
    }
}
