/*
 * Exposes one SettingsItem for editing, showing its velocity and acceleration fractions as whole
 * percentages and reporting validation errors through IDataErrorInfo. The properties read and
 * write the wrapped item directly. Each speed edit builds a new MotionSettings that copies over
 * the fields not being changed. The indexer gives per-property messages only when the item's
 * IsValid is false.
 */
using System;
using System.ComponentModel;
using Brimerel.Automation.Motion.Framework.MotionData;
using System.Drawing.Design;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;

namespace Brimerel.Automation.Motion.Framework.Forms.Controls {
    internal class SettingsWrapper : IDataErrorInfo {
        SettingsItem settings;

        public string FullName {
            get {
                return settings.FullName;
            }
        }
        public string Comment {
            get {
                return settings.Comment;
            }
            set {
                settings.Comment = value.Trim();
            }
        }
        public int Velocity {
            get {
                // The stored fraction is scaled to a percentage and rounded half up: 0.257 gives
                // 25.7 + 0.5 = 26.2, which truncates to 26.
                return (int)(settings.Settings.Velocity * 100.0 + 0.5);
            }
            set {
                // Values outside 1 to 100 throw rather than being clamped. An accepted value is
                // divided by 100, so 50 is stored as 0.5, and acceleration and jerk carry over
                // from the current settings.
                if ((value < 1) || (value > 100)) {
                    throw new ArgumentException("Velocity must be >= 1% and <= 100%.");
                }
                settings.Settings = new MotionSettings(value / 100.0, settings.Settings.Acceleration, settings.Settings.Jerk);
            }
        }
        public int Acceleration {
            get {
                return (int)(settings.Settings.Acceleration * 100.0 + 0.5);
            }
            set {
                // Same range rule as Velocity; here velocity and jerk carry over and only
                // acceleration changes.
                if ((value < 1) || (value > 100)) {
                    throw new ArgumentException("Acceleration must be >= 1% and <= 100%.");
                }
                settings.Settings = new MotionSettings(settings.Settings.Velocity, value / 100.0, settings.Settings.Jerk);
            }
        }
 
        public string Error {
            get {
                if (settings.IsValid) {
                    return "";
                }
                return "Invalid settings data.";
            }
        }
        public string this[string columnName] {
            get {
                // A valid item yields an empty message for every column, and column names not
                // listed below also return empty.
                if (settings.IsValid) {
                    return "";
                }
                switch (columnName) {
                    case "FullName":
                        if (DBConfiguration.FullNameIsValid(this.FullName) == false) {
                            return Resources.invalidItemName;
                        }
                        break;
                    case "Comment":
                    case "MatchesAllNumbers":
                        break;
                    case "Velocity":
                        // This checks the stored fraction against MotionSettings' own bounds, not
                        // the rounded percentage that the property shows.
                        if ((settings.Settings.Velocity < MotionSettings.MinimumVelocity) || (settings.Settings.Velocity > MotionSettings.MaximumVelocity)) {
                            return "Velocity must be between 1 and 100%.";
                        }
                        break;
                    case "Acceleration":
                        if ((settings.Settings.Acceleration < MotionSettings.MinimumAcceleration) || (settings.Settings.Acceleration > MotionSettings.MaximumAcceleration)) {
                            return "Acceleration must be between 1 and 100%.";
                        }
                        break;
                }
                return "";
            }
        }
        public SettingsWrapper(SettingsItem s) {
            this.settings = s;
        }
    }
}
