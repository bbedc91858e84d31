using System;

namespace LORVIVIO.Interop.Adobe.Photoshop
{

    // Defines the base interface for all the Adobe save options
    public interface ISaveOptions
    {
        #region Properties

        // The com object that underpins the photoshop options instance.
        Object ComObject
        {
            // Callers pass this object through to the editor's save calls, so implementers must
            // return the live wrapped object.
            get;
        }

        #endregion // Properties
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
