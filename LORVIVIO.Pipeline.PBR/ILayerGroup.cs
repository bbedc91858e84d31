/*
 * Names the layer group paths of a master material document as strings. Substance treats them as
 * paths: it looks groups up by them and appends "/" plus a layer name to reach a layer. Create
 * builds this layout in the given document.
 */
namespace LORVIVIO.Pipeline.PBR
{
    public interface ILayerGroup
    {
        string Albedo { get; }
        string Alpha { get; }
        string AmbientOcclusion { get; }
        string Emissive { get; }
        string DetailMaps { get; }
        string DetailMapsID { get; }
        string DetailMapsIntensity { get; }

        string Height { get; }
        string Material { get; }
        string Miscellaneous { get; }
        string Modifiers { get; }
        string Normal { get; }
        string RoughnessModifier { get; }
        string RougherModifier { get; }
        string SmootherModifier { get; }
        string Translucency { get; }
        string Temp { get; }

        string Diffuse { get; }
        string Specular { get; }

        void Create(IMasterMaterialDocument doc);
    }
}
