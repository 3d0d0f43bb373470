/*
 * Exposes one RegionItem as editable properties and reports validation errors through
 * IDataErrorInfo. It turns text typed by the user into the item's typed fields and turns those
 * fields back into text. Every property reads or writes the wrapped item directly, so an edit
 * takes effect at once with no commit step. Error and the indexer first ask the item's IsValid.
 * Only when that is false are per-property messages worked out, from the same item state that the
 * setters change.
 */
using System;
using System.Text;
using System.ComponentModel;
using Brimerel.Automation.Motion.Framework.MotionData;
using System.Drawing.Design;

namespace Brimerel.Automation.Motion.Framework.Forms.Controls {
    internal class RegionWrapper : IDataErrorInfo {
        RegionItem region;

        public string FullName {
            get {
                return region.FullName;
            }
        }
        public string Comment {
            get {
                return region.Comment;
            }
            set {
                // Comment text is stored trimmed, so "  note " becomes "note".
                region.Comment = value.Trim();
            }
        }
        public string MatchesString {
            get {
                if (region.Matches != null) return region.Matches.ToString();
                return String.Empty;
            }
            set {
                // Replaces the whole match list with one built from the given text; the getter
                // returns that list's ToString form, or an empty string when no list is set.
                region.Matches = new MatchList(value);
            }
        }
        public bool MatchesAllNumbers {
            get {
                // With no match list set, the region counts as matching every number and true is
                // returned; otherwise the list's MatchesAny decides.
                if (region.Matches != null) return region.Matches.MatchesAny;
                return true;
            }
        }
        public double CapsuleRadius {
            get {
                return region.CapsuleRadius;
            }
            set {
                region.CapsuleRadius = value;
            }
        }
        public bool StraightLine {
            get {
                return region.StraightLine;
            }
            set {
                region.StraightLine = value;
            }
        }
        /// <summary>
        /// RequireGripperClosed and RequireGripperOpen share the single RequiredGripperState field,
        /// so setting one to true makes the other read false.
        /// </summary>
        public bool RequireGripperClosed {
            get {
                return region.RequiredGripperState == RequiredGripCommandState.Closed;
            }
            set {
                if (value == true) {
                    region.RequiredGripperState = RequiredGripCommandState.Closed;
                } else {
                    // Clearing falls back to Any only when Closed is the current state; if Opened
                    // is set, clearing this flag leaves Opened untouched.
                    if (region.RequiredGripperState == RequiredGripCommandState.Closed) {
                        region.RequiredGripperState = RequiredGripCommandState.Any;
                    }
                }
            }
        }
        public bool RequireGripperOpen {
            get {
                return region.RequiredGripperState == RequiredGripCommandState.Opened;
            }
            set {
                if (value == true) {
                    region.RequiredGripperState = RequiredGripCommandState.Opened;
                } else {
                    // Same rule as for Closed: an existing Closed requirement survives clearing
                    // this flag.
                    if (region.RequiredGripperState == RequiredGripCommandState.Opened) {
                        region.RequiredGripperState = RequiredGripCommandState.Any;
                    }
                }
            }
        }
        /// <summary>
        /// Shows the pattern list as one string with a single space between patterns.
        /// </summary>
        public string LocationPatternsString {
            get {
                StringBuilder result = new StringBuilder();
                for (int x = 0; x < region.LocationPatterns.Count; x++) {
                    if (x != 0) {
                        result.Append(" ");
                    }
                    result.Append(region.LocationPatterns[x]);
                }
                return result.ToString();
            }
            set {
                // The old list is cleared before parsing, so the text replaces the patterns rather
                // than adding to them. Empty pieces from runs of spaces are skipped, so "A  B"
                // gives exactly the two patterns A and B.
                region.LocationPatterns.Clear();
                string[] patterns = value.Split(new char[] {' '});
                foreach (string pattern in patterns) {
                    if (!String.IsNullOrEmpty(pattern)) {
                        region.LocationPatterns.Add(pattern);
                    }
                }
            }
        }
        public string SettingsName {
            get {
                return region.SettingsName;
            }
            set {
                region.SettingsName = value.Trim();
            }
        }

        public string Error {
            get {
                if (region.IsValid) {
                    return "";
                }
                return "Invalid region data.";
            }
        }
        public string this[string columnName] {
            get {
                // Per-column checks run only when the item as a whole reports invalid, and a valid
                // item yields no message for any column. Column names not handled below, and
                // handled names whose check passes, also return an empty string.
                if (region.IsValid) {
                    return "";
                }
                switch (columnName) {
                    case "FullName":
                        if (DBConfiguration.FullNameIsValid(this.FullName) == false) {
                            return Resources.invalidItemName;
                        }
                        break;
                    case "CapsuleRadius":
                        // A radius below 1.0, for example 0.5, gets this message.
                        if (region.CapsuleRadius < 1.0) {
                            return "Capsule radius must be >= 1.0.";
                        }
                        break;
                    case "Comment":
                    case "MatchesAllNumbers":
                    case "StraightLine":
                        break;
                    case "LocationPatternsString":
                        if (region.LocationPatterns.Count == 0) {
                            //location patterns are not required.
                            return "";
                        }
                        foreach (string s in region.LocationPatterns) {
                            if (DBConfiguration.ItemPatternIsValid(s) == false) {
                                return "Invalid location pattern in list.";
                            }
                        }
                        break;
                    case "SettingsName":
                        // A settings name may be left empty only when there are no location
                        // patterns. Any non-empty name, or an empty name while patterns exist,
                        // must pass DBConfiguration.FullNameIsValid.
                        if (region.LocationPatterns.Count == 0) {
                            //this particular settings name is not required since there
                            //are no location patterns.
                            if (String.IsNullOrEmpty(region.SettingsName)) {
                                return "";
                            }
                        }
                        if (DBConfiguration.FullNameIsValid(region.SettingsName) == false) {
                            return "Invalid settings name in list.";
                        }
                        break;
                }
                return "";
            }
        }
        public RegionWrapper(RegionItem r) {
            this.region = r;
        }
    }
}
