using Brimerel.Automation.Motion.Framework.MotionData;

namespace Brimerel.Automation.Motion.Framework.Forms.Controls
{
    /// <summary>
    /// An item property form. After it closes, MotionDBEditor writes ItemToEdit back to the
    /// database when ItemModified is true.
    /// </summary>
    public interface IEditItemData
    {
        /// <summary>
        /// The item the form was opened on, holding the accepted changes.
        /// </summary>
        Item ItemToEdit { get; }

        /// <summary>
        /// True once the changes have been accepted with OK.
        /// </summary>
        bool ItemModified { get; }
    }
}
