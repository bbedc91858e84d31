#region Imports
using System;
using System.Collections.Generic;
#endregion // Imports

namespace LORVIVIO.Interop.Adobe.Photoshop
{

/// <summary>
/// Represents an Photoshop Documents collection.
/// </summary>
public sealed class Documents :
    List<Document>
{
    #region Member Data
    private dynamic m_comObject;
    #endregion // Member Data

    #region Properties

    /// <summary>
    /// Exposed as object rather than dynamic so callers get the raw COM collection without late
    /// binding leaking into their code.
    /// </summary>
    public object ComObject
    {
        get { return (m_comObject); }
    }
    #endregion // Properties

    #region Constructor(s)
    /// <summary>
    /// Constructor; from a COM object.
    /// </summary>
    public Documents(dynamic documentsComObject)
    {
        m_comObject = documentsComObject;
        // Enumerating the COM collection wraps each open document once, so the list starts in the
        // application's own order.
        foreach (dynamic docComObject in documentsComObject)
        {
            // The list is a snapshot taken at construction; documents opened or closed in the
            // application afterwards are not reflected until a new Documents is built.
            this.Add(new Document(docComObject));
        }
    }
    #endregion // Constructor(s)

    #region Photoshop API Methods
    /// <summary>
    /// Add a new document.
    /// </summary>
    /// <param name="width">Specify
    /// the width of the document.</param>
    /// <param name="height">Specify the height of the
    /// document.</param>
    /// <param name="resolution">Specify
    /// the document's resolution.</param>
    /// <param name="name">Specify a name
    /// for the new document. This is the name that appears in
    /// the title bar of the document window.</param>
    /// <param name="mode">Specify the document's
    /// color mode. The default is RGB (NewRGB).</param>
    /// <param name="initialFill">Specify the color that 
    /// fills the background layer of the new document
    /// (Transparent, back ground color, or white). 
    /// The default is DocumentFill.Transparent.</param>
    /// <param name="pixelAspectRatio">Specify the new
    ///  document's pixel aspect ratio. The default
    ///  pixel aspect ratio is 1, which is square pixels.</param>
    /// <param name="bitsPerChannel">Specify the bit depth
    /// of the new document (1 (bitmap), 8, 16, 32). 
    /// The default is Document16Bits.</param>
    /// <param name="colorProfileName">Specify the name
    /// of the color profile to use for the new document.
    /// By default, Photoshop converts the colors in the 
    /// document to match the working space defined in 
    /// Color Settings.</param>
    /// <returns>A new Document object.</returns>
    public Document Add(double width,
        double height,
        double resolution = 72,
        String name = "Untitled",
        NewDocumentMode mode = NewDocumentMode.NewRGB,
        DocumentFill initialFill = DocumentFill.Transparent,
        double pixelAspectRatio = 1.0,
        BitsPerChannelType bitsPerChannel = BitsPerChannelType.Document16Bits,
        string colorProfileName = "sRGB IEC61966-2.1")
    {
        // Arguments are passed positionally in the order the automation Add method expects;
        // reordering the parameters here would silently shift values into the wrong slots.
        Document doc = new Document(m_comObject.Add(width, height, resolution,
            name,
            mode,
            initialFill,
            pixelAspectRatio,
            bitsPerChannel,
            colorProfileName));
        // The new document is appended to this list as well, keeping the snapshot in step with the
        // document just created without re-reading the collection.
        this.Add(doc);
        return (doc);
    }
    #endregion // Photoshop API Methods
}

} // LORVIVIO.Interop.Adobe.Photoshop
