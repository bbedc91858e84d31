using System;

namespace LORVIVIO.Interop.Adobe.Photoshop
{
    /// <summary>
    /// Thrown when a wrapper is asked for something the application does not allow.
    /// </summary>
    public class AdobeInteropException : Exception
    {
        public AdobeInteropException(String message)
            : base(message)
        {
        }
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
