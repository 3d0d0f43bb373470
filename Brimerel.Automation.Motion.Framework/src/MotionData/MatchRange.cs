using System;
using System.Globalization;

namespace Brimerel.Automation.Motion.Framework.MotionData {
	/// <summary>
	/// Represents a closed range within which numbers are considered to match.
	/// </summary>
	/// <remarks>
	/// This is essentially a small integer interval, with some added capabilities:
	/// - An interval can be half-open to represent an infinite range.
	/// - Comparing objects is done on the lower boundary of the range first, then on the upper boundary.
	/// </remarks>
	internal struct MatchRange : IComparable {
		// Lower boundary, inclusive.
		private int low;
		// Upper boundary, inclusive.
		private int high;
		/// <summary>The Low property getter.</summary>
		public int Low {
			get {
				return low;
			}
		}
		/// <summary>The High property getter.</summary>
		public int High {
			get {
				return high;
			}
		}
		/// <summary>Decide whether the specified number matches this range.</summary>
		public bool Matches(int n) {
			// Both ends are inclusive; int.MinValue and int.MaxValue act as open ends.
			return (n >= low) && (n <= high);
		}
		/// <summary>Compare to another object.</summary>
		public int CompareTo(object obj) {
			if (!(obj is MatchRange)) {
				throw new ArgumentException(String.Format(
					CultureInfo.InvariantCulture,
					"Not a MatchRange object"), "obj");
			}
			MatchRange mre = (MatchRange)obj;
			// Orders by low bound, then high bound: 1..5 sorts before 1..8, which sorts before
			// 2..3.
			if (low < mre.low) {
				return -1;
			} else if (low == mre.low) {
				return high.CompareTo(mre.high);
			} else {
				return 1;
			}
		}
		/// <summary>Initialize a new instance with the specified range.</summary>
		public MatchRange(int low, int high) {
			// Reversed bounds are rejected; MatchList turns this into an "Invalid range specifier"
			// error.
			if (high < low) {
				throw new ArgumentOutOfRangeException("high");
			}
			this.low = low;
			this.high = high;
		}
	}
}
