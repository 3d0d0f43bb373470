using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace Brimerel.Automation.Motion.Framework.Locations
{
	/// <summary>
	/// Convert strings to Transform objects.
	/// </summary>
	public class TransformConverter : TypeConverter
	{
		/// <summary>
		/// Can we convert to a Transform from the proposed type?
		/// </summary>
		/// <param name="context">See <see cref="T:System.ComponentModel.TypeConverter"/>.</param>
		/// <param name="sourceType">See <see cref="T:System.ComponentModel.TypeConverter"/>.</param>
		/// <returns>True iff we can convert from the proposed type.</returns>
		public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
		{
			// Only strings are accepted directly; every other source type is decided by the base
			// TypeConverter.
			if ((object)sourceType == typeof(string)) return true;
			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Convert to Transform from another type.
		/// 
		/// Only conversion from strings is supported.
		/// </summary>
		/// <param name="context">See <see cref="T:System.ComponentModel.TypeConverter"/>.</param>
		/// <param name="culture">See <see cref="T:System.ComponentModel.TypeConverter"/>.</param>
		/// <param name="value">See <see cref="T:System.ComponentModel.TypeConverter"/>.</param>
		/// <returns>Transform object.</returns>
		public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// A non-string value goes to the base class, which throws NotSupportedException for
			// types it cannot convert.
			string s = value as string;
			if (s != null) return Transform.Parse(s);
			return base.ConvertFrom(context, culture, value);
		}

		#region Instantiation
		
		/// <summary>
		/// Can we create a Transform from a collection of property values?
		/// </summary>
		/// <param name="context">See <see cref="T:System.ComponentModel.TypeConverter"/>.</param>
		/// <returns>True indeed.</returns>
		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			// Returning true lets designers rebuild a Transform from its edited sub-properties
			// through CreateInstance.
			return true;
		}

		/// <summary>
		/// Create Transform from a collection of property values.
		/// </summary>
		/// <param name="context">See <see cref="T:System.ComponentModel.TypeConverter"/>.</param>
		/// <param name="propertyValues">A dictionary containing those Transform values.</param>
		/// <returns>New transform object.</returns>
		public override Object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{		
			// The dictionary must contain "Position" as a Vector3 and "Orientation" as a
			// Quaternion. A missing key yields null, and the cast then fails for a value type or
			// passes null into the constructor.
			return new Transform((Vector3) (propertyValues["Position"]), (Quaternion) (propertyValues["Orientation"]));
		}
		#endregion
	}
}
