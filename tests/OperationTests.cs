/*
 * Tests the pipeline's operations outside map editing. These are the Substance buttons that fill
 * the albedo, normal, height and ambient-occlusion groups, numbered backup slots and reopening the
 * newest, checking files out with or without source control, turning a tif into a psd, and Quit.
 * Results are read back from files on disk or from exported pixels. The tests set the shared
 * static Photoshop.UseSourceControl flag themselves.
 */
using System.Drawing;
using System.IO;
using LORVIVIO.Interop.Adobe.Photoshop;
using LORVIVIO.Pipeline.PBR;
using LORVIVIO.Pipeline.PBR.Documents;
using Xunit;

namespace PhotoshopPBR.Tests
{
    /// <summary>
    /// The window's other jobs: Substance renders, backups, source control and quitting.
    /// </summary>
    public class OperationTests
    {
        public OperationTests()
        {
            Pipeline.Load();
        }

        private static Color GroupColour(IMasterMaterialDocument doc, string path)
        {
            // Exports the group at path into a new folder under the name check and returns a pixel
            // of that file, so a group's rendered result can be compared as a colour.
            ExportOptions options = new ExportOptions { Path = Pipeline.NewFolder() };
            return Pipeline.Pixel(LORVIVIO.Pipeline.PBR.Export.ExportLayerGroup(doc.Document, options, path, "check"));
        }

        [Fact]
        public void EachSubstanceButtonLeavesItsLayerHoldingTheRender()
        {
            IMasterMaterialDocument doc = MasterMaterialDocumentFactory.Create(MasterMaterialDocumentType.Standard, 64, 64);
            doc.SelectSurface("Metal", "Gold");

            Substance.CreateAlbedoMap(doc, 0.5f, 0.5f, 0.5f, 1.0f);
            Substance.CreateNormalMap(doc, 1.0f);
            Substance.CreateAmbientOcclusionMap(doc, 0.5f);
            Substance.CreateHeightMap(doc);

            Assert.NotNull(Photoshop.Helpers.FindLayerByPath(doc.Document, doc.LayerGroup.Albedo + "/Substance Diffuse to Albedo", false));
            // Normal from the gold albedo, height from that normal, ambient occlusion from the
            // height group's grey background.
            Assert.Equal(Color.FromArgb(255, 226, 158), GroupColour(doc, doc.LayerGroup.Normal));
            Assert.Equal(Color.FromArgb(255, 226, 158), GroupColour(doc, doc.LayerGroup.Height));
            Assert.Equal(Color.FromArgb(128, 128, 128), GroupColour(doc, doc.LayerGroup.AmbientOcclusion));
            foreach (string name in new[] { "Normal/Substance Normal", "Height/Substance Height", "Ambient Occlusion/Substance Ambient Occlusion" })
                Assert.NotNull(Photoshop.Helpers.FindLayerByPath(doc.Document, doc.LayerGroup.Miscellaneous + "/" + name, false));

            // Without the Misc group, the normal creates it; then the height creates its group in it.
            Pipeline.Group(doc, doc.LayerGroup.Miscellaneous).Delete();
            Substance.CreateNormalMap(doc, 1.0f);
            Substance.CreateHeightMap(doc);
            Assert.NotNull(Photoshop.Helpers.FindLayerByPath(doc.Document, doc.LayerGroup.Normal + "/Substance Normal", false));
            Assert.NotNull(Photoshop.Helpers.FindLayerByPath(doc.Document, doc.LayerGroup.Height + "/Substance Height", false));
        }

        [Fact]
        public void BackupsFillNumberedSlotsThatWrapAndTheLatestOpens()
        {
            IMasterMaterialDocument doc = Pipeline.SavedDocument();
            string folder = Pipeline.NewFolder();
            // With two slots, the writes go to slot 02, then 01, then 02 again.
            Backup backup = new Backup { BackupDirectory = folder, NumBackups = 2 };

            backup.CreateBackup(doc.Document);
            Assert.True(File.Exists(folder + @"\PhotoshopBackup_AutoBack02.psd"));
            backup.CreateBackup(doc.Document);
            // The backup object tracks the slot it last wrote.
            Assert.Equal(folder + @"\PhotoshopBackup_AutoBack01.psd", backup.GetCurrentBackupFilename());
            // The pause puts the third write measurably after the second. A fresh Backup with only
            // the folder set then reports slot 2 as current, so the current slot is found from the
            // files in the folder.
            System.Threading.Thread.Sleep(20);
            backup.CreateBackup(doc.Document);
            Assert.Equal(2, new Backup { BackupDirectory = folder }.CurrentBackup);
            // Backing up does not rename or move the working document.
            Assert.EndsWith("rock_MM.psd", doc.Document.FullName);

            backup.OpenLastBackup(Photoshop.Application.ComObject);
            // The newest slot opens as the active document with the same metadata.
            Assert.Equal("PhotoshopBackup_AutoBack02.psd", Photoshop.Application.ActiveDocument.Name);
            Assert.Equal(doc.Document.Metadata, Photoshop.Application.ActiveDocument.Metadata);
        }

        [Fact]
        public void CheckoutEditsOrAddsUnderSourceControlAndMakesWritableWithout()
        {
            string folder = Pipeline.NewFolder();
            string existing = folder + @"\map.tif", added = folder + @"\new.tif";
            File.WriteAllText(existing, "");
            try
            {
                File.SetAttributes(existing, FileAttributes.ReadOnly);
                Photoshop.UseSourceControl = true;
                // Under source control, a read-only existing file is made writable, and a file not
                // yet on disk still returns true without being created.
                Assert.True(Photoshop.CheckoutFile(existing));
                Assert.False(new FileInfo(existing).IsReadOnly);
                Assert.True(Photoshop.CheckoutFile(added));
                Assert.False(File.Exists(added));

                File.SetAttributes(existing, FileAttributes.ReadOnly);
                Photoshop.UseSourceControl = false;
                // Without source control, passing true still leaves the read-only file writable.
                Assert.True(Photoshop.CheckoutFile(existing, true));
                Assert.False(new FileInfo(existing).IsReadOnly);
            }
            finally
            {
                // UseSourceControl is static, so it is put back to true even when an assert fails;
                // later tests do not inherit false.
                Photoshop.UseSourceControl = true;
            }
        }

        [Fact]
        public void ATifIsConvertedIntoAPsdBesideItAndDeletedUnderSourceControl()
        {
            string folder = Pipeline.NewFolder();
            Document tif = OpenTif(folder + @"\wall.tif");
            Photoshop.UseSourceControl = false;
            // The document is saved as wall.psd in the same folder and now refers to that file.
            // Without source control the tif stays, and a second call on the document, now a psd,
            // returns false.
            Assert.True(Photoshop.ConvertTifToPsd(tif));
            Assert.Equal(folder + @"\wall.psd", tif.FullName);
            Assert.True(File.Exists(folder + @"\wall.tif"));
            Assert.False(Photoshop.ConvertTifToPsd(tif));

            Photoshop.UseSourceControl = true;
            // Under source control, the original tif is removed after conversion.
            Assert.True(Photoshop.ConvertTifToPsd(OpenTif(folder + @"\floor.tif")));
            Assert.True(File.Exists(folder + @"\floor.psd"));
            Assert.False(File.Exists(folder + @"\floor.tif"));
        }

        private static Document OpenTif(string filename)
        {
            // Creating a document, saving it as tif and reopening it gives a document whose file
            // is that tif.
            Document doc = Photoshop.Application.Documents.Add(8, 8);
            doc.SaveAs(filename, new TiffSaveOptions(), true);
            doc.Close();
            return Photoshop.Application.Open(filename);
        }

        [Fact]
        public void QuitClosesEveryDocument()
        {
            Photoshop.Application.Documents.Add(8, 8);
            Photoshop.Application.Documents.Add(8, 8);

            Photoshop.Quit();

            Assert.False(Photoshop.Application.HasActiveDocument);
            Assert.Empty(Photoshop.Application.Documents);
            Assert.False(Photoshop.Initialized);
        }
    }
}
