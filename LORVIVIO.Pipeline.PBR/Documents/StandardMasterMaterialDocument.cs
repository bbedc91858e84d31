/*
 * Defines the standard master material, a BaseMasterMaterialDocument that wraps an existing
 * Photoshop document or creates a new one tagged with the Standard type. Setup attaches a
 * StandardLayerGroup and builds its layers only when asked. Export adds one output per enabled
 * flag in ExportOptions, then returns the string array produced by the base export.
 */
using System;
using PT = LORVIVIO.Interop.Adobe.Photoshop;
using LORVIVIO.Pipeline.PBR.Outputs;

namespace LORVIVIO.Pipeline.PBR.Documents
{
    internal class StandardMasterMaterialDocument
        : BaseMasterMaterialDocument
    {
        #region Properties
        /// <summary>
        /// Name of the DetailMap LayerSet group that the detail maps should be
        /// assigned to.
        /// </summary>
        public override String AssignedDetailMapGroup
        {
            // Standard documents use the "Environment" detail-map group, as the Liberty City
            // document does.
            get { return "Environment"; }
        }
        #endregion // Properties

        #region Constructor
        /// <summary>
        /// StandardMasterMaterialDocument constructor
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="createLayerGroups"></param>
        public StandardMasterMaterialDocument(PT.Document doc, bool createLayerGroups = false)
            : base(doc, createLayerGroups)
        {
        }

        /// <summary>
        /// StandardMasterMaterialDocument constructor
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="resolution"></param>
        /// <param name="mode"></param>
        public StandardMasterMaterialDocument(int width, int height, int resolution = 72,
            PT.NewDocumentMode mode = PT.NewDocumentMode.NewRGB, bool createLayerGroups = false)
            : base(MasterMaterialDocumentType.Standard, width, height, resolution, mode, createLayerGroups)
        {
        }
        #endregion // Constructor

        #region Setup
        /// <summary>
        /// Setup private layer structure
        /// </summary>
        public override void Setup(bool createLayerGroups)
        {
            StandardLayerGroup slg = new StandardLayerGroup();
            // The layer group is kept on the document even when no layers are created for it.
            this.LayerGroup = slg;
            if (createLayerGroups)
                slg.Create(this);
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
            // With all six flags set, outputs are queued as alpha, albedo, normal, material map A,
            // material map B, emissive; with none set, nothing is added before the base export
            // runs.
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

            // The base export runs last so that it sees every output added above.
            return base.Export(options);
        }
        #endregion // Public Methods
    }
}
