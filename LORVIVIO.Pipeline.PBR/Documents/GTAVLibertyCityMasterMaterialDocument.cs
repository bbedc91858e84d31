/*
 * Defines the Liberty City master material, a BaseMasterMaterialDocument that wraps an existing
 * Photoshop document or creates a new one tagged with the GTAVLibertyCity type. Setup stores a
 * GTAVLibertyCityLayerGroup on the document and builds its layers only when requested. Export maps
 * the ExportOptions flags to Standard output objects and then defers to the base export, returning
 * its string array.
 */
using System;
using PT = LORVIVIO.Interop.Adobe.Photoshop;
using LORVIVIO.Pipeline.PBR.Outputs;

namespace LORVIVIO.Pipeline.PBR.Documents
{
    internal class GTAVLibertyCityMasterMaterialDocument
        : BaseMasterMaterialDocument
    {
        #region Properties
        /// <summary>
        /// Name of the DetailMap LayerSet group that the detail maps should be
        /// assigned to.
        /// </summary>
        public override String AssignedDetailMapGroup
        {
            // Reports the "Environment" detail-map group, the same value the standard document
            // returns.
            get { return "Environment"; }
        }
        #endregion // Properties

        #region Constructor
        /// <summary>
        /// GTAVLibertyCityMasterMaterialDocument constructor
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="createLayerGroups"></param>
        public GTAVLibertyCityMasterMaterialDocument(PT.Document doc, bool createLayerGroups = false)
            : base(doc, createLayerGroups)
        {
        }

        /// <summary>
        /// GTAVLibertyCityMasterMaterialDocument constructor
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="resolution"></param>
        /// <param name="mode"></param>
        /// <param name="createLayerGroups"></param>
        public GTAVLibertyCityMasterMaterialDocument(int width, int height, int resolution = 72,
            PT.NewDocumentMode mode = PT.NewDocumentMode.NewRGB, bool createLayerGroups = false)
            : base(MasterMaterialDocumentType.GTAVLibertyCity, width, height, resolution, mode, createLayerGroups)
        {
        }
        #endregion // Constructor

        #region Setup
        /// <summary>
        /// Setup private layer structure
        /// </summary>
        public override void Setup(bool createLayerGroups)
        {
            GTAVLibertyCityLayerGroup lclg = new GTAVLibertyCityLayerGroup();
            // LayerGroup is set in both cases; createLayerGroups only controls whether the group's
            // layers are created.
            this.LayerGroup = lclg;
            if (createLayerGroups)
                lclg.Create(this);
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
            // Unlike the other documents, albedo is queued before alpha; the remaining outputs
            // follow in the order normal, material map A, material map B, emissive.
            if (options.ExportAlbedo)
                this.AddOutput(new StandardAlbedo());
            if (options.ExportAlpha)
                this.AddOutput(new StandardAlpha());
            if (options.ExportNormal)
                this.AddOutput(new StandardNormal());
            if (options.ExportMaterialMapA)
                this.AddOutput(new StandardMaterialMapA());
            if (options.ExportMaterialMapB)
                this.AddOutput(new StandardMaterialMapB());
            if (options.ExportEmissive)
                this.AddOutput(new StandardEmissive());

            // Calls the base export only after every output requested for this call has been
            // added.
            return base.Export(options);
        }
        #endregion // Public Methods
    }
}
