/*
 * One material surface read from the surface file: its names, mask and albedo colors, gray
 * roughness, metalness and sheen values, flags and preview images, plus Photoshop layers that
 * other code attaches at runtime. The constructor derives every value; afterwards the public
 * setters cover only the layers and the current image index.
 */
using System.Collections.Generic;
using System.Drawing;

using LORVIVIO.Interop.Adobe.Photoshop;

namespace LORVIVIO.Pipeline.PBR
{
    public class Surface
    {
        #region Variables

        private string m_name;
        private string m_fullName;
        private string m_group;
        private string m_modifierFullName;

        private Color m_maskColor;
        private Color m_albedoColor;
        /// <summary>
        /// Roughness, metalness and sheen are kept as gray colors, each channel being the 0-1 value
        /// scaled to 0-255.
        /// </summary>
        private Color m_roughness;
        private Color m_metalness;
        private Color m_sheen;
        private double m_roughnessModLimit;

        private bool m_isMetal;
        private bool m_isSheen;

        /// <summary>
        /// Preview image paths; ImageFilename reads the one at m_currentImageIdx, so the list must
        /// be non-null and non-empty when it is read.
        /// </summary>
        private List<string> m_imageFilenames;
        private int m_currentImageIdx;

        //Runtime properties
        private ArtLayer m_layer;
        /// <summary>
        /// Runtime layers stay null until other code assigns them through the properties.
        /// </summary>
        private LayerSet m_roughnessModifierLayer;

        // User Specified Root Layer Group
        private LayerSet m_rootLayer;
        #endregion

        #region Constructors
        public Surface(	string name,
                        string group,
                        Color maskColor,
                        Color albedoColor,
                        float roughness = 0.0f,
                        float metalness = 0.0f,
                        float sheen = 0.0f,
                        float roughnessModLimit = 0.2f,
                        List<string> imageFilenames = null,
                        bool isMetal = false,
                        bool isSheen = false
                    )
        {
            m_name = name;
            m_group = group;
            // The full name joins group and name with a dot: group "Metal" and name "Steel" give
            // "Metal.Steel" and, with the current prefix, the modifier name "[Modifier]
            // Metal.Steel". SurfaceManager.GetSurface(string) splits these back into the two
            // parts.
            m_fullName = group + "." + name;
            m_modifierFullName = $"{SurfaceManager.ModifierPrefix}{m_fullName}";


            m_maskColor = maskColor;            
            // A value v gives a gray of (int)(v*255), truncated: 0.5 gives 127.5, stored as
            // (127,127,127). A value that scales outside 0-255, such as -0.1 or 1.1, makes
            // Color.FromArgb throw ArgumentException.
            m_roughness = Color.FromArgb((int)(roughness * 255.0f), (int)(roughness * 255.0f), (int)(roughness * 255.0f));
            m_metalness = Color.FromArgb((int)(metalness * 255.0f), (int)(metalness * 255.0f), (int)(metalness * 255.0f));
            m_sheen = Color.FromArgb((int)(sheen * 255.0f), (int)(sheen * 255.0f), (int)(sheen * 255.0f));
            m_albedoColor = albedoColor;
            m_roughnessModLimit = roughnessModLimit;

            m_isMetal = isMetal;
            m_isSheen = isSheen;

            // The list is kept by reference, so the caller's later changes to it show through
            // ImageFilenames.
            m_imageFilenames = imageFilenames;
            m_currentImageIdx = 0;
        }
        #endregion

        #region Properties
        public ArtLayer Layer
        {
            get { return m_layer; }
            set { m_layer = value; }
        }

        public LayerSet RoughnessModifierLayer
        {
            get { return m_roughnessModifierLayer; }
            set { m_roughnessModifierLayer = value; }
        }

        public LayerSet RootLayer
        {
            get { return m_rootLayer; }
            set { m_rootLayer = value; }
        }

        public string Name
        {
            get { return m_name; }
        }

        public string FullName
        {
            get { return m_fullName; }
        }

        public string ModifierFullName
        {
            get { return m_modifierFullName; }
        }

        public string ImageFilename
        {
            get { return m_imageFilenames[m_currentImageIdx]; }
        }

        public List<string> ImageFilenames
        {
            get { return m_imageFilenames; }
        }

        public int CurrentImageIndex
        {
            get { return m_currentImageIdx; }
            // Out-of-range indexes wrap to the other end instead of clamping: with 3 images, -1 or
            // -5 becomes 2, and 3 or 7 becomes 0. With a null list, any set throws
            // NullReferenceException.
            set
            {
                m_currentImageIdx = value;
                if(m_currentImageIdx < 0)
                {
                    m_currentImageIdx = m_imageFilenames.Count - 1;
                }
                else if(m_currentImageIdx > m_imageFilenames.Count - 1)
                {
                    m_currentImageIdx = 0;
                }
            }
        }

        public string Group
        {
            get { return m_group; }
        }

        public Color MaskColor
        {
            get { return m_maskColor; }
        }

        public Color AlbedoColor
        {
            get { return m_albedoColor; }
        }

        public Color Roughness
        {
            get { return m_roughness; }
        }

        public double RoughnessModifierLimit
        {
            get { return m_roughnessModLimit; }
        }

        public Color Metalness
        {
            get { return m_metalness; }
        }

        public Color Sheen
        {
            get { return m_sheen; }
        }

        public bool IsMetal
        {
            get { return m_isMetal; }
        }

        public bool IsSheen
        {
            get { return m_isSheen; }
        }
        #endregion
    }
}
