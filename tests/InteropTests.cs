/*
 * Exercises the Helpers class. It finds, creates and shows layers and groups by slash-separated
 * path, makes and recolours fill layers, moves layer sets and sets active channels. Each test gets
 * a fresh 16 by 16 document. m_helpers is built on its own Application object, which connects to
 * the same running application the pipeline uses.
 */
using System.Linq;
using LORVIVIO.Interop.Adobe.Photoshop;
using Xunit;
using Photoshop = LORVIVIO.Pipeline.PBR.Photoshop;

namespace PhotoshopPBR.Tests
{
    /// <summary>
    /// The interop's helpers that every job rests on, against the Photoshop stand-in.
    /// </summary>
    public class InteropTests
    {
        private readonly Document m_doc;
        private readonly Helpers m_helpers = new Helpers(new Application());

        public InteropTests()
        {
            Pipeline.Load();
            m_doc = Photoshop.Application.Documents.Add(16, 16);
        }

        [Fact]
        public void LayerPathsAreFoundAndCreatedLevelByLevel()
        {
            // Without the create flag a missing path gives null. With it, every missing level is
            // made, and repeating the call adds no second C under B.
            Assert.Null(m_helpers.FindLayerGroupByPath(m_doc, "A/B/C"));
            LayerSet c = m_helpers.FindLayerGroupByPath(m_doc, "A/B/C", true);
            Assert.Equal("C", c.Name);
            Assert.Equal("B", m_helpers.FindLayerGroupByPath(m_doc, "A/B").Name);
            m_helpers.FindLayerGroupByPath(m_doc, "A/B/C", true);
            Assert.Single(m_helpers.FindLayerGroupByPath(m_doc, "A/B").LayerSets);

            // A layer is only created inside a group that is there.
            Assert.Null(m_helpers.FindLayerByPath(m_doc, "A/X/paint"));
            // The two-argument form creates the layer, but only when its groups exist, as the null
            // for A/X/paint shows.
            ArtLayer paint = m_helpers.FindLayerByPath(m_doc, "A/B/paint");
            Assert.Equal("paint", paint.Name);
            Assert.Single(m_helpers.FindLayerGroupByPath(m_doc, "A/B").ArtLayers);
            Assert.Equal("paint", m_helpers.FindLayerByPath(m_doc, "A/B/paint", false).Name);
            // A plain name is a layer at the document's root.
            Assert.Null(m_helpers.FindLayerByPath(m_doc, "paint", false));
            m_helpers.FindLayerByPath(m_doc, "paint");
            Assert.Equal("paint", m_helpers.FindLayerByPath(m_doc, "paint", false).Name);

            // A layer's visibility is set in the deepest group of the path, not in the first.
            ArtLayer outer = m_helpers.FindLayerByPath(m_doc, "A/paint");
            // Both A and A/B hold a layer named paint, and only the one in B is hidden.
            m_helpers.SetLayerVisibilityByPath(m_doc, "A/B", "paint", false);
            Assert.False(paint.Visible);
            Assert.True(outer.Visible);

            // Showing a group hides its siblings at every level of the path.
            m_helpers.FindLayerGroupByPath(m_doc, "A/D", true);
            m_helpers.FindLayerGroupByPath(m_doc, "E", true);
            m_helpers.SetLayerGroupVisibilityByPath(m_doc, "A/B", true);
            // Showing A/B makes A and A/B visible and hides both A's other child D and the
            // root-level E.
            Assert.Equal(new[] { true, true, false, false },
                new[] { "A", "A/B", "A/D", "E" }.Select(path => m_helpers.FindLayerGroupByPath(m_doc, path).Visible));
        }

        [Fact]
        public void AFillLayerIsMadeInTheActiveGroupAndRecoloured()
        {
            LayerSet group = m_helpers.FindLayerGroupByPath(m_doc, "Fills", true);
            m_doc.ActiveLayer = group;

            ArtLayer fill = m_helpers.CreateFillLayer(m_doc, 10, 20, 30);
            // The fill is created in the active group, so the group's only art layer is that same
            // object.
            Assert.Same(fill.ComObject, group.ArtLayers.Single().ComObject);
            m_helpers.SetFillLayerColor(fill, System.Drawing.Color.FromArgb(200, 150, 100));

            SolidColor colour = m_helpers.GetFillLayerColor(fill);
            Assert.Equal(new[] { 200.0, 150.0, 100.0 }, new[] { colour.RGB.Red, colour.RGB.Green, colour.RGB.Blue });
        }

        [Fact]
        public void ALayerSetMovesOnlyInsideOrBeforeAnother()
        {
            LayerSet a = m_helpers.FindLayerGroupByPath(m_doc, "A", true);
            LayerSet b = m_helpers.FindLayerGroupByPath(m_doc, "B", true);

            // PlaceAfter throws, while PlaceInside nests B as A's only child set.
            Assert.Throws<AdobeInteropException>(() => b.Move(a, ElementPlacement.PlaceAfter));
            b.Move(a, ElementPlacement.PlaceInside);
            Assert.Equal("B", a.LayerSets.Single().Name);

            ArtLayer added = a.Add();
            Assert.Same(added.ComObject, a.ArtLayers.Single().ComObject);
        }

        [Fact]
        public void TheChannelsSetActiveAreReadBackActive()
        {
            // The four flags pick channels by position; true for the first and third gives Red and
            // Blue as the active channels.
            m_helpers.SetActiveChannels(m_doc, true, false, true, false);

            Assert.Equal(new[] { "Red", "Blue" }, m_doc.ActiveChannels.Cast<Channel>().Select(channel => channel.Name));
        }
    }
}
