/*
 * Loads detail map definitions from an XML file into named groups and gives each detail map a
 * thumbnail. DetailMapManager.Load clears the shared static dictionary and syncs the XML file
 * through Perforce when Photoshop.UseSourceControl is set. For each DetailMapGroup element it
 * opens one strip image and cuts a 128 by 64 tile per DetailMap by its ID. SetThumbnail turns each
 * tile into a BitmapImage, and GetGroup and Groups read the result, so Load must run first.
 */
using LORVIVIO.Base.Configuration;
using LORVIVIO.SourceControl.Perforce;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;
using System.Xml;

namespace LORVIVIO.Pipeline.PBR
{
    /// <summary>
    /// Represents a detail map
    /// </summary>
    public class DetailMapGroup
    {
        private String m_name;
        private List<DetailMap> m_detailMaps;

        /// <summary>
        /// Group constructor
        /// </summary>
        /// <param name="name"></param>
        public DetailMapGroup(String name)
        {
            m_name = name;
            m_detailMaps = new List<DetailMap>();
        }

        /// <summary>
        /// Group name
        /// </summary>
        public String Name
        {
            get
            {
                return m_name;
            }
        }

        /// <summary>
        /// Group detail map list
        /// </summary>
        public IEnumerable<DetailMap> DetailMaps
        {
            get
            {
                // Returns a copy so callers cannot change the group's list; only Add does.
                return m_detailMaps.ToArray();
            }
        }

        public void Add(DetailMap detailMap)
        {
            m_detailMaps.Add(detailMap);
        }
    }

    public class DetailMap
    {
        private String m_name;
        private String m_layerName;
        private int m_value;
        private int m_id;
        private BitmapImage m_thumbnail;

        public DetailMap(String name, int value, int id)
        {
            m_name = name;
            m_value = value;
            m_id = id;
            // Label combining name and ID, e.g. name Rust with ID 3 gives "Rust (ID:3)".
            m_layerName = String.Format("{0} (ID:{1})", name, id);
        }

        public String Name
        {
            get
            {
                return m_name;
            }
        }

        public String LayerName
        {
            get
            {
                return m_layerName;
            }
        }

        public int Value
        {
            get
            {
                return m_value;
            }
        }

        public int ID
        {
            get
            {
                return m_id;
            }
        }

        public BitmapImage Thumbnail
        {
            get
            {
                return m_thumbnail;
            }
        }

        public void SetThumbnail(Bitmap image)
        {
            MemoryStream ms = new MemoryStream();
            // Encoding to BMP in memory makes the thumbnail independent of the source Bitmap,
            // which Load disposes right after this call.
            image.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);

            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            // Save leaves the stream position at the end; without the rewind the decoder would
            // start reading past the data.
            ms.Seek(0, SeekOrigin.Begin);
            bitmapImage.StreamSource = ms;
            bitmapImage.EndInit();

            m_thumbnail = bitmapImage;
        }
    } // DetailMap

    public static class DetailMapManager
    {
        // Properties
        public static Dictionary<String, DetailMapGroup> Groups
        {
            get
            {
                // The live dictionary is returned, so changes made through it affect every later
                // GetGroup call.
                return m_detailMapGroups;
            }
        }

        /// <summary>
        /// Gets a detail map group by name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static DetailMapGroup GetGroup(String name)
        {
            // Unknown names give null; a null name makes ContainsKey throw.
            if (m_detailMapGroups.ContainsKey(name))
            {
                return m_detailMapGroups[name];
            }

            return null;
        }

        /// <summary>
        /// Load detail maps from techart\etc\config\material\detailMaps.xml
        /// </summary>
        public static void Load()
        {
            String filename = String.Format(@"{0}\detailMaps.xml", m_materialsRoot);
            // Cleared before loading, so calling Load again replaces the groups; if parsing fails
            // part way, the dictionary holds only the groups read so far.
            m_detailMapGroups.Clear();

            if(Photoshop.UseSourceControl)
            {
                // Update from perforce.
                try
                {
                    P4 p4 = new P4();
                    p4.Connect();
                    // Sync errors are swallowed so loading continues from whatever copy of the
                    // file is on disk.
                    p4.Run("sync", new String[] { filename });
                }
                catch
                {
                }
            }

            XmlDocument doc = new XmlDocument();
            doc.Load(filename);

            foreach (XmlNode node in doc.GetElementsByTagName("DetailMapGroup"))
            {
                String groupName = node.Attributes["Name"].Value;
                String thumbnailFilename = node.Attributes["Thumbnail"].Value;
                               
                DetailMapGroup group = new DetailMapGroup(groupName);
                // One strip image per group holds every detail map tile side by side, left to
                // right by ID.
                Bitmap thumbnailImage = new Bitmap(String.Format(@"{0}\techart\standalone\PhotoshopPBR\detailMaps\{1}", m_config.ToolsRoot, thumbnailFilename));

                foreach (XmlNode detailMapNode in node.SelectNodes("DetailMap"))
                {
                    String name = detailMapNode.Attributes["Name"].Value;
                    // Convert.ToInt32 throws on non-numeric text, and a missing attribute makes
                    // the indexer return null so reading Value throws.
                    int value = Convert.ToInt32(detailMapNode.Attributes["Value"].Value);
                    int id = Convert.ToInt32(detailMapNode.Attributes["ID"].Value);
                    DetailMap detailMap = new DetailMap(name, value, id);

                    // Cut embedded thumbnail from source image
                    Rectangle rect = new Rectangle((id * DETAIL_MAP_WIDTH), 0, DETAIL_MAP_WIDTH, DETAIL_MAP_HEIGHT);
                    // Tile x offset is ID times the width, e.g. ID 2 gives x 256 with a 128 by 64
                    // tile; Clone throws if the tile lies outside the strip image.
                    Bitmap detailMapThumbnail = thumbnailImage.Clone(rect, thumbnailImage.PixelFormat);
                    detailMap.SetThumbnail(detailMapThumbnail);
                    detailMapThumbnail.Dispose();

                    group.Add(detailMap);
                }
                thumbnailImage.Dispose();

                // Dictionary.Add throws on a duplicate group name, with the earlier groups already
                // stored.
                m_detailMapGroups.Add(groupName, group);
            }
        }

        private static Dictionary<String, DetailMapGroup> m_detailMapGroups = new Dictionary<String, DetailMapGroup>();
        private static IConfig m_config = LORVIVIO.Base.Configuration.ConfigFactory.CreateConfig();
        /// <summary>
        /// Reads m_config, so it must stay declared below it because static initializers run in
        /// textual order.
        /// </summary>
        private static String m_materialsRoot = String.Concat(m_config.ToolsRoot, @"\techart\etc\config\material");

        public static readonly int DETAIL_MAP_WIDTH = 128;
        public static readonly int DETAIL_MAP_HEIGHT = 64;
    }
}
