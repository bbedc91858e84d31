// A plain stand-in for Adobe Photoshop's automation objects, used where Photoshop cannot run:
// art layers, layer sets and their collections. A collection lists its layers top first.
// An art layer holds at most one flat colour (set by fill-layer creation, paste or Open).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace PhotoshopStandIn
{
    /// <summary>
    /// What art layers and layer sets share. Enumerated values come back as plain numbers.
    /// </summary>
    public abstract class Layer
    {
        // ElementPlacement values.
        internal const int PlaceInside = 0, PlaceAtBeginning = 1, PlaceAtEnd = 2, PlaceBefore = 3, PlaceAfter = 4;
        // BlendMode value.
        private const int LighterColor = 27;

        private int m_blendMode;

        internal Layer(Document doc, string name, int blendMode)
        {
            Doc = doc;
            Name = name;
            m_blendMode = blendMode;
        }

        internal Document Doc { get; }

        /// <summary>The set holding this layer; null at the top level of the document.</summary>
        internal LayerSet ParentSet { get; set; }

        internal List<Layer> Siblings
        {
            get { return ParentSet != null ? ParentSet.Layers : Doc.Layers; }
        }

        /// <summary>"ArtLayer" or "LayerSet", under the lower-case name Photoshop's scripting uses.</summary>
        public abstract string typename { get; }

        public string Name { get; set; }
        public bool Visible { get; set; } = true;
        public double Opacity { get; set; } = 100.0;

        /// <summary>A BlendMode value, as a number.</summary>
        public object BlendMode
        {
            get { return m_blendMode; }
            set { m_blendMode = Convert.ToInt32(value); }
        }

        /// <summary>Moves this layer inside, before, after, at the beginning or at the end of another.</summary>
        public void Move(object relativeObject, object insertLocation)
        {
            Place((Layer)relativeObject, Convert.ToInt32(insertLocation));
        }

        /// <summary>A copy of this layer (and of all it holds), placed relative to another; it becomes active.</summary>
        public Layer Duplicate(object relativeObject, object insertLocation)
        {
            Layer copy = FromXml(ToXml(), Doc, null);
            copy.Name = Name + " copy";
            copy.Place((Layer)relativeObject, Convert.ToInt32(insertLocation));
            Doc.SetActive(copy);
            return copy;
        }

        internal bool IsInside(Layer set)
        {
            for (LayerSet parent = ParentSet; parent != null; parent = parent.ParentSet)
            {
                if (parent == set)
                    return true;
            }
            return false;
        }

        internal void Place(Layer relative, int placement)
        {
            if (relative.Doc != Doc || relative == this || relative.IsInside(this))
                throw new COMException("The layer cannot be placed there.");
            LayerSet parent;
            if (placement == PlaceInside || placement == PlaceAtBeginning || placement == PlaceAtEnd)
                parent = relative as LayerSet ?? throw new COMException("Only a layer set can hold a layer.");
            else if (placement == PlaceBefore || placement == PlaceAfter)
                parent = relative.ParentSet;
            else
                throw new COMException("Unknown placement " + placement + ".");

            Siblings.Remove(this);
            List<Layer> target = parent != null ? parent.Layers : Doc.Layers;
            int index = 0;
            if (placement == PlaceAtEnd)
                index = target.Count;
            else if (placement == PlaceBefore)
                index = target.IndexOf(relative);
            else if (placement == PlaceAfter)
                index = target.IndexOf(relative) + 1;
            ParentSet = parent;
            target.Insert(index, this);
        }

        /// <summary>The stand-in's record of this layer, as kept in its .psd files.</summary>
        internal virtual XElement ToXml()
        {
            XElement element = new XElement(typename,
                new XAttribute("name", Name),
                new XAttribute("visible", Visible),
                new XAttribute("opacity", Opacity),
                new XAttribute("blendMode", m_blendMode));
            if (Doc.IsActive(this))
                element.SetAttributeValue("active", true);
            return element;
        }

        /// <summary>Makes a layer from its record, inside the given set (null: the document's top level).</summary>
        internal static Layer FromXml(XElement element, Document doc, LayerSet parent)
        {
            Layer layer;
            if (element.Name == "LayerSet")
            {
                LayerSet set = new LayerSet(doc, (string)element.Attribute("name"));
                foreach (XElement child in element.Elements())
                    set.Layers.Add(FromXml(child, doc, set));
                layer = set;
            }
            else
            {
                ArtLayer art = new ArtLayer(doc, (string)element.Attribute("name"));
                art.Kind = (int)element.Attribute("kind");
                art.FillOpacity = (double)element.Attribute("fillOpacity");
                art.AllLocked = (bool)element.Attribute("allLocked");
                art.IsBackgroundLayer = (bool)element.Attribute("isBackgroundLayer");
                if (element.Attribute("red") != null)
                    art.Colour = new Rgb((double)element.Attribute("red"), (double)element.Attribute("green"), (double)element.Attribute("blue"));
                layer = art;
            }
            layer.ParentSet = parent;
            layer.Visible = (bool)element.Attribute("visible");
            layer.Opacity = (double)element.Attribute("opacity");
            layer.BlendMode = (int)element.Attribute("blendMode");
            if ((bool?)element.Attribute("active") == true)
                doc.SetActive(layer);
            return layer;
        }

        /// <summary>
        /// The colour of the topmost visible filled art layer among these, looking inside visible
        /// sets; an art layer in Lighter Color mode shows, by its fill opacity, the lighter (by the
        /// sum of its components) of its colour and the one below it.
        /// </summary>
        internal static Rgb? TopColour(IEnumerable<Layer> layers)
        {
            List<Layer> list = layers.ToList();
            for (int i = 0; i < list.Count; i++)
            {
                Layer layer = list[i];
                if (!layer.Visible)
                    continue;
                ArtLayer art = layer as ArtLayer;
                Rgb? colour = art != null ? art.Colour : TopColour(((LayerSet)layer).Layers);
                if (!colour.HasValue)
                    continue;
                Rgb? below = art != null && Convert.ToInt32(art.BlendMode) == LighterColor ? TopColour(list.Skip(i + 1)) : null;
                if (!below.HasValue)
                    return colour;
                Rgb top = colour.Value, under = below.Value;
                Rgb lighter = top.R + top.G + top.B > under.R + under.G + under.B ? top : under;
                double fill = art.FillOpacity / 100.0;
                return new Rgb(under.R + (lighter.R - under.R) * fill, under.G + (lighter.G - under.G) * fill, under.B + (lighter.B - under.B) * fill);
            }
            return null;
        }
    }

    public sealed class ArtLayer : Layer
    {
        // LayerKind values.
        internal const int NormalLayer = 1, SolidFillLayer = 3;

        private int m_kind = NormalLayer;

        internal ArtLayer(Document doc, string name)
            : base(doc, name, 2) // BlendMode.NormalBlend
        {
        }

        /// <summary>The layer's flat colour; null while it holds no pixels.</summary>
        internal Rgb? Colour { get; set; }

        public override string typename
        {
            get { return "ArtLayer"; }
        }

        /// <summary>A LayerKind value, as a number.</summary>
        public object Kind
        {
            get { return m_kind; }
            set { m_kind = Convert.ToInt32(value); }
        }

        public double FillOpacity { get; set; } = 100.0;
        public bool AllLocked { get; set; }
        public bool IsBackgroundLayer { get; set; }

        /// <summary>Inverts a normal layer's colour; on a fill layer it is its mask that is inverted, so the colour stays.</summary>
        public void Invert()
        {
            if (m_kind == NormalLayer && Colour.HasValue)
                Colour = new Rgb(255 - Colour.Value.R, 255 - Colour.Value.G, 255 - Colour.Value.B);
        }

        /// <summary>Removes the layer's pixels; a locked layer throws, as in Photoshop.</summary>
        public void Clear()
        {
            if (AllLocked)
                throw new COMException("The layer is locked.");
            Colour = null;
        }

        internal override XElement ToXml()
        {
            XElement element = base.ToXml();
            element.Add(new XAttribute("kind", m_kind),
                new XAttribute("fillOpacity", FillOpacity),
                new XAttribute("allLocked", AllLocked),
                new XAttribute("isBackgroundLayer", IsBackgroundLayer));
            if (Colour.HasValue)
            {
                element.Add(new XAttribute("red", Colour.Value.R),
                    new XAttribute("green", Colour.Value.G),
                    new XAttribute("blue", Colour.Value.B));
            }
            return element;
        }
    }

    public sealed class LayerSet : Layer
    {
        internal LayerSet(Document doc, string name)
            : base(doc, name, 1) // BlendMode.PassThrough
        {
        }

        /// <summary>What the set holds, top first.</summary>
        internal List<Layer> Layers { get; } = new List<Layer>();

        public override string typename
        {
            get { return "LayerSet"; }
        }

        public ArtLayers ArtLayers
        {
            get { return new ArtLayers(Doc, this); }
        }

        public LayerSets LayerSets
        {
            get { return new LayerSets(Doc, this); }
        }

        /// <summary>Replaces the set by one art layer of the set's name, holding what the set showed.</summary>
        public ArtLayer Merge()
        {
            ArtLayer merged = new ArtLayer(Doc, Name) { Visible = Visible, Colour = TopColour(Layers), ParentSet = ParentSet };
            List<Layer> siblings = Siblings;
            siblings[siblings.IndexOf(this)] = merged;
            Doc.SetActive(merged);
            return merged;
        }

        public void Delete()
        {
            Siblings.Remove(this);
            if (Doc.IsActive(this) || Doc.IsActiveInside(this))
                Doc.SetActive(Doc.Layers.FirstOrDefault());
        }

        internal override XElement ToXml()
        {
            XElement element = base.ToXml();
            element.Add(Layers.Select(layer => layer.ToXml()));
            return element;
        }
    }

    /// <summary>The art layers directly inside a document or a set, top first.</summary>
    public sealed class ArtLayers : IEnumerable
    {
        private readonly Document m_doc;
        private readonly LayerSet m_parent;

        internal ArtLayers(Document doc, LayerSet parent)
        {
            m_doc = doc;
            m_parent = parent;
        }

        public IEnumerator GetEnumerator()
        {
            return m_doc.LayersIn(m_parent).OfType<ArtLayer>().ToList().GetEnumerator();
        }

        /// <summary>A new empty art layer at the top of the collection; it becomes active.</summary>
        public ArtLayer Add()
        {
            ArtLayer layer = new ArtLayer(m_doc, m_doc.NextLayerName("Layer"));
            m_doc.AddOnTop(layer, m_parent);
            return layer;
        }
    }

    /// <summary>The layer sets directly inside a document or a set, top first.</summary>
    public sealed class LayerSets : IEnumerable
    {
        private readonly Document m_doc;
        private readonly LayerSet m_parent;

        internal LayerSets(Document doc, LayerSet parent)
        {
            m_doc = doc;
            m_parent = parent;
        }

        public IEnumerator GetEnumerator()
        {
            return m_doc.LayersIn(m_parent).OfType<LayerSet>().ToList().GetEnumerator();
        }

        /// <summary>A new empty set at the top of the collection; it becomes active.</summary>
        public LayerSet Add()
        {
            LayerSet set = new LayerSet(m_doc, m_doc.NextLayerName("Group"));
            m_doc.AddOnTop(set, m_parent);
            return set;
        }
    }
}
