using LORVIVIO.Interop.Adobe.Photoshop;

namespace LORVIVIO.Pipeline.PBR
{
    /// <summary>
    /// Used by MasterMaterialDocument instances to create and/or locate the different layer groups that an MM uses.
    /// </summary>
    public abstract class BaseLayerGroup : ILayerGroup
    {
        /// <summary>
        /// Each path uses "/" to separate nested groups; the group helper resolves it one level at
        /// a time.
        /// </summary>
        public virtual string Albedo
        {
            get { return TextureNamingConvention.Albedo.Name; }
        }

        public virtual string Miscellaneous
        {
            get { return "Misc"; }
        }

        public virtual string Normal
        {
            // Nested under Miscellaneous, so overriding Miscellaneous also moves every child path
            // built from it.
            get { return Miscellaneous + "/" + TextureNamingConvention.Normal.Name; }
        }

        public virtual string Translucency
        {
            get { return Miscellaneous + "/" + TextureNamingConvention.Translucency.Name; }
        }

        public virtual string Height
        {
            get { return Miscellaneous + "/" + TextureNamingConvention.Height.Name; }
        }

        public virtual string AmbientOcclusion
        {
            get { return Miscellaneous + "/" + TextureNamingConvention.AmbientOcclusion.Name; }
        }

        public virtual string Alpha
        {
            get { return Miscellaneous + "/" + TextureNamingConvention.Alpha.Name; }
        }

        public virtual string Emissive
        {
            get { return Miscellaneous + "/" + TextureNamingConvention.Emissive.Name; }
        }

        public virtual string Material
        {
            get { return "Material"; }
        }

        public virtual string Modifiers
        {
            get { return "Modifiers"; }
        }

        public virtual string RoughnessModifier
        {
            get { return Modifiers + "/" + TextureNamingConvention.Roughness.Name; }
        }

        /// <summary>
        /// Two levels deep (Modifiers/Roughness/Rougher). Create never builds the Modifiers,
        /// Diffuse or Specular groups.
        /// </summary>
        public virtual string RougherModifier
        {
            get { return RoughnessModifier + "/Rougher"; }
        }

        public virtual string SmootherModifier
        {
            get { return RoughnessModifier + "/Smoother"; }
        }

        public virtual string DetailMaps
        {
            get { return "Detail Maps"; }
        }

        public virtual string DetailMapsID
        {
            get { return DetailMaps + "/ID"; }
        }

        public virtual string DetailMapsIntensity
        {
            get { return DetailMaps + "/Intensity"; }
        }

        public virtual string Temp
        {
            // The bracketed text is part of the group name, so lookups must match it exactly.
            get { return "Temp [DOES NOT EXPORT]"; }
        }

        public virtual string Diffuse
        {
            get { return "Diffuse"; }
        }

        public virtual string Specular
        {
            get { return Miscellaneous + "/Specular"; }
        }
        /// <summary>
        /// Parents are created before their children. The true flag creates a missing group, so
        /// calling this on a document that already has the groups adds nothing.
        /// </summary>
        public virtual void Create(IMasterMaterialDocument doc)
        {
            Photoshop.Helpers.FindLayerGroupByPath(doc.Document, Albedo, true); // create albedo layer group if not present
            Photoshop.Helpers.FindLayerGroupByPath(doc.Document, Miscellaneous, true); // create misc layer group if not present
            Photoshop.Helpers.FindLayerGroupByPath(doc.Document, Normal, true); // create normal layer group if not present
            Photoshop.Helpers.FindLayerGroupByPath(doc.Document, Translucency, true); // create translucency layer group if not present
            Photoshop.Helpers.FindLayerGroupByPath(doc.Document, Height, true); // create height layer group if not present
            Photoshop.Helpers.FindLayerGroupByPath(doc.Document, AmbientOcclusion, true); // create ao layer group if not present
            Photoshop.Helpers.FindLayerGroupByPath(doc.Document, Alpha, true); // create alpha layer group if not present
            Photoshop.Helpers.FindLayerGroupByPath(doc.Document, Emissive, true); // create emissive layer group if not present
            Photoshop.Helpers.FindLayerGroupByPath(doc.Document, Material, true); // create shading layer group if not present
            Photoshop.Helpers.FindLayerGroupByPath(doc.Document, DetailMaps, true); // create dtm layer group if not present
            Photoshop.Helpers.FindLayerGroupByPath(doc.Document, DetailMapsID, true); // create dtm id layer group if not present
            Photoshop.Helpers.FindLayerGroupByPath(doc.Document, DetailMapsIntensity, true); // create dtm intensity layer group if not present
            Photoshop.Helpers.FindLayerGroupByPath(doc.Document, Temp, true); // create temp layer group if not present
        }
    }
}
