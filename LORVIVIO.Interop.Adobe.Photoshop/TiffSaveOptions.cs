/*
 * Wraps a Photoshop TIFF save-options object created on construction, ready to pass to a save call
 * such as Document.SaveAs. Its two flags read and write straight through to that object.
 */
namespace LORVIVIO.Interop.Adobe.Photoshop
{
    public sealed class TiffSaveOptions : ComWrapper, ISaveOptions
    {
        public TiffSaveOptions()
        {
            this.m_comObject = Microsoft.VisualBasic.Interaction.CreateObject("Photoshop.TiffSaveOptions");
        }

        public bool AlphaChannels
        {
            get { return (bool)m_comObject.AlphaChannels; }
            set { m_comObject.AlphaChannels = value; }
        }

        public bool Layers
        {
            get { return (bool)m_comObject.Layers; }
            set { m_comObject.Layers = value; }
        }
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
