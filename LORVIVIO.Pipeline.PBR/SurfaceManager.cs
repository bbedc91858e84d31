/*
 * A static registry of surfaces read from materialSurfaces.xml under the configured tools root.
 * Load rebuilds two indexes: groups by name, each holding its surfaces by name, and every surface
 * by the raw text of its mask color. The lookups only read these indexes, so they return null or
 * an empty list until Load has run. Both indexes hold the same Surface objects, and a surface
 * whose mask color repeats an earlier one enters neither.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml;

using LORVIVIO.Base.Configuration;

namespace LORVIVIO.Pipeline.PBR
{
    public static class SurfaceManager
    {
        #region Variables
        private static IConfig _config = ConfigFactory.CreateConfig();
        private static Dictionary<string, SurfaceGroup> _surfaceGroups = new Dictionary<string, SurfaceGroup>();
        /// <summary>
        /// These paths are fixed when the class is first used, from ToolsRoot of the config created
        /// above; field order matters because each path builds on the one before.
        /// </summary>
        private static string _materialsRoot = _config.ToolsRoot + "\\techart\\etc\\config\\material";
        private static string _imagesRoot = _materialsRoot + "\\images";
        private static string _defaultImage = _imagesRoot + "\\default.png";
        private static string _modifierPrefix = "[Modifier] ";
        /// <summary>
        /// Keyed by the maskRGB attribute text exactly as written, such as "255,0,0", so "255, 0,
        /// 0" would be a different key.
        /// </summary>
        private static Dictionary<string, Surface> _allSurfaces = new Dictionary<string, Surface>();    
        #endregion

        #region Properties
        public static string ModifierPrefix
        {
            get { return _modifierPrefix; }
        }

        public static string MaterialsRoot
        {
            get { return _materialsRoot; }
        }

        public static string ImagesRoot
        {
            get { return _imagesRoot; }
        }

        public static Dictionary<string, SurfaceGroup> Groups
        {
            get { return _surfaceGroups; }
        }
        #endregion

        #region Load
        /// <summary>
        /// Calling Load again clears the groups and the surfaces by mask, then reads the file anew.
        /// </summary>
        public static void Load()
        {
            string surfaceFilename = _materialsRoot + "\\materialSurfaces.xml";
            _surfaceGroups.Clear();
            _allSurfaces.Clear();

            // Perforce magic
            if (Photoshop.UseSourceControl)
            {
                // Any failure to connect or sync is ignored, and the local copy of the file is
                // read.
                try
                {
                    LORVIVIO.SourceControl.Perforce.P4 p4 = new LORVIVIO.SourceControl.Perforce.P4();
                    p4.Connect();
                    p4.Run("sync", surfaceFilename);
                }
                catch { }
            }

            XmlDocument doc = new XmlDocument();
            // This throws if the file is missing or not well-formed XML, after the indexes have
            // already been cleared.
            doc.Load(surfaceFilename);

            // Groups
            XmlNodeList groupNodeList = doc.GetElementsByTagName("Group");
            foreach (XmlNode groupNode in groupNodeList)
            {
                // The group name is the first attribute's value, whatever that attribute is
                // called.
                string groupName = groupNode.Attributes[0].Value;
                SurfaceGroup surfaceGroup = new SurfaceGroup(groupName);

                // Surfaces (comments among them are passed over)
                foreach (XmlNode surfaceNode in groupNode.ChildNodes.OfType<XmlElement>())
                {
                    // These six attributes are required: the indexer returns null for a missing
                    // one, so .Value throws NullReferenceException.
                    string surfaceName = surfaceNode.Attributes["name"].Value;
                    string maskRGB = surfaceNode.Attributes["maskRGB"].Value;
                    // The file's values use "." as the decimal separator, whatever the machine's
                    // culture.
                    float roughness = float.Parse(surfaceNode.Attributes["roughness"].Value, CultureInfo.InvariantCulture);
                    float metalness = float.Parse(surfaceNode.Attributes["metalness"].Value, CultureInfo.InvariantCulture);
                    float sheen = float.Parse(surfaceNode.Attributes["sheen"].Value, CultureInfo.InvariantCulture);
                    float roughnessModLimit = float.Parse(surfaceNode.Attributes["roughnessModLimit"].Value, CultureInfo.InvariantCulture);

                    // maskRGB is split on commas and each part parsed as an integer; the first
                    // three make the color, so "128,64,0" gives (128,64,0). Fewer than three parts
                    // throw, and any extra parts are ignored.
                    string[] maskRGBArr = maskRGB.Split(',');
                    List<int> maskRGBList = new List<int>();
                    foreach (string rgb in maskRGBArr)
                    {
                        maskRGBList.Add(int.Parse(rgb));
                    }

                    Color mask = System.Drawing.Color.FromArgb(maskRGBList[0], maskRGBList[1], maskRGBList[2]);
                    // Without an albedoRGB attribute the albedo stays transparent black with alpha
                    // 0; with one it is parsed like the mask and is opaque.
                    Color albedo = System.Drawing.Color.FromArgb(0, 0, 0, 0);

                    // Albedo Color
                    XmlNode albedoNode = surfaceNode.Attributes.GetNamedItem("albedoRGB");
                    if (albedoNode != null)
                    {
                        string albedoRGB = albedoNode.Value;
                        string[] albedoRGBArr = albedoRGB.Split(',');
                        List<int> albedoRGBList = new List<int>();
                        foreach (string rgb in albedoRGBArr)
                        {
                            albedoRGBList.Add(int.Parse(rgb));
                        }

                        albedo = System.Drawing.Color.FromArgb(albedoRGBList[0], albedoRGBList[1], albedoRGBList[2]);
                    }

                    XmlNode isMetalNode = surfaceNode.Attributes.GetNamedItem("isMetal");
                    XmlNode isSheenNode = surfaceNode.Attributes.GetNamedItem("isSheen");

                    // Convert.ToBoolean accepts "true" or "false" in any case and throws
                    // FormatException for other text such as "1".
                    bool isMetal = false;
                    bool isSheen = false;
                    if (isMetalNode != null)
                        isMetal = System.Convert.ToBoolean(isMetalNode.Value);
                    if (isSheenNode != null)
                        isSheen = System.Convert.ToBoolean(isSheenNode.Value);

                    List<string> filenames = new List<string>();

                    DirectoryInfo directoryInfo = new DirectoryInfo(_imagesRoot);
                    // The image "Group.Name.png" and every variant image, such as "Group.Name_02.png";
                    // when there are none, the single default image is used so ImageFilename always
                    // has an entry.
                    string filename = $"{groupName}.{surfaceName}";
                    // Matches for the exact name come before the variants, and the variant pattern
                    // needs the underscore, so "Group.Name2.png" is not picked up.
                    FileInfo[] filenamesInfo = directoryInfo.GetFiles(filename + ".png").Concat(directoryInfo.GetFiles(filename + "_*.png")).ToArray();
                    if(filenamesInfo.Length == 0)
                    {
                        filenames.Add(_defaultImage);
                    }
                    else
                    {
                        foreach(FileInfo filenameInfo in filenamesInfo)
                        {
                            filenames.Add(filenameInfo.FullName);
                        }
                    }

                    Surface surface = new Surface(surfaceName, groupName, mask, albedo, roughness, metalness, sheen, roughnessModLimit, filenames, isMetal, isSheen);

                    // The first surface with a given mask text wins; a later duplicate goes into
                    // neither index, and a message box is shown for it while Load waits.
                    if (!_allSurfaces.ContainsKey(maskRGB))
                    {
                        _allSurfaces.Add(maskRGB, surface);
                        surfaceGroup.AddSurface(surface);
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("The surface named \"" + surface.FullName + "\" is using a duplicated Mask RGB color!  Cannot recognize this surface until a unique Mask RGB color is defined.  This can be resolved by editing the following file:\n\n" + surfaceFilename, "Solvitra");
                    }
                }


                // A second group with the same name makes Dictionary.Add throw, leaving the groups
                // read before it loaded.
                _surfaceGroups.Add(groupName, surfaceGroup);
            }
        }
        #endregion

        #region Methods
        public static SurfaceGroup GetGroup(string groupName)
        {
            if (_surfaceGroups.ContainsKey(groupName))
                return _surfaceGroups[groupName];

            return null;
        }

        public static Surface GetSurface(string fullName)
        {
            // The name is split on every dot and only the first two parts are used: "[Modifier]
            // Metal.Steel" becomes group "Metal" once the prefix is removed, and surface "Steel".
            // A name with no dot gives null, and a null name throws.
            if (fullName.Contains('.'))
            {
                string[] names = fullName.Split('.');

                // Surfaces named as "[Modifier] groupName.surfaceName" will be returned properly
                if (names[0].StartsWith(_modifierPrefix))
                    names[0] = names[0].Substring(_modifierPrefix.Length, names[0].Length - _modifierPrefix.Length);

                return GetSurface(names[0], names[1]);
            }

            return null;
        }

        /// <summary>
        /// Null when either the group, or the surface within it, is unknown.
        /// </summary>
        public static Surface GetSurface(string groupName, string surfaceName)
        {
            if(_surfaceGroups.ContainsKey(groupName))
            {
                SurfaceGroup surfaceGroup = _surfaceGroups[groupName];
                if (surfaceGroup.Surfaces.ContainsKey(surfaceName))
                    return surfaceGroup.Surfaces[surfaceName];
            }

            return null;
        }

        /// <summary>
        /// Null for an unknown mask text; the argument must match the file's spelling of it.
        /// </summary>
        public static Surface GetSurfaceByMaskColor(string maskRgb)
        {
            if (_allSurfaces.ContainsKey(maskRgb))
            {
                return _allSurfaces[maskRgb];
            }

            return null;
        }

        /// <summary>
        /// Builds a new list on each call by walking the groups and then their surfaces; the
        /// Surface objects in it are the registry's own.
        /// </summary>
        public static List<Surface> GetAllSurfaces()
        {
            List<Surface> surfaces = new List<Surface>();
            foreach(SurfaceGroup surfaceGroup in _surfaceGroups.Values)
            {
                foreach(Surface surface in surfaceGroup.Surfaces.Values)
                {
                    surfaces.Add(surface);
                }
            }

            return surfaces;
        }
        #endregion

    }
}
