/*
 * Contract for one exportable map: its name, layer group path and naming convention, plus two
 * export methods that take a Photoshop document and options.
 */
using LORVIVIO.Interop.Adobe.Photoshop;

namespace LORVIVIO.Pipeline.PBR
{
    public interface IMapOutput
    {
        string Name { get; }
        string LayerGroupPath { get; }
        NamingConventionDescription NamingConvention { get; }

        string AlphaMapFilename { get; set; }

        string Export(Document doc, ExportOptions options);
        string ExportLiveUpdateMap(Document doc, ExportOptions options);
    }
}
