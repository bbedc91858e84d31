// A plain stand-in for Adobe Photoshop's automation objects, used where Photoshop cannot run:
// the save options handed to Document.SaveAs. Enumerated values come back as plain numbers.
using System;
using System.Runtime.InteropServices;

namespace PhotoshopStandIn
{
    [ComVisible(true), ProgId("Photoshop.PhotoshopSaveOptions")]
    public sealed class PhotoshopSaveOptions
    {
        public bool AlphaChannels { get; set; } = true;
        public bool Annotations { get; set; } = true;
        public bool EmbedColorProfile { get; set; } = true;
        public bool Layers { get; set; } = true;
        public bool SpotColors { get; set; } = true;
    }

    [ComVisible(true), ProgId("Photoshop.TiffSaveOptions")]
    public sealed class TiffSaveOptions
    {
        public bool AlphaChannels { get; set; } = true;
        public bool Layers { get; set; } = true;
    }

    [ComVisible(true), ProgId("Photoshop.TargaSaveOptions")]
    public sealed class TargaSaveOptions
    {
        private int m_resolution = 24; // TargaBitsPerPixel.Targa24Bits

        public bool AlphaChannels { get; set; } = true;
        public bool RLECompression { get; set; } = true;

        /// <summary>A TargaBitsPerPixel value, as a number. The stand-in always writes 32 bits.</summary>
        public object Resolution
        {
            get { return m_resolution; }
            set { m_resolution = Convert.ToInt32(value); }
        }
    }
}
