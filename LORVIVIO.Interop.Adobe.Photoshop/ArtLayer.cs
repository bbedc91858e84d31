/*
 * Wraps a layer COM object as a typed layer. The constructor hands the object to the ComWrapper
 * base, and every property and method forwards to it through m_comObject. Member names are
 * resolved at runtime, so a mismatch fails only when that member is used.
 */
using Microsoft.CSharp.RuntimeBinder;
namespace LORVIVIO.Interop.Adobe.Photoshop
{
    public sealed class ArtLayer : ComWrapper, ILayer
    {
        public ArtLayer(object artLayer)
            : base(artLayer)
        {
        }
        public string Name
        {
            get
            {
                return m_comObject.Name;
            }
            set
            {
                m_comObject.Name = value;
            }
        }
        public bool Visible
        {
            get
            {
                return m_comObject.Visible;
            }
            set
            {
                m_comObject.Visible = value;
            }
        }
        public LayerKind Kind
        {
            get
            {
                // The COM object returns an untyped value, so it is cast to LayerKind here; the
                // setter passes the enum through unchanged.
                return (LayerKind)m_comObject.Kind;
            }
            set
            {
                m_comObject.Kind = value;
            }
        }
        public bool IsBackgroundLayer
        {
            get
            {
                return m_comObject.IsBackgroundLayer;
            }
            set
            {
                m_comObject.IsBackgroundLayer = value;
            }
        }
        public double Opacity
        {
            get
            {
                return m_comObject.Opacity;
            }
            set
            {
                m_comObject.Opacity = value;
            }
        }
        public double FillOpacity
        {
            get
            {
                return m_comObject.FillOpacity;
            }
            set
            {
                m_comObject.FillOpacity = value;
            }
        }
        public BlendMode BlendMode
        {
            get
            {
                // As with Kind, only the read needs a cast back to BlendMode.
                return (BlendMode)m_comObject.BlendMode;
            }
            set
            {
                m_comObject.BlendMode = value;
            }
        }
        public bool AllLocked
        {
            get
            {
                return m_comObject.AllLocked;
            }
            set
            {
                m_comObject.AllLocked = value;
            }
        }
        public ArtLayer Duplicate(ILayer relativeObject, ElementPlacement insertLocation)
        {
            // Whatever the COM call returns is wrapped in a new ArtLayer. A null relativeObject
            // throws before the call, because its ComObject is read first.
            return new ArtLayer(m_comObject.Duplicate(relativeObject.ComObject, insertLocation));
        }
        public void Move(ILayer relativeObject, ElementPlacement insertLocation)
        {
            // The target position is given relative to another layer's underlying COM object, so
            // only the raw object crosses to COM.
            m_comObject.Move(relativeObject.ComObject, insertLocation);
        }
        public void Invert()
        {
            m_comObject.Invert();
        }
        public void Clear()
        {
            m_comObject.Clear();
        }
    } // LORVIVIO.Interop.Adobe.Photoshop.ArtLayer
} // LORVIVIO.Interop.Adobe.Photoshop
