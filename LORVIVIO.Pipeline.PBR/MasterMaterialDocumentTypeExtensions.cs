/*
 * Extension method giving the Description attribute text of a MasterMaterialDocumentType value. It
 * looks up the member name and its field by reflection, and returns null when the value matches no
 * named member or the member has no Description attribute.
 */
using System;
using System.Reflection;
using System.ComponentModel;

namespace LORVIVIO.Pipeline.PBR
{
    public static class MasterMaterialDocumentTypeExtensions
    {
        public static String GetDescription(this MasterMaterialDocumentType value)
        {
            Type type = value.GetType();
            string name = Enum.GetName(type, value);
            if (null != name)
            {
                FieldInfo field = type.GetField(name);
                if (null != field)
                {
                    DescriptionAttribute attr = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;
                    if (null != attr)
                    {
                        return attr.Description;
                    }
                }
            }

            return null;
        }
    }
}
