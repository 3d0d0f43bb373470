using System.Collections;
using System.ComponentModel;

namespace Brimerel.Automation.Motion.Framework.Locations
{
    /// <summary>
    /// A type converter for Quaternion.
    /// </summary>
    /// <remarks>
    /// This only supports creation of new instances and no other features
    /// of <see cref="TypeConverter"/>.
    /// </remarks>
    public class QuaternionConverter : ExpandableObjectConverter
    {
        /// <summary>Initializes a new instance of the <see cref="QuaternionConverter"/> class.</summary>
        public QuaternionConverter()
            : base()
        {
        }

        /// <overloads>
        /// Indicates whether this object supports the specified property of the object.
        /// </overloads>
        /// <summary>Gets a value indicating whether the <see cref="CreateInstance(ITypeDescriptorContext, IDictionary)"/> method is supported.</summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides the formatting context.</param>
        /// <returns><c>true</c> if the method is supported.</returns>
        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            // Always true so that property grids rebuild the value through CreateInstance when a
            // component changes.
            return true;
        }

        /// <summary>
        /// Creates an object of Quaternion using the supplied property values.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides the formatting context.</param>
        /// <param name="propertyValues">
        /// An <see cref="object"/> instance whose values correspond to the named properties.
        /// </param>
        /// <returns>A Quaternion.</returns>
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // The keys must match the property names X, Y, Z and W exactly; a missing key or a
            // value that is not a boxed double makes the cast throw.
            return new Quaternion(
                (double)propertyValues["X"],
                (double)propertyValues["Y"],
                (double)propertyValues["Z"],
                (double)propertyValues["W"]);
        }
    }
}
