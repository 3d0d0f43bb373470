using System;
using System.Globalization;
using System.Collections.Generic;
using System.Text;

namespace Brimerel.Automation.Motion.Framework.MotionData {
	/// <summary>
	/// Represents the union point sets of a list of integer ranges.
	/// </summary>
	public class MatchList {
		// List of ranges.
		private List<MatchRange> ranges = new List<MatchRange>();
		/// <summary>Construct a completely empty, valid matching set.</summary>
		public MatchList() {
		}
		/// <summary>Construct a copy of another matching set.</summary>
		public MatchList(MatchList m) {
			// MatchRange is a struct, so the copied list is independent of the source.
			ranges = new List<MatchRange>(m.ranges);
		}
		/// <summary>Initialize an instance from the specified string, which must conform to rangeSpecifier :== ( integer | integer ".." | ".." integer | integer ".." integer ) [ ","...].</summary>
		public MatchList(string rangeSpecifier) : this() {
			if (rangeSpecifier == null) {
				throw new ArgumentNullException("rangeSpecifier");
			}
			try {
				// Spaces are removed first, so "1 .. 5, 8" parses like "1..5,8".
				rangeSpecifier = rangeSpecifier.Replace(" ", "");
				if (String.IsNullOrEmpty(rangeSpecifier)) {
					return;
				}
				string[] rStrings = rangeSpecifier.Split(new Char[] { ',' });
				foreach (string s in rStrings) {
					int low, high;
					string[] parts = s.Split(new string[] { ".." }, StringSplitOptions.None);
					// A leading ".." means no lower bound: "..5" becomes int.MinValue..5.
					if (String.IsNullOrEmpty(parts[0])) {
						low = int.MinValue;
					} else {
						low = int.Parse(parts[0], CultureInfo.InvariantCulture);
					}
					if (parts.Length < 2) {
						// A lone number is a one-point range: "8" becomes 8..8.
						high = low;
					} else {
						if (String.IsNullOrEmpty(parts[1])) {
							// A trailing ".." means no upper bound: "3.." becomes 3..int.MaxValue.
							high = int.MaxValue;
						} else {
							high = int.Parse(parts[1], CultureInfo.InvariantCulture);
						}
					}
					AddRange(low, high);
				}
			} catch (Exception e) {
				// Parse, overflow and reversed-bound errors all surface as one ArgumentException
				// that keeps the cause as its inner exception.
				if ((e is ArgumentException) || (e is FormatException) || (e is OverflowException)) {
					throw new ArgumentException(String.Format(CultureInfo.InvariantCulture,
						"Invalid range specifier"), "rangeSpecifier", e);
				} else {
					throw;
				}
			}
		}
		/// <summary>The MatchesAny property getter: true when no ranges are set.</summary>
		public bool MatchesAny {
			get {
				return (ranges.Count == 0);
			}
		}
		/// <summary>Decide whether this object matches the specified value.</summary>
		public bool Matches(int n) {
			// An empty list matches every number; Clear relies on this.
			if (ranges.Count == 0) {
				return true;
			}
			foreach (MatchRange range in ranges) {
				if (range.Matches(n)) {
					return true;
				}
			}
			return false;
		}
		/// <summary>Empty the MatchList, so that it will match any number.</summary>
		public void Clear() {
			ranges.Clear();
		}
		/// <summary>Update the set with the specified range.</summary>
		public void AddRange(int low, int high) {
			// Widen the new bounds to absorb any range that holds an endpoint: with {1..5, 7..9},
			// adding 4..8 becomes 1..9.
			foreach (MatchRange range in ranges) {
				if (range.Matches(low)) {
					if (range.Low < low) {
						low = range.Low;
					}
				}
				if (range.Matches(high)) {
					if (range.High > high) {
						high = range.High;
					}
				}
			}
			for (int i = 0; i < ranges.Count; i++) {
				if (ranges[i].Matches(low) || ranges[i].Matches(high)) {
					ranges.RemoveAt(i);
					// Step back so the element shifted into slot i is checked too.
					i--;
				}
			}
			ranges.Add(new MatchRange(low, high));
			// Keeps ranges ordered by CompareTo, so ToString lists them low to high.
			ranges.Sort();
		}
		/// <summary>Return a string that looks like our component parsed.</summary>
		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			bool first = true;
			foreach (MatchRange range in ranges) {
				if (!first) {
					sb.Append(",");
				}
				first = false;
				// Open ends print as nothing, and one-point ranges print as a bare number, e.g.
				// "..5,8,10..".
				if (range.Low != int.MinValue) {
					sb.Append(range.Low.ToString(CultureInfo.InvariantCulture));
				}
				if (range.High != range.Low) {
					sb.Append("..");
					if (range.High != int.MaxValue) {
						sb.Append(range.High.ToString(CultureInfo.InvariantCulture));
					}
				}
			}
			return sb.ToString();
		}
	}
}
