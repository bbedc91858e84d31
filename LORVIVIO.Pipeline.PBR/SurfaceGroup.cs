/*
 * A named group of surfaces keyed by surface name, filled by SurfaceManager.Load.
 */
using System.Collections.Generic;

namespace LORVIVIO.Pipeline.PBR
{
    public class SurfaceGroup
    {
        #region Variables
        private string m_name;
        private Dictionary<string, Surface> m_surfaces = new Dictionary<string, Surface>();
        #endregion

        #region Constructors
        public SurfaceGroup(string name)
        {
            m_name = name;
        }
        #endregion

        #region Properties
        public string Name
        {
            get { return m_name; }
        }

        public Dictionary<string, Surface> Surfaces
        {
            get { return m_surfaces; }
        }
        #endregion

        #region Methods
        public void AddSurface(Surface surface)
        {
            // Dictionary.Add throws ArgumentException for a second surface with the same name in
            // this group, and a null surface throws here.
            m_surfaces.Add(surface.Name, surface);
        }

        public Surface GetSurface(string surfaceName)
        {
            // An unknown name gives null instead of throwing.
            if (m_surfaces.ContainsKey(surfaceName))
                return m_surfaces[surfaceName];

            return null;
        }
        #endregion
    }
}
