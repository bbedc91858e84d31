namespace LORVIVIO.Interop.Adobe.Photoshop
{
    /// <summary>
    /// A Photoshop layer set.
    /// </summary>
    public sealed class LayerSet : ComWrapper, ILayer
    {
        #region Constructor

        /// <summary>
        /// Initialises a new instance of the <see cref="LayerSet"/> class.
        /// </summary>
        /// <param name="layerSetComObject">
        /// The COM object responsible for the layer set within photoshop.
        /// </param>
        public LayerSet(object layerSetComObject)
            : base(layerSetComObject)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the name of this layer set.
        /// </summary>
        public string Name
        {
            get { return m_comObject.Name; }
            set { m_comObject.Name = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this layer set is visible.
        /// </summary>
        public bool Visible
        {
            get { return m_comObject.Visible; }
            set { m_comObject.Visible = value; }
        }

        /// <summary>
        /// Gets the collection of layer sets that are children of this layer set.
        /// </summary>
        public LayerSets LayerSets
        {
            // Each read builds a new wrapper around the current COM collection, so two reads never
            // return the same LayerSets instance.
            get { return new LayerSets(m_comObject.LayerSets); }
        }

        /// <summary>
        /// Gets the collection of art layers that are children of this layer set.
        /// </summary>
        public ArtLayers ArtLayers
        {
            // Each read builds a new ArtLayers wrapper, as with LayerSets.
            get { return new ArtLayers(m_comObject.ArtLayers); }
        }

        /// <summary>
        /// Gets or sets the blending mode setting of this layer set.
        /// </summary>
        public BlendMode BlendMode
        {
            // The COM value is cast straight to the enum, so a value BlendMode does not define
            // still comes back without an error.
            get { return (BlendMode)m_comObject.BlendMode; }
            set { m_comObject.BlendMode = value; }
        }

        /// <summary>
        /// Gets or sets the opacity of this layer set as a percentage.
        /// </summary>
        public double Opacity
        {
            // A percentage, so 50 means half opacity, not 0.5.
            get { return m_comObject.Opacity; }
            set { m_comObject.Opacity = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Deletes this layer set.
        /// </summary>
        public void Delete()
        {
            m_comObject.Delete();
        }

        /// <summary>
        /// Adds a new art layer to this layer sets art layers collection.
        /// </summary>
        /// <returns>
        /// The newly created art layer.
        /// </returns>
        public ArtLayer Add()
        {
            // Add is called on the layer set's art layers collection, and the returned layer is
            // wrapped as an ArtLayer.
            return new ArtLayer(m_comObject.ArtLayers.Add());
        }

        /// <summary>
        /// Merges this layer set to a single art layer.
        /// </summary>
        /// <returns>
        /// The single art layer that results from the merge operation.
        /// </returns>
        public ArtLayer Merge()
        {
            // The merge result is wrapped as a new ArtLayer, separate from this LayerSet wrapper.
            return new ArtLayer(m_comObject.Merge());
        }

        /// <summary>
        /// Duplicates this layer set.
        /// </summary>
        /// <param name="relativeObject">
        /// The layer that is to be used as the start point for the duplicated layer set.
        /// </param>
        /// <param name="insertLocation">
        /// The location where the duplicated layer set should be inserted.
        /// </param>
        /// <returns>
        /// A new layer set object.
        /// </returns>
        public LayerSet Duplicate(ILayer relativeObject, ElementPlacement insertLocation)
        {
            // relativeObject is dereferenced before the COM call, so a null argument throws
            // NullReferenceException and nothing is duplicated. The result is wrapped in a new
            // LayerSet instance.
            return new LayerSet(
                m_comObject.Duplicate(relativeObject.ComObject, insertLocation));
        }

        /// <summary>
        /// Moves this layer set to the specific location.
        /// </summary>
        /// <param name="relativeObject">
        /// The layer that is to be used as the start point for the moved layer set.
        /// </param>
        /// <param name="insertLocation">
        /// The location where the moved layer set should be inserted.
        /// </param>
        public void Move(ILayer relativeObject, ElementPlacement insertLocation)
        {
            // Only PlaceInside and PlaceBefore are passed on to the COM call. Any other placement
            // throws here, before anything is sent, so the layer set stays where it was.
            if (insertLocation == ElementPlacement.PlaceInside ||
                insertLocation == ElementPlacement.PlaceBefore)
            {
                // The relative layer's own COM object is passed, not its wrapper, because the COM
                // side only understands its own objects.
                m_comObject.Move(relativeObject.ComObject, insertLocation);
            }
            else
            {
                throw new AdobeInteropException(
                    "Only ElementPlacement.PlaceInside and ElementPlacement.PlaceBefore are valid insert location types!");
            }
        }

        #endregion
    } // LORVIVIO.Interop.Adobe.Photoshop.LayerSet {Class}
} // LORVIVIO.Interop.Adobe.Photoshop {Namespace}
