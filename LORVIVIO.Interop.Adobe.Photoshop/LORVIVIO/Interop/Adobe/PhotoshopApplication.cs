using System;
using System.Linq;
using Microsoft.Win32;

namespace LORVIVIO.Interop.Adobe
{

    /// <summary>
    /// What the registry says of the Photoshop versions installed on this machine.
    /// </summary>
    public static class PhotoshopApplication
    {
        /// <summary>
        /// Whether any version with a 64-bit registry key is installed.
        /// </summary>
        public static bool IsInstalled()
        {
            return (PhotoshopVersion.None != GetLatestInstalledVersion());
        }

        /// <summary>
        /// The newest version whose registry key exists, or None.
        /// </summary>
        public static PhotoshopVersion GetLatestInstalledVersion()
        {
            using (RegistryKey root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                foreach (PhotoshopVersion version in Enum.GetValues(typeof(PhotoshopVersion)).Cast<PhotoshopVersion>().Reverse())
                {
                    if (PhotoshopVersion.None == version || PhotoshopVersion.CS == version)
                        continue;
                    using (RegistryKey key = root.OpenSubKey(version.RegistryKey()))
                    {
                        if (null != key)
                            return (version);
                    }
                }
            }
            return (PhotoshopVersion.None);
        }
    }

} // LORVIVIO.Interop.Adobe namespace
