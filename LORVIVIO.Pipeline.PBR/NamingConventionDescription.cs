using System;
using System.IO;

namespace LORVIVIO.Pipeline.PBR
{
    /// <summary>
    /// How one kind of texture map is named: its layer group and live-update file (Name) and the
    /// suffix its exported file gets.
    /// </summary>
    public class NamingConventionDescription
    {
        /// <summary>
        /// The mark at the end of a master material document's name, left out of exported names.
        /// </summary>
        private const string MasterMaterialMark = "_MM";

        public NamingConventionDescription(string name, string suffix)
        {
            Name = name;
            Suffix = suffix;
        }

        public string Name { get; private set; }

        public string Suffix { get; private set; }

        /// <summary>
        /// The name a map exported from the document gets: "rock_MM.psd" with suffix "_N" gives
        /// "rock_N".
        /// </summary>
        public string Transform(string documentName)
        {
            string name = Path.GetFileNameWithoutExtension(documentName);
            if (name.EndsWith(MasterMaterialMark))
            {
                name = name.Substring(0, name.Length - MasterMaterialMark.Length);
            }
            return name + Suffix;
        }
    }
}
