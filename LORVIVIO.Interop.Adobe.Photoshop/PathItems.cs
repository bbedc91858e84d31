using System.Collections.Generic;

namespace LORVIVIO.Interop.Adobe.Photoshop
{
    /// <summary>
    /// A collection of PathItem objects in a document. (Parent object: Document)
    /// </summary>
    public sealed class PathItems
        : List<PathItem>
    {
        #region Private Member Data

        private dynamic m_comObject;
        
        #endregion Private Member Data

        #region Constructor(s)
        /// <summary>
        /// The list is a snapshot taken while iterating the COM collection; paths created
        /// afterwards are only reachable through ComObject.
        /// </summary>
        public PathItems(dynamic pathItemsComObject)
        {
            this.m_comObject = pathItemsComObject;
            // The wrappers are added in the order the COM collection enumerates them.
            foreach (dynamic pathItem in pathItemsComObject)
            {
                this.Add(new PathItem(pathItem));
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
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
