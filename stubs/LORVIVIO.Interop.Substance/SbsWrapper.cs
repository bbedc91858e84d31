// Stand-in for the maker's LORVIVIO.Interop.Substance library (not in this repository). Substance's
// renderer is not rebuilt: a render writes one image, named after the output, at the size asked,
// made from its input image.
using System.Collections.Generic;
using System.Drawing;
using LORVIVIO.Base.Configuration;

namespace LORVIVIO.Interop.Substance
{
    public static class Path
    {
        /// <summary>
        /// The folder of the .sbsar archives under the tools root.
        /// </summary>
        public static string Archives
        {
            get { return ConfigFactory.CreateConfig().ToolsRoot + @"\techart\etc\config\material\substance"; }
        }
    }

    public class SbsWrapper
    {
        private readonly string m_format;
        private string m_inputImage;
        private string m_outputName;
        private int m_width;
        private int m_height;

        public SbsWrapper(string archive, string format)
        {
            m_format = format;
        }

        public void SetOutputName(string name)
        {
            m_outputName = name;
        }

        public void SetInputImage(string name, string filename)
        {
            m_inputImage = filename;
        }

        /// <summary>
        /// The archive's parameters shape Substance's own render; the stand-in takes them and
        /// leaves them out.
        /// </summary>
        public void SetInputParameter(string name, string value)
        {
        }

        public void SetOutputSize(int width, int height)
        {
            m_width = width;
            m_height = height;
        }

        /// <summary>
        /// Renders into the folder and returns the files written.
        /// </summary>
        public List<string> Render(string folder)
        {
            string outputFilename = string.Format(@"{0}\{1}.{2}", folder, m_outputName, m_format);
            using (Bitmap source = new Bitmap(m_inputImage.Replace('\\', '/')))
            using (Bitmap output = new Bitmap(source, m_width, m_height))
            {
                output.Save(outputFilename.Replace('\\', '/'), System.Drawing.Imaging.ImageFormat.Tiff);
            }
            return new List<string> { outputFilename };
        }
    }
}
