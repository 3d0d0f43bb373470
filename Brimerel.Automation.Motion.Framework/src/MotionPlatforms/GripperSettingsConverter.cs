/*
 * Lets design-time tools turn a string into GripperSettings through GripperSettings.Parse, and
 * build a new instance from edited property values; other source types fall back to the base
 * TypeConverter.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace Brimerel.Automation.Motion.Framework.MotionPlatforms {
    // This is a design-support class, used to transform GripperSettings to/from strings as needed.
    public class GripperSettingsConverter : TypeConverter {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            if (sourceType == typeof(string))
                return true;
            return base.CanConvertFrom(context, sourceType);
        }
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            String sValue = value as String;
            if (sValue != null) {
                return GripperSettings.Parse(sValue);
            }
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Returning true tells property editors to call CreateInstance whenever a sub-property
        /// changes, instead of setting it on the existing object.
        /// </summary>
        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context) {
            return true;
        }
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues) {
            // Each of the Force, OpenDistance and ObjectDetectionWidth entries must be present as
            // a boxed double; unboxing a missing entry or a different numeric type throws.
            return new GripperSettings((double)propertyValues["Force"], (double)propertyValues["OpenDistance"], (double)propertyValues["ObjectDetectionWidth"]);
        }

    }
}
