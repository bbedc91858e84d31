/*
 * Mirrors a Photoshop art-layer COM collection as a list of ArtLayer wrappers, filled once in the
 * constructor and grown by Add.
 */
namespace LORVIVIO.Interop.Adobe.Photoshop
{
    using System;
    using System.Collections.Generic;

    public sealed class ArtLayers : List<ArtLayer>
    {
        #region Member Functions
        private Object m_comObject = null;
        public ArtLayers( Object artLayersComObject )
        {
            this.m_comObject = artLayersComObject;
            // Enumerates the COM object dynamically, so the list is a snapshot taken at
            // construction.
            foreach ( Object o in artLayersComObject as dynamic )
                this.Add( new ArtLayer( o ) );
        }
        #endregion Member Functions

        #region Properties
        public Object ComObject
        {
            get { return m_comObject; }
        }
        #endregion Properties

        #region Methods
        public ArtLayer Add()
        {
            // Creates the layer through COM first, then base.Add keeps this list in step.
            ArtLayer artLayer = new ArtLayer((m_comObject as dynamic).Add());
            base.Add(artLayer);
            return artLayer;
        }
        #endregion Methods
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
