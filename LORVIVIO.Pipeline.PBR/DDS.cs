/*
 * Runs the nvcompress command-line tool to turn a TGA file into a DDS file in the same folder.
 * Compress joins the Description text of each input option, then each compression option, into one
 * argument string. It adds the quoted source and target paths, runs the tool in a hidden window
 * and waits for it to exit before returning the target path.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Diagnostics;
using LORVIVIO.Base.Configuration;

namespace LORVIVIO.Pipeline.PBR
{
    /// <summary>
    /// Wrapper for the nvcompress.exe command line tool for converting
    /// TGA files to DDS
    /// </summary>
    public static class DDS
    {
        private static IConfig m_config = ConfigFactory.CreateConfig();
        /// <summary>
        /// Static initializers run in textual order, so m_config must stay declared above this line
        /// or ToolsRoot would be read through a null reference.
        /// </summary>
        private static string m_nvcompressExe = String.Format(@"{0}\techart\standalone\PhotoshopPBR\tools\nvcompress.exe", m_config.ToolsRoot); 

        /// <summary>
        /// Compress a TGA file to DDS using the specified arguments
        /// </summary>
        /// <param name="tgaFilename"></param>
        /// <param name="inputOptions"></param>
        /// <param name="compressionOptions"></param>
        /// <returns></returns>
        public static String Compress(String tgaFilename, IEnumerable<DDSInputOption> inputOptions, IEnumerable<DDSCompression> compressionOptions)
        {
            // Keeps the folder and base name and swaps the extension, e.g. C:\tex\rock.tga gives
            // C:\tex\rock.dds.
            String ddsFilename = Path.Combine(Path.GetDirectoryName(tgaFilename), Path.GetFileNameWithoutExtension(tgaFilename) + ".dds");

            StringBuilder sb = new StringBuilder();
            foreach (DDSInputOption option in inputOptions)
            {            
                sb.AppendFormat("{0} ", option.GetDescription());
            }

            foreach (DDSCompression option in compressionOptions)
            {
                sb.AppendFormat("{0} ", option.GetDescription());
            }

            String args = String.Format("{0}\"{1}\" \"{2}\"", sb.ToString(), tgaFilename, ddsFilename);

            Process process = new Process();
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.FileName = m_nvcompressExe;
            startInfo.Arguments = args;
            process.StartInfo = startInfo;
            process.Start();
            process.WaitForExit();
            process.Dispose();

            return ddsFilename;
        }
    }
}
