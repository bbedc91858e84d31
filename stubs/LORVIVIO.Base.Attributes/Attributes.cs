// Stand-in for the maker's LORVIVIO.Base.Attributes library (not in this repository): only the
// attributes that LORVIVIO.Interop.Adobe.PhotoshopVersion and its extensions read.
using System;

namespace LORVIVIO.Base.Attributes
{
    /// <summary>
    /// A registry key that belongs to an enum field; the key of a 32-bit install is marked so.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class RegistryKeyAttribute : Attribute
    {
        public RegistryKeyAttribute(string key, bool is32Bit = false)
        {
            Key = key;
            Is64Bit = !is32Bit;
        }

        public string Key { get; private set; }

        public bool Is64Bit { get; private set; }
    }

    /// <summary>
    /// A display name for an enum field, found as a System.ComponentModel.DisplayNameAttribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class FieldDisplayNameAttribute : System.ComponentModel.DisplayNameAttribute
    {
        public FieldDisplayNameAttribute(string displayName)
            : base(displayName)
        {
        }
    }
}
