/*
 * Defines the character skin master material, a BaseMasterMaterialDocument that either wraps an
 * existing Photoshop document or creates a new one tagged with the CharacterSkin type. Setup
 * stores a CharacterSkinLayerGroup on the document and fills in its layers only when asked. Export
 * queues the standard outputs selected in ExportOptions before delegating to the base export,
 * whose string array it returns.
 */
using System;
using PT = LORVIVIO.Interop.Adobe.Photoshop;
using LORVIVIO.Pipeline.PBR.Outputs;

namespace LORVIVIO.Pipeline.PBR.Documents
{
    internal class CharacterSkinMasterMaterialDocument
        : BaseMasterMaterialDocument
    {
        #region Properties
        /// <summary>
        /// Name of the DetailMap LayerSet group that the detail maps should be
        /// assigned to.
        /// </summary>
        public override String AssignedDetailMapGroup
        {
            // Shares the "Character" detail-map group with the cloth document, so detail maps for
            // both land in the same LayerSet group.
            get { return "Character"; }
        }
        #endregion // Properties

        #region Constructor
        /// <summary>
        /// CharacterSkinMasterMaterialDocument constructor
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="createLayerGroups"></param>
        public CharacterSkinMasterMaterialDocument(PT.Document doc, bool createLayerGroups = false)
            : base(doc, createLayerGroups)
        {
        }

        /// <summary>
        /// CharacterSkinMasterMaterialDocument constructor
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="resolution"></param>
        /// <param name="mode"></param>
        /// <param name="createLayerGroups"></param>
        public CharacterSkinMasterMaterialDocument(int width, int height, int resolution = 72,
            PT.NewDocumentMode mode = PT.NewDocumentMode.NewRGB, bool createLayerGroups = false)
            : base(MasterMaterialDocumentType.CharacterSkin, width, height, resolution, mode, createLayerGroups)
        {
        }
        #endregion // Constructor

        #region Setup
        /// <summary>
        /// Setup private layer structure
        /// </summary>
        public override void Setup(bool createLayerGroups)
        {
            CharacterSkinLayerGroup cslg = new CharacterSkinLayerGroup();
            // The group is assigned before Create is called, and it stays assigned even when
            // createLayerGroups is false.
            this.LayerGroup = cslg;
            if (createLayerGroups)
                cslg.Create(this);
        }
        #endregion // Setup

        #region Public Methods
        /// <summary>
        /// Export outputs.
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public override String[] Export(ExportOptions options)
        {
            // Every selected map uses a Standard output class; the skin document adds nothing
            // skin-specific, so it queues the same six outputs in the same order as the cloth
            // document.
            if (options.ExportAlpha)
                this.AddOutput(new StandardAlpha());
            if (options.ExportAlbedo)
                this.AddOutput(new StandardAlbedo());
            if (options.ExportNormal)
                this.AddOutput(new StandardNormal());
            if (options.ExportMaterialMapA)
                this.AddOutput(new StandardMaterialMapA());
            if (options.ExportMaterialMapB)
                this.AddOutput(new StandardMaterialMapB());
            if (options.ExportEmissive)
                this.AddOutput(new StandardEmissive());

            // Returns whatever the base export produces once the outputs chosen above are queued.
            return base.Export(options);
        }
        #endregion // Public Methods
    }
}
