using System;

namespace LORVIVIO.Interop.Adobe.Photoshop
{

    // Defines the base interface for all the Adobe layers
    public interface ILayer
    {
        #region Properties

        // The name of the layer. Valid for all layer kinds.
        String Name
        {
            // Implementers must accept renaming as well as reading, for every layer kind.
            get;
            set;
        }

        // The com object that underpins the layer instance.
        Object ComObject
        {
            // Exposes the wrapped object so code can reach members this interface does not cover.
            get;
        }

        #endregion // Properties
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
