/*
 * Defines the character cloth master material, a document built on BaseMasterMaterialDocument that
 * either wraps an existing Photoshop document or creates a new one of a given size tagged with the
 * CharacterCloth type. Setup attaches a CharacterClothLayerGroup and builds its layers only on
 * request. Export turns the flags in ExportOptions into queued output objects, then hands control
 * to the base export and returns its string array.
 */
using System;
using PT = LORVIVIO.Interop.Adobe.Photoshop;
using LORVIVIO.Pipeline.PBR.Outputs;

namespace LORVIVIO.Pipeline.PBR.Documents
{
    internal class CharacterClothMasterMaterialDocument
        : BaseMasterMaterialDocument
    {
        #region Properties
        /// <summary>
        /// Name of the DetailMap LayerSet group that the detail maps should be
        /// assigned to.
        /// </summary>
        public override String AssignedDetailMapGroup
        {
            // Both character documents report the "Character" detail-map group, while the
            // environment documents report "Environment".
            get { return "Character"; }
        }
        #endregion // Properties

        #region Constructor
        /// <summary>
        /// CharacterClothMasterMaterialDocument constructor
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="createLayerGroups"></param>
        public CharacterClothMasterMaterialDocument(PT.Document doc, bool createLayerGroups = false)
            : base(doc, createLayerGroups)
        {
        }

        /// <summary>
        /// CharacterClothMasterMaterialDocument constructor
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="resolution"></param>
        /// <param name="mode"></param>
        /// <param name="createLayerGroups"></param>
        public CharacterClothMasterMaterialDocument(int width, int height, int resolution = 72,
            PT.NewDocumentMode mode = PT.NewDocumentMode.NewRGB, bool createLayerGroups = false)
            : base(MasterMaterialDocumentType.CharacterCloth, width, height, resolution, mode, createLayerGroups)
        {
        }
        #endregion // Constructor

        #region Setup
        /// <summary>
        /// Setup private layer structure
        /// </summary>
        public override void Setup(bool createLayerGroups)
        {
            CharacterClothLayerGroup cclg = new CharacterClothLayerGroup();
            // LayerGroup is set whether or not createLayerGroups is true; the flag decides only
            // whether the group's layers are built in the document.
            this.LayerGroup = cclg;
            if (createLayerGroups)
                cclg.Create(this);
        }
        #endregion // Setup

        #region Public Methods
        /// <summary>
        /// Export outputs.
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public override String[] Export (ExportOptions options)
        {
            // Each enabled flag adds one new output through AddOutput, in the order alpha, albedo,
            // normal, material map A, material map B, emissive; with every flag off, none is added
            // here.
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

            // The base export is called only after every output for this call has been added, and
            // its result is returned unchanged.
            return base.Export(options);
        }
        #endregion // Public Methods
    }
}
