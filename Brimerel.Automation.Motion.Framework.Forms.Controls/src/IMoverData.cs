using Brimerel.Automation.Motion.Framework.Locations;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;

namespace Brimerel.Automation.Motion.Framework.Forms.Controls
{
    /// <summary>
    /// A location value editor hosted by LocationPropertiesForm.
    /// </summary>
    public interface IMoverData
    {
        /// <summary>
        /// The location the editor shows and writes back to.
        /// </summary>
        GenericLocation LocationToEdit { get; set; }

        /// <summary>
        /// The configuration that names the axes and gives their units and limits.
        /// </summary>
        IPlatformConfiguration Mover { get; set; }

        /// <summary>
        /// Writes the edited values into LocationToEdit.
        /// </summary>
        void UpdateData();
    }
}
