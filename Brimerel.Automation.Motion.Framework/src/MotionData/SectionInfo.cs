using System;

namespace Brimerel.Automation.Motion.Framework.MotionData
{
    /// <summary>
    /// A snapshot of a section's metadata. Database.UpdateSectionInfo copies Comment, Enabled,
    /// HandlerName and IconName back into the section of that Name.
    /// </summary>
    [Serializable]
    public class SectionInfo
    {
        /// <summary>Gets or sets the name of the section.</summary>
        public string Name { get; set; }

        /// <summary>Gets or sets a value indicating whether the section has unsaved changes.</summary>
        public bool Modified { get; set; }

        /// <summary>Gets or sets a value indicating whether the section is temporary (never saved).</summary>
        public bool Temporary { get; set; }

        /// <summary>Gets or sets the section's comment.</summary>
        public string Comment { get; set; }

        /// <summary>Gets or sets a value indicating whether the section is enabled.</summary>
        public bool Enabled { get; set; }

        /// <summary>Gets or sets the name of the section handler, such as "Default" or "Stack".</summary>
        public string HandlerName { get; set; }

        /// <summary>Gets or sets the name of the section's icon.</summary>
        public string IconName { get; set; }
    }
}
