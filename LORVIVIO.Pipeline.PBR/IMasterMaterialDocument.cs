/*
 * Declares the types a master material document can have and the operations on one held in a
 * Photoshop document: saving and reading its data, converting its type, exporting maps, picking
 * surfaces and detail maps, switching which map is shown, and editing layer fills and opacity.
 * Substance reaches a document only through this interface, via Document, LayerGroup and
 * DisplayAlbedo.
 */
using System;
using System.Collections.Generic;
using LORVIVIO.Interop.Adobe.Photoshop;

namespace LORVIVIO.Pipeline.PBR
{
    /// <summary>
    /// Each Description text is the readable name of its type, such as "Character Cloth" for
    /// CharacterCloth.
    /// </summary>
    public enum MasterMaterialDocumentType
    {
        None,
        [System.ComponentModel.Description("Standard")]
        Standard,
        [System.ComponentModel.Description("Vegetation")]
        Vegetation,
        [System.ComponentModel.Description("Character Cloth")]
        CharacterCloth,
        [System.ComponentModel.Description("Character Skin")]
        CharacterSkin,
        [System.ComponentModel.Description("GTA V Liberty City")]
        GTAVLibertyCity,
        /// <summary>
        /// Has no emissive or material map B output (the window disables both). Like None it
        /// carries no Description, so it is not offered for new documents.
        /// </summary>
        Simplified
    }

    public interface IMasterMaterialDocument
    {
        // Properties
        double Version { get; set; }
        int ExportWidth { get; set; }
        int ExportHeight { get; set; }
        /// <summary>
        /// Type has no setter here; ConvertToType is the member on this interface that takes a new
        /// type.
        /// </summary>
        MasterMaterialDocumentType Type { get; }

        Document Document { get; }
        /// <summary>
        /// LayerGroup supplies the group paths that the Substance generators look up in Document,
        /// so it must be non-null before they run.
        /// </summary>
        ILayerGroup LayerGroup { get; set; }

        #region Methods/Properties

        string AssignedDetailMapGroup { get; }

        void Serialize();
        void Deserialize();

        void ConvertToType(MasterMaterialDocumentType toType);
        string[] Export(ExportOptions options);
        #endregion

        #region Surface
        List<Surface> GetSurfaces();
        LayerSet GetMaterialLayerSet();
        LayerSet GetSurfaceLayerSet(Surface surface);
        LayerSet GetSurfaceModifierLayerSet(Surface surface);
        /// <summary>
        /// A surface can be chosen by group and surface name, the two parts of Surface.FullName, or
        /// by a Surface object.
        /// </summary>
        LayerSet SelectSurface(string groupName, string surfaceName);
        LayerSet SelectSurface(Surface surface);
        LayerSet SelectSurfaceModifier(Surface surface);
        #endregion

        #region Detail Maps
        void SelectDetailMap(DetailMap detailMap);
        #endregion

        #region Display Layers
        void DisplayAllMaterials();
        void DisplayAlbedo();
        void DisplayAlpha();
        void DisplayAmbientOcclusion();
        void DisplayEmissive();
        void DisplayHeight();
        void DisplayTranslucency();
        void DisplayNormal();
        void DisplayRoughness();
        void DisplayMetalness();
        void DisplayModifier();
        void DisplayDetailMapIntensity();
        void DisplayDetailMapIDs();
        void DisplaySheen();
        #endregion

        #region Layer Tools
        void SetLayerFillColorsToRoughness();
        void SetLayerFillColorsToMetalness();
        void SetLayerFillColorsToSheen();
        void SetRoughnessOpacity(double opacity);
        void SetModifierOpacity(double opacity);
        #endregion
    }

}
