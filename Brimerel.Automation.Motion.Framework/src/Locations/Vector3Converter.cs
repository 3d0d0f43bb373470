using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace Brimerel.Automation.Motion.Framework.Locations
{
    /// <summary>
    /// A type converter for Vector3: creates instances from the X, Y and Z property values, and
    /// converts from the text "[x, y, z]" (the form DefaultValue attributes use).
    /// </summary>
    public class Vector3Converter : ExpandableObjectConverter
    {
        /// <summary>Gets a value indicating whether the <see cref="CreateInstance(ITypeDescriptorContext, IDictionary)"/> method is supported.</summary>
        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Creates a Vector3 using the supplied property values.
        /// </summary>
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            return new Vector3(
                (double)propertyValues["X"],
                (double)propertyValues["Y"],
                (double)propertyValues["Z"]);
        }

        /// <summary>Returns whether this converter can convert from the given type.</summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        /// <summary>Converts the text "[x, y, z]" to a Vector3.</summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string s = value as string;
            if (s != null)
            {
                return Vector3.Parse(s);
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
