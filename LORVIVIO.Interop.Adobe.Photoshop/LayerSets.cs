using System.Collections.Generic;

namespace LORVIVIO.Interop.Adobe.Photoshop
{
    /// <summary>
    /// Represents all the LayerSet objects in a document. (Parent object: Document.)
    /// </summary>
    public sealed class LayerSets
        : List<LayerSet>
    {
        #region Private Member Data

        private dynamic m_comObject;
        
        #endregion Private Member Data

        #region Constructor(s)
        /// <summary>
        /// Takes a snapshot of the groups at construction; groups added to the document later
        /// through the COM object alone will not appear in this list.
        /// </summary>
        public LayerSets(dynamic layerSetsComObject)
        {
            this.m_comObject = layerSetsComObject;
            foreach (dynamic lsComObject in layerSetsComObject)
            {
                this.Add(new LayerSet(lsComObject));
            }
        }
        #endregion // Constructor(s)

        #region Properties

        /// <summary>
        /// Wrappered COM object.
        /// </summary>
        public dynamic ComObject
        {
            get { return (this.m_comObject); }
        }

        #endregion // Properties

        #region Public Methods

        /// <summary>
        /// Makes a new layer group.
        /// </summary>
        /// <returns></returns>
        public LayerSet Add()
        {
            // The group is created in the document first and only then wrapped and appended, so
            // the list and the document stay in step.
            LayerSet layerSet = new LayerSet(this.m_comObject.Add());
            this.Add(layerSet);
            return (layerSet);
        }

        #endregion // Public Methods
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
