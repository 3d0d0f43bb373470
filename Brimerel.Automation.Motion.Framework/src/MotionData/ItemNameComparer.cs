/*
 * Orders item names so that bracketed integer subscripts compare by numeric value rather than
 * character by character, so "a[2]" sorts before "a[10]" where a plain ordinal comparison would
 * put "a[10]" first. Null arguments throw ArgumentNullException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Brimerel.Automation.Motion.Framework.MotionData
{
    /// <summary>
    /// Comparer used to sort the items by their name in a natural fashion, taking subscripts into account
    /// </summary>
    public class ItemNameComparer : IComparer<string>
    {
        #region IComparer<string> Members

        public int Compare(string x, string y)
        {
            // null check
            if (x == null) throw new ArgumentNullException("x");
            if (y == null) throw new ArgumentNullException("y");

            while (true)
            {
                int startOfSubScriptX = x.IndexOf('[');
                int endOfSubScriptX = x.IndexOf(']');
                int startOfSubScriptY = y.IndexOf('[');
                int endOfSubScriptY = y.IndexOf(']');

                // Falls back to ordinal comparison when either name has no '[', or its first ']'
                // is missing (IndexOf gives -1) or comes before its first '['.
                if (startOfSubScriptX < 0 || startOfSubScriptY < 0 || endOfSubScriptX < startOfSubScriptX || endOfSubScriptY < startOfSubScriptY)
                {
                    return string.Compare(x, y, StringComparison.Ordinal);
                }

                // Compares the text up to and including the first '[', so "ab[1]" and "a[1]" are
                // told apart here before any subscript is read.
                int baseNameCompareResult = string.Compare(x.Substring(0, startOfSubScriptX + 1), y.Substring(0, startOfSubScriptY + 1), StringComparison.Ordinal);

                if (baseNameCompareResult != 0)
                {
                    return baseNameCompareResult;
                }

                int subScriptX;
                int subScriptY;
                // Both subscripts must parse as invariant-culture integers; "a[i]" against "a[1]"
                // falls back to ordinal comparison of the current strings.
                if (int.TryParse(x.Substring(startOfSubScriptX + 1, endOfSubScriptX - startOfSubScriptX - 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out subScriptX) &&
                    int.TryParse(y.Substring(startOfSubScriptY + 1, endOfSubScriptY - startOfSubScriptY - 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out subScriptY))
                {
                    if (subScriptX > subScriptY)
                    {
                        return +1;
                    }
                    else if (subScriptX < subScriptY)
                    {
                        return -1;
                    }

                    // Equal subscripts: drop everything through ']' and loop on the remainders, so
                    // "a[1][3]" against "a[1][20]" next compares "[3]" with "[20]" and returns -1.
                    x = x.Substring(endOfSubScriptX + 1);
                    y = y.Substring(endOfSubScriptY + 1);
                }
                else
                {
                    return string.Compare(x, y, StringComparison.Ordinal);
                }
            }
        }

        #endregion
    }
}
