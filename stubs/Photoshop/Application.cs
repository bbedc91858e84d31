// A plain stand-in for Adobe Photoshop's automation objects, used where Photoshop cannot run:
// the application, its documents collection and preferences, and the Action Manager actions
// that the wrappers send. There is one application per process: every Application object made
// by CreateObject("Photoshop.Application") shares the same documents, clipboard and settings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace PhotoshopStandIn
{
    [ComVisible(true), ProgId("Photoshop.Application")]
    public sealed class Application
    {
        // Ids given to string ids start here, below every char id (four printable characters).
        private const int FirstStringID = 0x1000;

        private static readonly List<Document> s_documents = new List<Document>();
        private static readonly Dictionary<string, int> s_stringIDs = new Dictionary<string, int>();
        private static readonly Preferences s_preferences = new Preferences();
        private static Document s_activeDocument;
        private static Rgb s_foregroundColor = new Rgb(0, 0, 0);

        // The actions that change nothing the stand-in keeps, beyond those ExecuteAction carries out.
        private static readonly int[] s_acceptedEvents =
            new[] { "setd", "Mk  ", "slct", "Dlt ", "GrpL", "ClrR", "Crop" }.Select(CharID).ToArray();

        /// <summary>What Selection.Copy put there: a colour, or the values of the channels copied.</summary>
        internal static double[] Clipboard { get; set; }

        #region Automation members

        /// <summary>Creative Cloud 2014, the newest version the wrappers know.</summary>
        public string Version
        {
            get { return "15.0"; }
        }

        public Documents Documents
        {
            get { return new Documents(s_documents); }
        }

        public object ActiveDocument
        {
            get { return ActiveDoc; }
            set
            {
                if (!s_documents.Contains(value as Document))
                    throw new COMException("The document is not open.");
                s_activeDocument = (Document)value;
            }
        }

        public Preferences Preferences
        {
            get { return s_preferences; }
        }

        /// <summary>A copy of the foreground colour; setting it takes a copy.</summary>
        public object ForegroundColor
        {
            get { return new SolidColor { Value = s_foregroundColor }; }
            set { s_foregroundColor = ((SolidColor)value).Value; }
        }

        /// <summary>Opens a .psd written by the stand-in, or a .tif, .tga or .png; it becomes active.</summary>
        public Document Open(string document)
        {
            Document doc = DocumentFiles.Open(document);
            AddDocument(doc);
            return doc;
        }

        public int CharIDToTypeID(string charID)
        {
            return CharID(charID);
        }

        public int StringIDToTypeID(string stringID)
        {
            return StringID(stringID);
        }

        /// <summary>
        /// Carries out making a solid fill layer, setting the active fill layer's colour and making
        /// a selection; accepts the other actions the wrappers send without change.
        /// </summary>
        public void ExecuteAction(int eventID, object descriptor, object displayDialogs)
        {
            ActionDescriptor action = (ActionDescriptor)descriptor;
            ActionReference.Entry target = action.Has(CharID("null"))
                ? ((ActionReference)action.Get(CharID("null"))).Entries.FirstOrDefault() : null;
            int targetClass = target != null ? target.DesiredClass : 0;
            if (eventID == CharID("Mk  ") && targetClass == StringID("contentLayer"))
            {
                Document doc = ActiveDoc;
                ActionDescriptor settings = action.GetObjectValue(CharID("Usng")).GetObjectValue(CharID("Type"));
                ArtLayer layer = new ArtLayer(doc, doc.NextLayerName("Color Fill")) { Kind = ArtLayer.SolidFillLayer, Colour = ColourIn(settings) };
                doc.AddAboveActive(layer);
            }
            else if (eventID == CharID("setd") && targetClass == StringID("contentLayer"))
            {
                ArtLayer layer = ActiveDoc.ActiveLayer as ArtLayer;
                if (layer == null || (int)layer.Kind != ArtLayer.SolidFillLayer)
                    throw new COMException("The active layer is not a fill layer.");
                layer.Colour = ColourIn(action.GetObjectValue(CharID("T   ")));
            }
            else if (eventID == CharID("setd") && targetClass == CharID("Chnl") && Equals(target.Value, CharID("fsel")))
            {
                ActiveDoc.HasSelection = true;
            }
            else if (!s_acceptedEvents.Contains(eventID))
            {
                throw new NotSupportedException("The stand-in does not carry out action " + eventID + ".");
            }
        }

        /// <summary>
        /// Of the target layer: its "adjustment" list when it is a fill layer. Of the target
        /// document: a "TrgP" of -1, as no path is targeted.
        /// </summary>
        public ActionDescriptor ExecuteActionGet(object reference)
        {
            int targetClass = ((ActionReference)reference).Entries.First().DesiredClass;
            ActionDescriptor result = new ActionDescriptor();
            if (targetClass == CharID("Lyr "))
            {
                ArtLayer layer = ActiveDoc.ActiveLayer as ArtLayer;
                if (layer != null && (int)layer.Kind == ArtLayer.SolidFillLayer && layer.Colour.HasValue)
                {
                    ActionDescriptor colour = new ActionDescriptor();
                    colour.PutDouble(CharID("Rd  "), layer.Colour.Value.R);
                    colour.PutDouble(CharID("Grn "), layer.Colour.Value.G);
                    colour.PutDouble(CharID("Bl  "), layer.Colour.Value.B);
                    ActionDescriptor adjustment = new ActionDescriptor();
                    adjustment.PutObject(StringID("color"), CharID("RGBC"), colour);
                    ActionList adjustments = new ActionList();
                    adjustments.Add(adjustment);
                    result.Put(StringID("adjustment"), adjustments);
                }
            }
            else if (targetClass == CharID("Dcmn"))
            {
                // The stand-in keeps no paths, so none is targeted; with no document open this throws.
                _ = ActiveDoc;
                result.PutInteger(CharID("TrgP"), -1);
            }
            else
            {
                throw new NotSupportedException("The stand-in cannot describe class " + targetClass + ".");
            }
            return result;
        }

        /// <summary>Closes every document without saving and empties the clipboard.</summary>
        public void Quit()
        {
            s_documents.Clear();
            s_activeDocument = null;
            Clipboard = null;
        }

        #endregion

        private static Document ActiveDoc
        {
            get { return s_activeDocument ?? throw new COMException("There is no document open."); }
        }

        internal static void AddDocument(Document doc)
        {
            s_documents.Add(doc);
            s_activeDocument = doc;
        }

        internal static void RemoveDocument(Document doc)
        {
            if (!s_documents.Remove(doc))
                throw new COMException("The document is not open.");
            if (s_activeDocument == doc)
                s_activeDocument = s_documents.LastOrDefault();
        }

        /// <summary>The four characters, first one highest, as Photoshop makes a char id.</summary>
        private static int CharID(string charID)
        {
            if (charID == null || charID.Length != 4)
                throw new ArgumentException("A char id has four characters: \"" + charID + "\".");
            return (charID[0] << 24) | (charID[1] << 16) | (charID[2] << 8) | charID[3];
        }

        private static int StringID(string stringID)
        {
            int id;
            if (!s_stringIDs.TryGetValue(stringID, out id))
            {
                id = FirstStringID + s_stringIDs.Count;
                s_stringIDs.Add(stringID, id);
            }
            return id;
        }

        private static Rgb ColourIn(ActionDescriptor settings)
        {
            ActionDescriptor colour = settings.GetObjectValue(CharID("Clr "));
            return new Rgb(colour.GetUnitDoubleValue(CharID("Rd  ")), colour.GetUnitDoubleValue(CharID("Grn ")), colour.GetUnitDoubleValue(CharID("Bl  ")));
        }
    }

    /// <summary>The open documents, in the order they were opened.</summary>
    public sealed class Documents : IEnumerable
    {
        // DocumentFill.Transparent; White and BackgroundColor (white) give a white background.
        private const int Transparent = 3;

        private readonly List<Document> m_documents;

        internal Documents(List<Document> documents)
        {
            m_documents = documents;
        }

        public int Count
        {
            get { return m_documents.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return m_documents.ToList().GetEnumerator();
        }

        /// <summary>
        /// A new active document (sizes in pixels): with a white background layer, or with one
        /// empty "Layer 1" when the fill is transparent.
        /// </summary>
        public Document Add(double width, double height, double resolution, string name, object mode,
            object initialFill, double pixelAspectRatio, object bitsPerChannel, string colorProfileName)
        {
            Document doc = new Document(name, width, height, resolution, Convert.ToInt32(bitsPerChannel));
            if (Convert.ToInt32(initialFill) == Transparent)
                doc.AddOnTop(new ArtLayer(doc, doc.NextLayerName("Layer")), null);
            else
                doc.AddOnTop(new ArtLayer(doc, "Background") { IsBackgroundLayer = true, Colour = Rgb.White }, null);
            Application.AddDocument(doc);
            return doc;
        }
    }

    public sealed class Preferences
    {
        private int m_rulerUnits = 2; // Units.Inches, Photoshop's own default

        /// <summary>A Units value, as a number. The stand-in takes every size as pixels.</summary>
        public object RulerUnits
        {
            get { return m_rulerUnits; }
            set { m_rulerUnits = Convert.ToInt32(value); }
        }
    }
}
