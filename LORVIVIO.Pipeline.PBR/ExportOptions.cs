/*
 * Holds one export's settings: destination path, document names, which maps to produce, and flags
 * for alpha packing, messages and live reload. Export.DoExport rewrites Name, FullName and the map
 * flags for each document, so one instance is reused across a batch.
 */
using LORVIVIO.Interop.Adobe.Photoshop;

namespace LORVIVIO.Pipeline.PBR
{
    public class ExportOptions
    {
        public string Path;
        public string Name;
        public string FullName;
        public bool PackAlbedoAlpha;
        public bool Quiet;
        public bool CloseDocumentAfterExport;
        public bool UseDocumentAsExportPath = true;

        //toggle layers to export
        public bool ExportAlbedo = true;
        public bool ExportAlpha = true;
        public bool ExportEmissive = true;
        public bool ExportNormal = true;
        public bool ExportMaterialMapA = true;
        public bool ExportMaterialMapB = true;

        public bool SaveBackup = true;
        public int Width = -1;
        public int Height = -1;
        public bool CreateAlphaChannel = true;
        public bool LiveUpdate = true;
        public bool CheckAlbedoBrightness = true;

        public ExportOptions()
        {
        }

        /// <summary>
        /// Copies the document's full name and name. Path stays null until set, as the Export
        /// methods do with the temp folder.
        /// </summary>
        public ExportOptions(Document doc)
        {
            this.FullName = doc.FullName;
            this.Name = doc.Name;
        }
    }
}
