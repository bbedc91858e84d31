/*
 * Wraps a Targa save-options object created through COM. Each property reads or writes the
 * same-named property on the object made in the constructor and keeps no copy.
 */
using System;

namespace LORVIVIO.Interop.Adobe.Photoshop
{
    public sealed class TargaSaveOptions : ComWrapper, ISaveOptions
    {
        public TargaSaveOptions()
        {
            this.m_comObject = Microsoft.VisualBasic.Interaction.CreateObject("Photoshop.TargaSaveOptions");
        }

        public bool AlphaChannels
        {
            get { return (bool)m_comObject.AlphaChannels; }
            set { m_comObject.AlphaChannels = value; }
        }

        public TargaBitsPerPixel Resolution
        {
            // The value read back is cast to the enum type, and the setter hands the enum value to
            // the COM object unchanged.
            get { return (TargaBitsPerPixel)m_comObject.Resolution; }
            set { m_comObject.Resolution = value; }
        }

        public bool RLECompression
        {
            get { return (bool)m_comObject.RLECompression; }
            set { m_comObject.RLECompression = value; }
        }
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
