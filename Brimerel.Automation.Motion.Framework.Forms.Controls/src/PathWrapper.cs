/*
 * Adapts a PathItem for data binding, with each property reading from or writing straight into the
 * wrapped item. List values become space-separated text, and the required gripper state becomes
 * two boolean flags. Validation goes through IDataErrorInfo: Error gives one row-level message,
 * and the indexer gives per-column messages. The indexer checks columns only after the item's own
 * IsValid test has failed. The only state kept is the wrapped item, so every edit takes effect on
 * it at once.
 */
using Brimerel.Automation.Motion.Framework.MotionData;
using System.ComponentModel;
using System.Text;

namespace Brimerel.Automation.Motion.Framework.Forms.Controls
{
    class PathWrapper : IDataErrorInfo
    {
        /// <summary>
        /// The wrapped item, set by the constructor and read by every property, so a null item
        /// makes any property access throw.
        /// </summary>
        Brimerel.Automation.Motion.Framework.MotionData.PathItem path;

        public string FullName
        {
            get
            {
                return path.FullName;
            }
        }

        public string Comment
        {
            get
            {
                return path.Comment;
            }
            set
            {
                // Surrounding whitespace is removed before storing; assigning null throws because
                // Trim is called on it.
                path.Comment = value.Trim();
            }
        }

        public string MatchesString
        {
            get
            {
                // A missing match list is shown as empty text.
                if(path.Matches != null)
                    return path.Matches.ToString();
                return string.Empty;                        
            }
            set
            {
                // Parsing is left to the MatchList constructor, and the result replaces the
                // previous list whatever the text, including empty text.
                path.Matches = new MatchList(value);
            }
        }

        public bool MatchesAllNumbers
        {
            get
            {
                // With no match list, the path counts as matching any number.
                if (path.Matches != null)
                    return path.Matches.MatchesAny;
                return true;
            }
        }


        public double CapsuleRadius
        {
            get
            {
                return path.CapsuleRadius;
            }
            set
            {
                path.CapsuleRadius = value;
            }
        }


        public bool StraightLine
        {
            get
            {
                return path.StraightLine;
            }
            set
            {
                path.StraightLine = value;
            }
        }


        /// <summary>
        /// This property and RequireGripperOpen are two views of the single RequiredGripperState,
        /// so setting one true makes the other read false.
        /// </summary>
        public bool RequireGripperClosed
        {
            get
            {
                return path.RequiredGripperState == RequiredGripCommandState.Closed;
            }
            set
            {
                if (value)
                {
                    path.RequiredGripperState = RequiredGripCommandState.Closed;
                    return;
                }
                // Clearing resets to Any only when the state is Closed, so unchecking this while
                // the state is Opened leaves Opened in place.
                if (path.RequiredGripperState == RequiredGripCommandState.Closed)
                {
                    path.RequiredGripperState = RequiredGripCommandState.Any;
                }
            }
        }


        public bool RequireGripperOpen
        {
            get
            {
                return path.RequiredGripperState == RequiredGripCommandState.Opened;
            }
            set
            {
                if (value)
                {
                    path.RequiredGripperState = RequiredGripCommandState.Opened;
                    return;
                }
                if (path.RequiredGripperState == RequiredGripCommandState.Opened)
                {
                    path.RequiredGripperState = RequiredGripCommandState.Any;
                }
            }
        }

        public string LocationPatternsString
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                // Items are joined with single spaces, e.g. the list A, B gives "A B".
                for (int i = 0; i < path.LocationPatterns.Count; i++)
                {
                    if (i != 0)
                        sb.Append(" ");
                    sb.Append(path.LocationPatterns[i]);
                }

                return sb.ToString();
            }
            set
            {
                // The list is cleared first so the text fully replaces it; empty or all-space text
                // leaves it empty. Runs of spaces are dropped, so "A  B" gives two items, but only
                // spaces split and tabs stay inside items.
                path.LocationPatterns.Clear();
                string[] items = value.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                foreach (string item in items)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        path.LocationPatterns.Add(item);
                    }
                }
            }
        }

        public string SettingsNamesString
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // Same space-joined format as LocationPatternsString.
                for (int i = 0; i < path.SettingsNames.Count; i++)
                {
                    if (i != 0)
                        sb.Append(" ");
                    sb.Append(path.SettingsNames[i]);
                }
                return sb.ToString();
            }
            set
            {
                // Same clear-then-split rule as the location patterns setter.
                path.SettingsNames.Clear();
                string[] items = value.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                foreach (string item in items)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        path.SettingsNames.Add(item);
                    }
                }
            }
        }

        public string Error
        {
            get
            {
                // A single row-level message with no detail; the indexer names the failing column.
                if (path.IsValid)
                    return "";
                return "Invalid path data.";                
            }
        }

        /// <summary>
        /// Error message for column
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public string this[string columnName]
        {
            get
            {
                // Column checks run only when the item as a whole is invalid, so a valid item
                // shows no column messages.
                if (path.IsValid)
                    return "";

                switch (columnName)
                {

                    case "FullName":
                        // Uses the same name rule that SettingsNamesString applies to each
                        // settings name.
                        if (!DBConfiguration.FullNameIsValid(FullName))
                        {
                            return Resources.invalidItemName;
                        }

                        break;

                    case "CapsuleRadius":
                        // Values below 1, e.g. 0.5, are reported; 1.0 passes.
                        if (CapsuleRadius < 1)
                            return "Capsule radius must be >= 1.0.";
                        break;

                    // These columns have no column-specific checks.
                    case "Comment":
                        break;

                    case "MatchesAllNumbers":
                        break;

                    case "StraightLine":
                        break;

                    case "LocationPatternsString":

                        // When both lists are empty the column reports nothing; the checks below
                        // run only if either list has entries.
                        bool locationPatternsValid = (path.LocationPatterns.Count != 0) || (path.SettingsNames.Count != 0);
                        if (locationPatternsValid)
                        {
                            foreach (string pattern in path.LocationPatterns)
                            {
                                if (!DBConfiguration.ItemPatternIsValid(pattern))
                                {
                                    return "Invalid location pattern in list.";
                                }
                            }

                            // Patterns must outnumber settings by exactly one: 3 patterns with 2
                            // settings passes, while 2 patterns with 2 settings fails.
                            if (path.LocationPatterns.Count != (path.SettingsNames.Count + 1))
                                return "There must be one more pattern in this field than there are settings.";
                        }

                        break;



                    case "SettingsNamesString":


                        // The same pairing rule is checked from the settings side, so a count
                        // mismatch marks both columns.
                        bool settingsNamesValid = (path.LocationPatterns.Count != 0) || (path.SettingsNames.Count != 0);
                        if (settingsNamesValid)
                        {
                            foreach (string name in path.SettingsNames)
                            {
                                if (!DBConfiguration.FullNameIsValid(name))
                                {
                                    return "Invalid settings name in list.";
                                }
                            }

                            // Same count rule as the location patterns column; only the message
                            // differs.
                            if (path.LocationPatterns.Count != (path.SettingsNames.Count + 1))
                                return "There must be one less setting in this field there are location patterns.";

                        }


                        break;
                }
                // Unlisted columns and columns that pass their checks get an empty message.
                return "";
            }
        }

        /// <summary>
        /// The item is held by reference, so edits through the wrapper change the caller's
        /// PathItem.
        /// </summary>
        public PathWrapper(Brimerel.Automation.Motion.Framework.MotionData.PathItem p)
        {
            path = p;
        }




    }
}
