/*
 * Keeps one shared table of naming descriptions keyed by map type, filled by LoadFromConfig and
 * read through the named properties. The table starts empty, so LoadFromConfig must run before any
 * property is read. Otherwise the lookup throws KeyNotFoundException, and the same happens for any
 * type the file leaves out.
 */
using System.Collections.Generic;
using System.Xml;

namespace LORVIVIO.Pipeline.PBR
{
    /// <summary>
    /// The naming conventions of the exported texture maps, read from namingConventions.xml.
    /// </summary>
    public static class TextureNamingConvention
    {
        private static Dictionary<string, NamingConventionDescription> _descriptions = new Dictionary<string, NamingConventionDescription>();

        public static NamingConventionDescription Albedo { get { return _descriptions["Albedo"]; } }
        public static NamingConventionDescription AlbedoAlpha { get { return _descriptions["AlbedoAlpha"]; } }
        public static NamingConventionDescription Alpha { get { return _descriptions["Alpha"]; } }
        public static NamingConventionDescription Normal { get { return _descriptions["Normal"]; } }
        public static NamingConventionDescription Emissive { get { return _descriptions["Emissive"]; } }
        public static NamingConventionDescription Height { get { return _descriptions["Height"]; } }
        public static NamingConventionDescription AmbientOcclusion { get { return _descriptions["AmbientOcclusion"]; } }
        public static NamingConventionDescription Translucency { get { return _descriptions["Translucency"]; } }
        public static NamingConventionDescription Roughness { get { return _descriptions["Roughness"]; } }
        public static NamingConventionDescription PBRMaterialMapA { get { return _descriptions["PBRMaterialMapA"]; } }
        public static NamingConventionDescription PBRMaterialMapB { get { return _descriptions["PBRMaterialMapB"]; } }

        /// <summary>
        /// Loads the descriptions, one Texture element each: type (the property above), name and
        /// suffix.
        /// </summary>
        public static void LoadFromConfig(string filename)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(filename);

            foreach (XmlNode node in doc.GetElementsByTagName("Texture"))
            {
                // Assigning through the indexer lets a later element with the same type replace an
                // earlier one. A second load overwrites matching types and keeps the rest. An
                // element lacking any of the three attributes throws when .Value is read.
                _descriptions[node.Attributes["type"].Value] = new NamingConventionDescription(
                    node.Attributes["name"].Value,
                    node.Attributes["suffix"].Value);
            }
        }
    }
}
