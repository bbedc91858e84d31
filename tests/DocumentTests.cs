/*
 * Drives IMasterMaterialDocument through the factory and checks the Photoshop state that results.
 * This covers the layer groups each document type creates, the XML kept in the document's
 * Metadata, the groups SelectSurface builds for each surface, and which groups each Display call
 * leaves visible. Each test starts from a fresh document made by the factory. Results are read
 * back through Pipeline.Group and the Photoshop helpers rather than through the document object,
 * so state is checked where Photoshop holds it.
 */
using System.Linq;
using System.Xml.Linq;
using LORVIVIO.Interop.Adobe.Photoshop;
using LORVIVIO.Pipeline.PBR;
using LORVIVIO.Pipeline.PBR.Documents;
using Xunit;

namespace PhotoshopPBR.Tests
{
    /// <summary>
    /// The window's jobs on a master material document: create, convert, surfaces, views, opacity.
    /// </summary>
    public class DocumentTests
    {
        public DocumentTests()
        {
            // xUnit builds a new instance for every test, so Load runs before each one.
            Pipeline.Load();
        }

        private static IMasterMaterialDocument Standard()
        {
            return MasterMaterialDocumentFactory.Create(MasterMaterialDocumentType.Standard, 64, 64);
        }

        [Fact]
        public void CreateMakesTheLayerGroupsAndRecordsTypeSizeAndVersion()
        {
            foreach (MasterMaterialDocumentType type in new[] { MasterMaterialDocumentType.Standard, MasterMaterialDocumentType.Vegetation,
                MasterMaterialDocumentType.CharacterCloth, MasterMaterialDocumentType.CharacterSkin })
            {
                IMasterMaterialDocument doc = MasterMaterialDocumentFactory.Create(type, 128, 64);

                ILayerGroup groups = doc.LayerGroup;
                foreach (string path in new[] { groups.Albedo, groups.Normal, groups.Translucency, groups.Height, groups.AmbientOcclusion,
                    groups.Alpha, groups.Emissive, groups.Material, groups.DetailMapsID, groups.DetailMapsIntensity, groups.Temp })
                    Assert.NotNull(Pipeline.Group(doc, path));
                // The factory writes type, export size and a format version into the metadata XML,
                // and FromPhotoshopDocument must recover the same type from the Photoshop document
                // alone.
                XElement metadata = XDocument.Parse(doc.Document.Metadata).Root;
                Assert.Equal(type.ToString(), metadata.Element("DocumentType").Value);
                Assert.Equal("128", metadata.Element("ExportWidth").Value);
                Assert.Equal("64", metadata.Element("ExportHeight").Value);
                Assert.Equal("2", metadata.Element("Version").Value);
                Assert.Equal(type, MasterMaterialDocumentFactory.FromPhotoshopDocument(doc.Document).Type);
            }

            // This type lays out different groups, such as Diffuse and Specular, so it is checked
            // outside the loop.
            IMasterMaterialDocument gta = MasterMaterialDocumentFactory.Create(MasterMaterialDocumentType.GTAVLibertyCity, 64, 64);
            foreach (string path in new[] { gta.LayerGroup.Diffuse, gta.LayerGroup.Normal, gta.LayerGroup.Specular, gta.LayerGroup.Alpha })
                Assert.NotNull(Pipeline.Group(gta, path));
        }

        [Fact]
        public void ADocumentIsConvertedToAnotherType()
        {
            IMasterMaterialDocument doc = Standard();
            doc.ExportWidth = 32;

            // Conversion acts on the same Photoshop document: the original doc's metadata now
            // names Vegetation, and the export width set before converting carries over.
            IMasterMaterialDocument vegetation = MasterMaterialDocumentFactory.ConvertToType(doc.Document, MasterMaterialDocumentType.Vegetation);

            Assert.Equal(MasterMaterialDocumentType.Vegetation, vegetation.Type);
            Assert.Equal("Vegetation", XDocument.Parse(doc.Document.Metadata).Root.Element("DocumentType").Value);
            Assert.Equal(32, vegetation.ExportWidth);
        }

        [Fact]
        public void ASurfaceGetsAGroupWithItsMaskColourAndAModifier()
        {
            IMasterMaterialDocument doc = Standard();
            Surface gold = SurfaceManager.GetSurface("Metal", "Gold");

            LayerSet goldSet = doc.SelectSurface(gold);
            doc.SelectSurface("Stone", "Concrete");

            Assert.Equal("Metal.Gold", goldSet.Name);
            ArtLayer fill = Photoshop.Helpers.FindLayerByPath(doc.Document, "Material/Metal.Gold/Metal.Gold", false);
            // The surface's fill layer sits in a group and a layer both named Category.Name under
            // Material, filled with the surface's mask colour.
            Assert.Equal(new[] { 255.0, 128.0, 0.0 }, Rgb(Photoshop.Helpers.GetFillLayerColor(fill)));
            Assert.NotNull(Pipeline.Group(doc, "Material/Metal.Gold/Modifier"));
            // A metal with an albedo colour also gets its albedo fill; concrete does not.
            ArtLayer albedo = Photoshop.Helpers.FindLayerByPath(doc.Document, "Albedo/Metal.Gold Metal Albedo", false);
            Assert.Equal(new[] { 255.0, 226.0, 158.0 }, Rgb(Photoshop.Helpers.GetFillLayerColor(albedo)));
            Assert.Null(Photoshop.Helpers.FindLayerByPath(doc.Document, "Albedo/Stone.Concrete Metal Albedo", false));

            // Selecting it again reuses its group.
            Assert.Equal("Metal.Gold", doc.SelectSurface(gold).Name);
            // There are two groups, not three, because reselecting gold found its existing group.
            Assert.Equal(2, Pipeline.Group(doc, "Material").LayerSets.Count);
            Assert.Null(doc.SelectSurface("Stone", "Granite"));
            // Sorting makes the check independent of selection order. Gold appears once despite
            // being selected twice, and Granite, for which SelectSurface gave null, is not
            // recorded.
            Assert.Equal(new[] { "Metal.Gold", "Stone.Concrete" },
                XDocument.Parse(doc.Document.Metadata).Root.Element("Surfaces").Elements().Select(e => e.Value).OrderBy(n => n));
        }

        private static double[] Rgb(SolidColor color)
        {
            return new[] { color.RGB.Red, color.RGB.Green, color.RGB.Blue };
        }

        [Fact]
        public void EachMapViewShowsItsGroupAndHidesTheOthers()
        {
            IMasterMaterialDocument doc = Standard();
            ILayerGroup groups = doc.LayerGroup;
            // Pairs each Display method with the group path it must reveal.
            var views = new (System.Action show, string path)[]
            {
                (doc.DisplayAlbedo, groups.Albedo), (doc.DisplayNormal, groups.Normal), (doc.DisplayHeight, groups.Height),
                (doc.DisplayAmbientOcclusion, groups.AmbientOcclusion), (doc.DisplayTranslucency, groups.Translucency),
                (doc.DisplayAlpha, groups.Alpha), (doc.DisplayEmissive, groups.Emissive),
                (doc.DisplayDetailMapIDs, groups.DetailMapsID), (doc.DisplayDetailMapIntensity, groups.DetailMapsIntensity),
            };
            string[] topLevel = { groups.Albedo, groups.Miscellaneous, groups.Material, groups.DetailMaps, groups.Temp };

            foreach (var view in views)
            {
                view.show();
                // For a path "X/Y" the top is "X"; for a top-level path such as Albedo, the top is
                // the path itself.
                string top = view.path.Split('/')[0];
                Assert.True(Pipeline.Group(doc, view.path).Visible, view.path);
                Assert.True(Pipeline.Group(doc, top).Visible, top);
                foreach (string other in topLevel.Where(path => path != top))
                    Assert.False(Pipeline.Group(doc, other).Visible, view.path + " shows " + other);
                // A sibling is skipped only when top/Name equals the shown path. So for a
                // top-level view such as Albedo every child set must be hidden, while for X/Y
                // every set under X except Y must be.
                foreach (LayerSet sibling in Pipeline.Group(doc, top).LayerSets.Where(set => view.path != top + "/" + set.Name))
                    Assert.False(sibling.Visible, view.path + " shows " + sibling.Name);
            }
        }

        [Fact]
        public void SurfaceViewsShowTheSurfacesThatHaveTheProperty()
        {
            IMasterMaterialDocument doc = Standard();
            doc.SelectSurface("Metal", "Steel");
            doc.SelectSurface("Fabric", "Velvet");
            doc.SelectSurface("Stone", "Brick");
            Surface steel = SurfaceManager.GetSurface("Metal", "Steel"), velvet = SurfaceManager.GetSurface("Fabric", "Velvet");

            doc.DisplayMetalness();
            // Metalness shows only the metal and sheen only the fabric, so these views filter by
            // surface property; velvet's roughness modifier stays hidden.
            Assert.Equal(new[] { "Metal.Steel" }, VisibleSurfaces(doc));
            doc.DisplaySheen();
            Assert.Equal(new[] { "Fabric.Velvet" }, VisibleSurfaces(doc));
            Assert.False(velvet.RoughnessModifierLayer.Visible);

            doc.DisplayRoughness();
            // Roughness shows all three surfaces but keeps the modifier off until DisplayModifier
            // turns it on with normal blending, while the Material view stays shown.
            Assert.Equal(3, VisibleSurfaces(doc).Length);
            Assert.False(steel.RoughnessModifierLayer.Visible);
            doc.DisplayModifier();
            Assert.True(steel.RoughnessModifierLayer.Visible);
            Assert.Equal(BlendMode.NormalBlend, steel.RoughnessModifierLayer.BlendMode);
            Assert.True(Pipeline.Group(doc, doc.LayerGroup.Material).Visible);
            Assert.False(Pipeline.Group(doc, doc.LayerGroup.Albedo).Visible);
        }

        private static string[] VisibleSurfaces(IMasterMaterialDocument doc)
        {
            // Returns the full names of the surfaces whose layer is visible, sorted so assertions
            // do not depend on selection order.
            return doc.GetSurfaces().Where(s => s.Layer.Visible).Select(s => s.FullName).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void RoughnessAndModifierOpacityApplyToEverySurface()
        {
            IMasterMaterialDocument doc = Standard();
            doc.SelectSurface("Metal", "Steel");
            doc.SelectSurface("Stone", "Brick");

            doc.SetRoughnessOpacity(40);
            doc.SetModifierOpacity(25);

            // Both opacities reach every selected surface, and setting the modifier opacity also
            // leaves the modifier layer visible.
            Assert.All(doc.GetSurfaces(), surface =>
            {
                Assert.Equal(40, surface.RootLayer.Opacity);
                Assert.Equal(25, surface.RoughnessModifierLayer.Opacity);
                Assert.True(surface.RoughnessModifierLayer.Visible);
            });
        }
    }
}
