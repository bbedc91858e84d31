using System;
using PT = LORVIVIO.Interop.Adobe.Photoshop;
using LORVIVIO.Pipeline.PBR.Outputs;

namespace LORVIVIO.Pipeline.PBR.Documents
{
    /// <summary>
    /// Master material document for vegetation. It uses the "Environment" detail map group and
    /// exports at most four maps: alpha, albedo, normal and a vegetation material map A.
    /// </summary>
    internal class VegetationMasterMaterialDocument
        : BaseMasterMaterialDocument
    {
        #region Properties
        /// <summary>
        /// Name of the DetailMap LayerSet group that the detail maps should be
        /// assigned to.
        /// </summary>
        public override String AssignedDetailMapGroup
        {
            // Names the DetailMap LayerSet group that receives the detail maps; shared with the
            // standard and GTAVLibertyCity documents.
            get { return "Environment"; }
        }
        #endregion // Properties

        #region Constructor
        /// <summary>
        /// VegetationMasterMaterialDocument constructor
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="createLayerGroups"></param>
        public VegetationMasterMaterialDocument(PT.Document doc, bool createLayerGroups = false)
            : base(doc, createLayerGroups)
        {
        }

        /// <summary>
        /// VegetationMasterMaterialDocument constructor
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="resolution"></param>
        /// <param name="mode"></param>
        /// <param name="createLayerGroups"></param>
        public VegetationMasterMaterialDocument(int width, int height, int resolution = 72,
            PT.NewDocumentMode mode = PT.NewDocumentMode.NewRGB, bool createLayerGroups = false)
            : base(MasterMaterialDocumentType.Vegetation, width, height, resolution, mode, createLayerGroups)
        {
        }
        #endregion // Constructor

        #region Setup
        /// <summary>
        /// Setup private layer structure
        /// </summary>
        public override void Setup(bool createLayerGroups)
        {
            VegetationLayerGroup vlg = new VegetationLayerGroup();
            // Assigned whether or not groups are created, so the document always holds a layer
            // group.
            this.LayerGroup = vlg;
            if (createLayerGroups)
              vlg.Create(this);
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
            // Only four flags are read here. ExportMaterialMapB and ExportEmissive are ignored, so
            // those maps are never added by this document even when requested.
            if (options.ExportAlpha)
                this.AddOutput(new StandardAlpha());
            if (options.ExportAlbedo)
                this.AddOutput(new StandardAlbedo());
            if (options.ExportNormal)
                this.AddOutput(new StandardNormal());
            // VegetationMaterialMapA takes the place of the StandardMaterialMapA used by the other
            // document kinds.
            if (options.ExportMaterialMapA)
                this.AddOutput(new VegetationMaterialMapA());

            return base.Export(options);
        }
        #endregion // Public Methods
    }
}
