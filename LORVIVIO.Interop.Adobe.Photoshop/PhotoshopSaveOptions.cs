/*
 * Wraps a Photoshop-format save-options object created through COM and exposes five boolean flags
 * on it. The wrapper stores nothing itself. Every getter and setter goes straight to the COM
 * object made in the constructor, so a change reaches that object at once. The constructor must
 * succeed before any property can be used.
 */
using System;

namespace LORVIVIO.Interop.Adobe.Photoshop
{
    public sealed class PhotoshopSaveOptions : ComWrapper, ISaveOptions
    {
        public PhotoshopSaveOptions()
        {
            // CreateObject throws when the ProgID is not registered, so construction fails if the
            // editor is not installed.
            this.m_comObject = Microsoft.VisualBasic.Interaction.CreateObject("Photoshop.PhotoshopSaveOptions");
        }

        public bool AlphaChannels
        {
            // The value read from the COM object is cast to bool, so a read fails if the object
            // returns another type.
            get { return (bool)m_comObject.AlphaChannels; }
            set { m_comObject.AlphaChannels = value; }
        }

        public bool Annotations
        {
            get { return (bool)m_comObject.Annotations; }
            set { m_comObject.Annotations = value; }
        }

        public bool EmbedColorProfile
        {
            get { return (bool)m_comObject.EmbedColorProfile; }
            set { m_comObject.EmbedColorProfile = value; }
        }

        public bool Layers
        {
            get { return (bool)m_comObject.Layers; }
            set { m_comObject.Layers = value; }
        }

        public bool SpotColors
        {
            get { return (bool)m_comObject.SpotColors; }
            set { m_comObject.SpotColors = value; }
        }
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
