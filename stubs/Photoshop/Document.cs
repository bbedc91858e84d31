// A plain stand-in for Adobe Photoshop's automation objects, used where Photoshop cannot run:
// a document and what hangs from it (info, channels, selection, path items). Its pixels are
// plain: the whole image is one flat colour, that of its topmost visible filled art layer
// inside visible sets (blended with the one below where it is in Lighter Color mode), else white;
// each alpha channel holds one value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace PhotoshopStandIn
{
    public sealed class Document
    {
        // SaveOptions and SaveDocumentType values.
        private const int SaveChanges = 1;
        private const int PhotoshopSave = 1, TargaSave = 16, TIFFSave = 17;

        private readonly List<Channel> m_channels = new List<Channel>();
        private List<Channel> m_activeChannels;
        private Layer m_activeLayer;
        private string m_name;
        private string m_fullName;
        private int m_bitsPerChannel;
        private int m_layerNumber;

        internal Document(string name, double width, double height, double resolution, int bitsPerChannel)
        {
            m_name = name;
            Width = width;
            Height = height;
            Resolution = resolution;
            m_bitsPerChannel = bitsPerChannel;
            m_channels.Add(new Channel(this, "Red", 0));
            m_channels.Add(new Channel(this, "Green", 1));
            m_channels.Add(new Channel(this, "Blue", 2));
            m_activeChannels = m_channels.ToList();
        }

        #region Automation members

        public string Name
        {
            get { return m_name; }
        }

        /// <summary>The file the document was opened from or last saved to as .psd; throws while it has none.</summary>
        public string FullName
        {
            get { return m_fullName ?? throw new COMException("The document has not yet been saved."); }
        }

        public double Width { get; private set; }
        public double Height { get; private set; }
        public double Resolution { get; private set; }

        /// <summary>A BitsPerChannelType value, as a number.</summary>
        public object BitsPerChannel
        {
            get { return m_bitsPerChannel; }
            set { m_bitsPerChannel = Convert.ToInt32(value); }
        }

        public DocumentInfo Info { get; } = new DocumentInfo();

        public object ActiveLayer
        {
            get { return m_activeLayer ?? throw new COMException("The document has no layer."); }
            set
            {
                if (!Holds(value as Layer))
                    throw new COMException("The layer is not in this document.");
                m_activeLayer = (Layer)value;
            }
        }

        public ArtLayers ArtLayers
        {
            get { return new ArtLayers(this, null); }
        }

        public LayerSets LayerSets
        {
            get { return new LayerSets(this, null); }
        }

        public Channels Channels
        {
            get { return new Channels(this, m_channels); }
        }

        /// <summary>The channels that Copy and Paste work on; setting an empty list changes nothing.</summary>
        public object ActiveChannels
        {
            get { return new Channels(this, m_activeChannels); }
            set
            {
                List<Channel> channels = ((IEnumerable)value).Cast<Channel>().Distinct().ToList();
                if (channels.Any(channel => !m_channels.Contains(channel)))
                    throw new COMException("The channel is not in this document.");
                if (channels.Count > 0)
                    m_activeChannels = channels;
            }
        }

        public PathItems PathItems
        {
            get { return new PathItems(); }
        }

        public Selection Selection
        {
            get { return new Selection(this); }
        }

        /// <summary>A full copy (or, merged, a copy of one layer in the document's colour); it becomes active.</summary>
        public Document Duplicate(string name, bool mergeLayersOnly)
        {
            Document copy = FromXml(ToXml());
            copy.m_name = name;
            if (mergeLayersOnly)
            {
                copy.Layers.Clear();
                copy.AddOnTop(new ArtLayer(copy, "Background") { IsBackgroundLayer = true, Colour = FlatColour }, null);
            }
            Application.AddDocument(copy);
            return copy;
        }

        /// <summary>Sizes are taken as pixels, whatever the ruler units.</summary>
        public void ResizeImage(double width, double height, double resolution, object resampleMethod)
        {
            Width = width;
            Height = height;
            Resolution = resolution;
        }

        public void ResizeImage(double width, double height, double resolution, object resampleMethod, double amount)
        {
            ResizeImage(width, height, resolution, resampleMethod);
        }

        public void Close(object saving)
        {
            if (Convert.ToInt32(saving) == SaveChanges)
                Save();
            Application.RemoveDocument(this);
        }

        /// <summary>
        /// With all colour channels active, puts the clipboard on a new art layer above the active
        /// layer (inside it when it is a set), which becomes active; otherwise puts it into just the
        /// active channels of the active art layer (an alpha channel holds its own value).
        /// </summary>
        public Layer Paste(bool intoSelection)
        {
            double[] clip = Application.Clipboard ?? throw new COMException("There is nothing to paste.");
            double gray = clip.Length == 3 ? new Rgb(clip[0], clip[1], clip[2]).Gray : clip.Average();
            if (AllColourChannelsActive)
            {
                ArtLayer layer = new ArtLayer(this, NextLayerName("Layer"));
                layer.Colour = clip.Length == 3 ? new Rgb(clip[0], clip[1], clip[2]) : new Rgb(gray, gray, gray);
                AddAboveActive(layer);
                return layer;
            }
            for (int i = 0; i < m_activeChannels.Count; i++)
            {
                Channel channel = m_activeChannels[i];
                double value = clip.Length == m_activeChannels.Count ? clip[i] : gray;
                if (channel.Component < 0)
                {
                    channel.Value = value;
                    continue;
                }
                ArtLayer target = m_activeLayer as ArtLayer ?? throw new COMException("Pasting into a colour channel needs an active art layer.");
                Rgb colour = target.Colour ?? FlatColour;
                colour[channel.Component] = value;
                target.Colour = colour;
            }
            return m_activeLayer;
        }

        /// <summary>
        /// Writes the file in the format that the options (or SaveDocumentType) name. Only a .psd
        /// that is not a copy becomes the document's file; .tif and .tga are flat copies.
        /// </summary>
        public void SaveAs(string saveIn, object options, bool asCopy, object extensionType)
        {
            string format;
            bool alpha = true;
            if (options is PhotoshopSaveOptions)
                format = ".psd";
            else if (options is TiffSaveOptions tiff)
            {
                format = ".tif";
                alpha = tiff.AlphaChannels;
            }
            else if (options is TargaSaveOptions targa)
            {
                format = ".tga";
                alpha = targa.AlphaChannels;
            }
            else
            {
                int type = Convert.ToInt32(options);
                format = type == PhotoshopSave ? ".psd" : type == TIFFSave ? ".tif" : type == TargaSave ? ".tga"
                    : throw new NotSupportedException("The stand-in does not save documents of type " + type + ".");
            }
            DocumentFiles.Write(this, saveIn, format, alpha);
            if (format == ".psd" && !asCopy)
            {
                m_fullName = saveIn;
                m_name = DocumentFiles.FileName(saveIn);
            }
        }

        /// <summary>Writes the document back to its file, in the format its extension names.</summary>
        public void Save()
        {
            DocumentFiles.Write(this, FullName, DocumentFiles.Extension(FullName), true);
        }

        #endregion

        #region Stand-in state

        /// <summary>The layers at the top level, top first.</summary>
        internal List<Layer> Layers { get; } = new List<Layer>();

        internal bool HasSelection { get; set; }

        internal Rgb FlatColour
        {
            get { return Layer.TopColour(Layers) ?? Rgb.White; }
        }

        /// <summary>The value of the first alpha channel (0 to 255), or null when there is none.</summary>
        internal double? AlphaValue
        {
            get { return m_channels.Where(channel => channel.Component < 0).Select(channel => (double?)channel.Value).FirstOrDefault(); }
        }

        private bool AllColourChannelsActive
        {
            get { return Enumerable.Range(0, 3).All(component => m_activeChannels.Any(channel => channel.Component == component)); }
        }

        /// <summary>What Copy puts on the clipboard: the colour, or the values of just the active channels.</summary>
        internal double[] CopyActiveChannels()
        {
            Rgb colour = FlatColour;
            if (AllColourChannelsActive)
                return new[] { colour.R, colour.G, colour.B };
            return m_activeChannels.Select(channel => channel.Component < 0 ? channel.Value : colour[channel.Component]).ToArray();
        }

        internal void SetFileName(string fullName)
        {
            m_fullName = fullName;
            m_name = DocumentFiles.FileName(fullName);
        }

        internal List<Layer> LayersIn(LayerSet set)
        {
            return set != null ? set.Layers : Layers;
        }

        internal string NextLayerName(string prefix)
        {
            return prefix + " " + (++m_layerNumber);
        }

        internal void SetActive(Layer layer)
        {
            m_activeLayer = layer;
        }

        internal bool IsActive(Layer layer)
        {
            return m_activeLayer == layer;
        }

        internal bool IsActiveInside(LayerSet set)
        {
            return m_activeLayer != null && m_activeLayer.IsInside(set);
        }

        /// <summary>Puts a new layer at the top of a set (null: of the document) and makes it active.</summary>
        internal void AddOnTop(Layer layer, LayerSet set)
        {
            layer.ParentSet = set;
            LayersIn(set).Insert(0, layer);
            m_activeLayer = layer;
        }

        /// <summary>Puts a new layer at the top of the active set, or just above the active art layer, and makes it active.</summary>
        internal void AddAboveActive(Layer layer)
        {
            if (m_activeLayer == null || m_activeLayer is LayerSet)
            {
                AddOnTop(layer, (LayerSet)m_activeLayer);
                return;
            }
            layer.ParentSet = m_activeLayer.ParentSet;
            List<Layer> siblings = m_activeLayer.Siblings;
            siblings.Insert(siblings.IndexOf(m_activeLayer), layer);
            m_activeLayer = layer;
        }

        private bool Holds(Layer layer)
        {
            if (layer == null)
                return false;
            for (Layer current = layer; current != null; current = current.ParentSet)
            {
                if (current.Doc != this || !current.Siblings.Contains(current))
                    return false;
            }
            return true;
        }

        /// <summary>The stand-in's record of the whole document, as kept in its .psd files.</summary>
        internal XElement ToXml()
        {
            return new XElement("PhotoshopStandInDocument",
                new XAttribute("width", Width),
                new XAttribute("height", Height),
                new XAttribute("resolution", Resolution),
                new XAttribute("bitsPerChannel", m_bitsPerChannel),
                new XAttribute("layerNumber", m_layerNumber),
                new XElement("Instructions", Info.Instructions),
                new XElement("Channels", m_channels.Select(channel => new XElement("Channel",
                    new XAttribute("name", channel.Name),
                    new XAttribute("visible", channel.Visible),
                    new XAttribute("component", channel.Component),
                    new XAttribute("value", channel.Value)))),
                new XElement("Layers", Layers.Select(layer => layer.ToXml())));
        }

        internal static Document FromXml(XElement record)
        {
            Document doc = new Document("", (double)record.Attribute("width"), (double)record.Attribute("height"),
                (double)record.Attribute("resolution"), (int)record.Attribute("bitsPerChannel"));
            doc.m_layerNumber = (int)record.Attribute("layerNumber");
            doc.Info.Instructions = (string)record.Element("Instructions");
            doc.m_channels.Clear();
            foreach (XElement element in record.Element("Channels").Elements())
            {
                doc.m_channels.Add(new Channel(doc, (string)element.Attribute("name"), (int)element.Attribute("component"))
                {
                    Visible = (bool)element.Attribute("visible"),
                    Value = (double)element.Attribute("value")
                });
            }
            doc.m_activeChannels = doc.m_channels.Where(channel => channel.Component >= 0).ToList();
            foreach (XElement element in record.Element("Layers").Elements())
                doc.Layers.Add(Layer.FromXml(element, doc, null));
            if (doc.m_activeLayer == null)
                doc.m_activeLayer = doc.Layers.FirstOrDefault();
            return doc;
        }

        #endregion
    }

    public sealed class DocumentInfo
    {
        public string Instructions { get; set; } = "";
    }

    public sealed class Channel
    {
        internal Channel(Document doc, string name, int component)
        {
            Doc = doc;
            Name = name;
            Component = component;
        }

        internal Document Doc { get; }

        /// <summary>0, 1 or 2 for red, green or blue; -1 for an alpha channel.</summary>
        internal int Component { get; }

        /// <summary>An alpha channel's value, 0 to 255 (a new one is black).</summary>
        internal double Value { get; set; }

        public string Name { get; set; }
        public bool Visible { get; set; } = true;
    }

    /// <summary>Red, Green, Blue, then the alpha channels added.</summary>
    public sealed class Channels : IEnumerable
    {
        private readonly Document m_doc;
        private readonly List<Channel> m_channels;

        internal Channels(Document doc, List<Channel> channels)
        {
            m_doc = doc;
            m_channels = channels;
        }

        public IEnumerator GetEnumerator()
        {
            return m_channels.ToList().GetEnumerator();
        }

        /// <summary>A new alpha channel, black; the active channels stay as they were.</summary>
        public Channel Add()
        {
            Channel channel = new Channel(m_doc, "Alpha " + (m_channels.Count(c => c.Component < 0) + 1), -1);
            m_channels.Add(channel);
            return channel;
        }
    }

    /// <summary>The selection is all or nothing.</summary>
    public sealed class Selection
    {
        private readonly Document m_doc;

        internal Selection(Document doc)
        {
            m_doc = doc;
        }

        /// <summary>Left, top, right, bottom; throws when nothing is selected, as in Photoshop.</summary>
        public Array Bounds
        {
            get
            {
                if (!m_doc.HasSelection)
                    throw new COMException("There is no selection.");
                return new double[] { 0, 0, m_doc.Width, m_doc.Height };
            }
        }

        public void SelectAll()
        {
            m_doc.HasSelection = true;
        }

        public void Deselect()
        {
            m_doc.HasSelection = false;
        }

        /// <summary>Puts the document's colour (or just its active channels) on the clipboard.</summary>
        public void Copy(bool merge)
        {
            Application.Clipboard = m_doc.CopyActiveChannels();
        }

        /// <summary>Clears the active art layer.</summary>
        public void Clear()
        {
            ArtLayer layer = m_doc.ActiveLayer as ArtLayer ?? throw new COMException("Only an art layer can be cleared.");
            layer.Clear();
        }
    }

    /// <summary>The stand-in keeps no paths.</summary>
    public sealed class PathItems : IEnumerable
    {
        public IEnumerator GetEnumerator()
        {
            return Enumerable.Empty<object>().GetEnumerator();
        }
    }
}
