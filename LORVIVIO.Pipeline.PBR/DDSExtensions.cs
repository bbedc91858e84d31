/*
 * Extension methods that map DDSInputOption and DDSCompression values to the text in their
 * Description attribute, which DDS.Compress uses as command-line switches. Both methods look up
 * the enum member name, fetch its field by reflection and read the attribute.
 */
using System;
using System.Reflection;
using System.ComponentModel;

namespace LORVIVIO.Pipeline.PBR
{
    public static class DDSExtensions
    {
        public static String GetDescription(this DDSInputOption value)
        {
            Type type = value.GetType();
            // Enum.GetName gives null for a value that matches no member, such as
            // (DDSInputOption)999, so the method returns null; a member without a Description
            // attribute also yields null.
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

        public static String GetDescription(this DDSCompression value)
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
