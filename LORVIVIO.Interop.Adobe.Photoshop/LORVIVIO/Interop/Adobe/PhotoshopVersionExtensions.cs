/*
 * Reads metadata attached by attributes to each PhotoshopVersion enum member: a display name and a
 * 64-bit registry key. Both methods find the enum field whose name matches the value, read that
 * field's attributes, and throw ArgumentException when no fitting attribute exists.
 */
using System;
using System.Linq;
using LORVIVIO.Base.Attributes;

namespace LORVIVIO.Interop.Adobe
{

    /// <summary>
    /// Extension methods for Photoshop versions.
    /// </summary>
    public static class PhotoshopVersionExtensions
    {

        /// <summary>
        /// Returns the display name of the particular version.
        /// </summary>
        public static String DisplayName(this PhotoshopVersion version)
        {
            System.Type type = version.GetType();
            // ToString gives the member's name, so the field carrying this value's attributes is
            // looked up by that name.
            System.Reflection.FieldInfo field = type.GetField(version.ToString());
            System.ComponentModel.DisplayNameAttribute[] attributes =
                field.GetCustomAttributes(typeof(System.ComponentModel.DisplayNameAttribute), false) as System.ComponentModel.DisplayNameAttribute[];
            // If several display names are returned, only the first is used.
            System.ComponentModel.DisplayNameAttribute attribute = attributes.FirstOrDefault();
            if (null != attribute)
                return (attribute.DisplayName);

            throw (new System.ArgumentException("Photoshop version has no DisplayName defined."));
        }

        /// <summary>
        /// Returns the 64-bit registry key for the particular version.
        /// </summary>
        public static String RegistryKey(this PhotoshopVersion version)
        {
            Type type = (version.GetType());
            System.Reflection.FieldInfo field = (type.GetField(version.ToString()));
            RegistryKeyAttribute[] attributes =
                (field.GetCustomAttributes(typeof(RegistryKeyAttribute), false) as RegistryKeyAttribute[]);
            // Only keys with Is64Bit set count, so a version with only non-64-bit keys throws just
            // like one with no key at all.
            RegistryKeyAttribute attribute = attributes.Where(a => a.Is64Bit).FirstOrDefault();
            if (null != attribute)
                return (attribute.Key);

            throw (new System.ArgumentException("Photoshop version has no Registry Key defined."));
        }
    }

} // LORVIVIO.Interop.Adobe namespace
