using System;
using System.IO;
using System.Linq;

namespace LORVIVIO.Interop.Adobe.Photoshop
{
    /// <summary>
    /// A photoshop Document property wrapper.
    /// </summary>
    public sealed class Document : ComWrapper
    {
        #region Constructor

        /// <summary>
        /// Constructor that sets the initial com object pointer.
        /// </summary>
        /// <param name="doc"></param>
        public Document(dynamic doc)
            : base((object)doc)
        {
        }

        #endregion // Constructor

        #region Properties

        /// <summary>
        /// 
        /// </summary>
        public String Name
        {
            get { return (string)m_comObject.Name; }
        }

        /// <summary>
        /// 
        /// </summary>
        public String FullName
        {
            get
            {
                // Any exception from the COM property is turned into null, so callers cannot tell
                // a failed lookup from a null name.
                try
                {
                    return m_comObject.FullName;
                }
                catch (Exception)
                {
                    return (null);
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public double Width
        {
            // Width, Height and Resolution are read each time from the live document, so they
            // reflect any resize made since the last call.
            get { return (m_comObject.Width); }
        }
        
        /// <summary>
        /// 
        /// </summary>
        public double Height
        {
            get { return (m_comObject.Height); }
        }

        /// <summary>
        /// 
        /// </summary>
        public double Resolution
        {
            get { return (m_comObject.Resolution); }
        }

        /// <summary>
        /// 
        /// </summary>
        public String Metadata
        {
            // Reads and writes the Instructions field of the document info, not a separate
            // metadata store.
            get { return (m_comObject.Info.Instructions); }
            set { m_comObject.Info.Instructions = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        public ILayer ActiveLayer
        {
            get
            {
                // The wrapper type is chosen from the COM typename string; any other typename
                // gives null rather than throwing, so callers must check for null.
                if ("ArtLayer" == m_comObject.ActiveLayer.typename)
                {
                    return (new ArtLayer(m_comObject.ActiveLayer));
                }
                else if ("LayerSet" == m_comObject.ActiveLayer.typename)
                {
                    return (new LayerSet(m_comObject.ActiveLayer));
                }
                return (null);
            }
            set
            {   
                // Only the wrapped COM object is passed through; a null value throws here before
                // anything reaches the document.
                m_comObject.ActiveLayer = value.ComObject;
            }
        }

        /// <summary>
        /// Gets the ArtLayers collection for the document.
        /// </summary>
        public ArtLayers ArtLayers
        {
            get
            {
                // Each access wraps the live COM collection again, so successive reads give
                // different wrapper instances over the same document data.
                return (new ArtLayers(m_comObject.ArtLayers));
            }
        }
        
        /// <summary>
        /// Gets the LayerSets controller for the document.
        /// </summary>
        public LayerSets LayerSets
        {
            get
            {
                return (new LayerSets(m_comObject.LayerSets));
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public BitsPerChannelType BitsPerChannel
        {
            // The value goes through the dynamic binder, so the COM result must convert to
            // BitsPerChannelType, and a set sends the enum value straight to COM.
            get { return ((BitsPerChannelType)m_comObject.BitsPerChannel); }
            set { m_comObject.BitsPerChannel = value; }
        }

        /// <summary>
        /// Gets the information for this document.
        /// </summary>
        public DocumentInfo Info
        {
            get { return new DocumentInfo(m_comObject.Info); }
        }

        /// <summary>
        /// Gets the channels collection for this document.
        /// </summary>
        public Channels Channels
        {
            get { return new Channels(m_comObject.Channels); }
        }

        /// <summary>
        /// 
        /// </summary>
        public System.Array ActiveChannels
        {
            get 
            {
                // Builds the array from the COM ActiveChannels property, so what is read back is
                // what was last set.
                return new Channels(m_comObject.ActiveChannels).ToArray();
            }
            // The setter passes the array straight to the COM ActiveChannels property.
            set { m_comObject.ActiveChannels = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        public PathItems PathItems
        {
            get { return new PathItems(m_comObject.PathItems); }
        }

        /// <summary>
        /// 
        /// </summary>
        public Selection Selection
        {
            get { return (new Selection(m_comObject.Selection)); }
        }
        
        #endregion // Properties

        #region Controller Methods

        /// <summary>
        /// Crops the image to the rectangular area that is specified by the bounding box.
        /// </summary>
        /// <param name="left">
        /// An x coordinates of bounding box.
        /// </param>
        /// <param name="top">
        /// A y coordinates of bounding box.
        /// </param>
        /// <param name="right">
        /// An x coordinates of bounding box.
        /// </param>
        /// <param name="bottom">
        /// A y coordinates of bounding box.
        /// </param>
        /// <param name="angle">
        /// The rotation value for the selection (defaults to 0).  Positive values 
        /// (between 0 and 180 degrees) rotate the selection counterclockwise; 
        /// negative values (between 0 and -180 degrees) rotate it clockwise.
        /// </param>
        /// <remarks>
        /// This method currently does not work with Photoshop CC - it results in
        /// an error.
        /// http://forums.adobe.com/thread/1106756?start=0&amp;tstart=0
        /// </remarks>
        public void Crop(double left, double top, double right, double bottom, 
            double angle=0.0)
        {
            // Invoke the command.
            Application app = new Application();
            // Builds the action-descriptor form of a crop so the bounds, rotation angle and
            // aspect-ratio mode can be passed in one ExecuteAction call; a new Application wrapper
            // is created for the ID lookups and the call.
            int classID = app.CharIDToTypeID("Crop");
            ActionDescriptor descriptor = new ActionDescriptor();
            // The four edges go into a nested descriptor, which is stored on the outer one as a
            // rectangle object under this key.
            int toKeyID = app.CharIDToTypeID("T   ");
            ActionDescriptor rectangleDescriptor = new ActionDescriptor();
            // All four edges are tagged with the pixel unit, so left, top, right and bottom are
            // read as pixel coordinates whatever the document's ruler units are.
            int pixelUnitID = app.CharIDToTypeID("#Pxl");
            int topID = app.CharIDToTypeID("Top ");
            rectangleDescriptor.PutUnitDouble(topID, pixelUnitID, top);
            int leftID = app.CharIDToTypeID("Left");
            rectangleDescriptor.PutUnitDouble(leftID, pixelUnitID, left);
            int bottomID = app.CharIDToTypeID("Btom");
            rectangleDescriptor.PutUnitDouble(bottomID, pixelUnitID, bottom);
            int rightID = app.CharIDToTypeID("Rght");
            rectangleDescriptor.PutUnitDouble(rightID, pixelUnitID, right);
            int rectangleID = app.CharIDToTypeID("Rctn");
            descriptor.PutObject(toKeyID, rectangleID, rectangleDescriptor);
            int angleID = app.CharIDToTypeID("Angl");
            int angleUnitID = app.CharIDToTypeID("#Ang");
            // The angle is tagged with the angle unit; the default of 0 gives an unrotated crop.
            descriptor.PutUnitDouble(angleID, angleUnitID, angle);
            int deleteID = app.CharIDToTypeID("Dlt ");
            // The Boolean stored under this key is always true here.
            descriptor.PutBoolean(deleteID, true);
            int keyMode = app.StringIDToTypeID("cropAspectRatioModeKey");
            int aspectRatioModeClassID = app.StringIDToTypeID("cropAspectRatioModeClass");
            int pureAspectRatioID = app.StringIDToTypeID("pureAspectRatio");
            // Always sends the pure-aspect-ratio crop mode; callers cannot choose another mode.
            descriptor.PutEnumerated(keyMode, aspectRatioModeClassID, pureAspectRatioID);
            int constrainProportionsID = app.CharIDToTypeID("CnsP");
            // The Boolean stored under this key is always false here.
            descriptor.PutBoolean(constrainProportionsID, false);
            // Runs with dialogs suppressed so automation does not stop for user input.
            app.ExecuteAction(classID, descriptor, DialogModes.DisplayNoDialogs);
        }

        /// <summary>
        /// Duplicates a document.
        /// </summary>
        /// <param name="name">File name of the duplicate.</param>
        /// <param name="mergeLayersOnly">
        /// Indicates whether to merge layers while duplicating the document. True to 
        /// merge layers; false if not. 
        /// </param>
        /// <returns>Duplicated Document object.</returns>
        public Document Duplicate(String name, bool mergeLayersOnly = false)
        {
            // The duplicate is a separate document with its own wrapper; closing or saving it does
            // not affect this one.
            return new Document(m_comObject.Duplicate(name, mergeLayersOnly));
        }

        /// <summary>
        /// Changes the height, width, or resolution of an image without resampling.
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="resolution"></param>
        /// <param name="resampleMethod"></param>
        /// <param name="amount">Only used for Photoshop Creative Cloud</param>
        public void ResizeImage(double width, double height, double resolution,
            ResampleMethod resampleMethod, double amount)
        {
            Application app = new Application();
            // The five-argument form, which passes amount, is used only when the application
            // reports the Creative Cloud version; other versions get the four-argument form and
            // amount is ignored.
            if (app.Version == PhotoshopVersion.CreativeCloud)
            {
                m_comObject.ResizeImage(width, height, resolution, resampleMethod,
                    amount);
            }
            else
            {
                m_comObject.ResizeImage(width, height, resolution, resampleMethod);
            }
        }

        /// <summary>
        /// Closes the document.
        /// </summary>
        /// <param name="options"></param>
        public void Close(SaveOptions options = SaveOptions.DoNotSaveChanges)
        {   
            // By default the document closes without saving, so unsaved changes are discarded.
            m_comObject.Close(options);
        }

        /// <summary>
        /// Pastes the contents of the clipboard into the center of the document.
        /// </summary>
        /// <param name="intoSelection">
        /// True to paste into selection; false if not.
        /// </param>
        /// <returns>ArtLayer with the pasted image.</returns>
        public ArtLayer Paste(bool intoSelection = true)
        {
            // The COM result is always wrapped as an ArtLayer; with the default, the paste goes
            // into the current selection.
            return new ArtLayer(m_comObject.Paste(intoSelection));
        }

        /// <summary>
        /// Saves the document with a new name and, optionally, a new file format.
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="options"></param>
        /// <param name="asCopy"></param>
        /// <param name="extensionType"></param>
        public void SaveAs(String filename, ISaveOptions options, 
            bool asCopy = false, ExtensionType extensionType = ExtensionType.LowerCase)
        {
            // Takes the COM object from the options wrapper, so options must not be null.
            m_comObject.SaveAs(filename, options.ComObject, asCopy, extensionType);
        }

        /// <summary>
        /// Saves the document with a new name and, optionally, a new file format.
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="saveDocumentType"></param>
        /// <param name="asCopy"></param>
        /// <param name="extensionType"></param>
        public void SaveAs(String filename, SaveDocumentType saveDocumentType, 
            bool asCopy = false, ExtensionType extensionType = ExtensionType.LowerCase)
        {
            // This overload passes the document type in the slot where the other overload passes a
            // save-options object.
            m_comObject.SaveAs(filename, saveDocumentType, asCopy, extensionType);
        }

        /// <summary>
        /// Saves the document using its existing name, file location, and file format.
        /// </summary>
        public void Save()
        {
            m_comObject.Save();
        }
        
        #endregion // Controller Methods
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
