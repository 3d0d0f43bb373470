using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Brimerel.Automation.Motion.Framework.MotionPlatforms
{
	/// <summary>
	/// Provides a converter to convert to and from MotionSettings.
	/// For more information, see http://msdn2.microsoft.com/en-us/library/system.componentmodel.typeconverter.aspx
	/// </summary>
	public class MotionSettingsConverter : TypeConverter
	{
		/// <summary>
		/// Determines whether conversion from string type is allowed
		/// </summary>
		/// <param name="context">Type descriptor context</param>
		/// <param name="sourceType">Candidate source type of conversion</param>
		/// <returns>True if source type can be converted to MotionSettings, false otherwise</returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// Only strings are added to what the base converter accepts.
			if (sourceType == typeof(string))
			{
				return true;
			}

			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Converts from a string to a MotionSettings
		/// </summary>
		/// <param name="context">Type descriptor context</param>
		/// <param name="culture">The culture into which value is converted</param>
		/// <param name="value">Value that is being converted</param>
		/// <returns>The value, as converted from the string</returns>
		/// <exception cref="FormatException">Incorrect string format for MotionSettings</exception>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string stringData = value as string;
			if (stringData != null)
			{
				// The culture argument is not used; the accepted text format is whatever
				// MotionSettings.Parse accepts.
				return MotionSettings.Parse(stringData);
			}

			// Non-string values go to the base converter, which throws NotSupportedException.
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// This will get called when a new instance of a thing is needed... such as when deserializing
		/// something that has a readonly property of a class that has a type converter... such
		/// as CarrierTransporter.Parameters.
		/// </summary>
		/// <param name="context">Type descriptor context</param>
		/// <returns>Always returns true</returns>
		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			// Returning true tells the component model to rebuild the value through CreateInstance
			// when one of its properties changes, rather than setting the property on the existing
			// object.
			return true;
		}

		/// <summary>
		/// This will get called when a new instance of a thing is needed... such as when deserializing
		/// something that has a readonly property of a class that has a type converter... such
		/// as CarrierTransporter.Parameters.
		/// </summary>
		/// <param name="context">Type descriptor context</param>
		/// <param name="propertyValues">Property values from the XML deserialization</param>
		/// <returns>Result of the conversion</returns>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "context", Justification = "Called by code that won't pass a null context.")]
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// Each entry must be a boxed double under its exact key. A missing key unboxes null
			// and throws NullReferenceException, and a boxed int or float throws
			// InvalidCastException.
			return new MotionSettings(
				(double)propertyValues["Velocity"],
				(double)propertyValues["Acceleration"],
				(double)propertyValues["Jerk"]);
		}
	}
}
