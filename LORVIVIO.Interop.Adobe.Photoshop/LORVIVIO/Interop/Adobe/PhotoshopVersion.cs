/*
 * Lists the Photoshop releases. Apart from None, each entry is paired through attributes with a
 * registry key path and a display name. The values are implicit, so inserting a member shifts
 * every later value, while EnumMember serializes members by name.
 */
using System.Runtime.Serialization;
using LORVIVIO.Base.Attributes;

namespace LORVIVIO.Interop.Adobe
{
    [DataContract]
    public enum PhotoshopVersion
    {
        /// <summary>
        /// None takes the implicit value 0, so an unset field of this type reads as None.
        /// </summary>
        [EnumMember]
        None,

        /// <summary>
        /// This is the only entry that passes true as a second RegistryKey argument.
        /// </summary>
        [EnumMember, RegistryKey("Software\\Adobe\\Photoshop\\8.0", true)]
        [FieldDisplayName("Adobe Photoshop CS")]
        CS,

        [EnumMember, RegistryKey("Software\\Adobe\\Photoshop\\9.0")]
        [FieldDisplayName("Adobe Photoshop CS2")]
        CS2,

        [EnumMember, RegistryKey("Software\\Adobe\\Photoshop\\10.0")]
        [FieldDisplayName("Adobe Photoshop CS3")]
        CS3,

        [EnumMember, RegistryKey("Software\\Adobe\\Photoshop\\11.0")]
        [FieldDisplayName("Adobe Photoshop CS4")]
        CS4,

        [EnumMember, RegistryKey("Software\\Adobe\\Photoshop\\12.0")]
        [FieldDisplayName("Adobe Photoshop CS5")]
        CS5,

        /// <summary>
        /// The key path jumps from 12.0 to 60.0 here, so key numbers do not rise by one with the
        /// enum order.
        /// </summary>
        [EnumMember, RegistryKey("Software\\Adobe\\Photoshop\\60.0")]
        [FieldDisplayName("Adobe Photoshop CS6")]
        CS6,

        [EnumMember, RegistryKey("Software\\Adobe\\Photoshop\\70.0")]
        [FieldDisplayName("Adobe Photoshop Creative Cloud")]
        CreativeCloud,

        [EnumMember, RegistryKey("Software\\Adobe\\Photoshop\\80.0")]
        [FieldDisplayName("Adobe Photoshop Creative Cloud 2014")]
        CreativeCloud2014
    }

} // LORVIVIO.Interop.Adobe namespace
