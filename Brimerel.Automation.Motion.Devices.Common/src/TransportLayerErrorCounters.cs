/*
 * Holds five independent 64-bit tallies of transport failures, grouped by kind, and gives them
 * value equality so two snapshots can be compared field by field.
 */
using System;

namespace Brimerel.Automation.Motion.Devices.Common
{
    /// <summary>
    /// Being a struct, reading it through a property yields a copy, so incrementing a counter means
    /// reading, changing and assigning the whole value back.
    /// </summary>
    public struct TransportLayerErrorCounters
    {
        UInt64 headerErrorCount;
        UInt64 checksumErrorCount;
        UInt64 ioErrorCount;
        UInt64 sequenceErrorCount;
        UInt64 timeoutErrorCount;

        public UInt64 HeaderErrorCount
        {
            get { return this.headerErrorCount; }
            set { this.headerErrorCount = value; }
        }

        public UInt64 ChecksumErrorCount
        {
            get { return this.checksumErrorCount; }
            set { this.checksumErrorCount = value; }
        }

        public UInt64 IOErrorCount
        {
            get { return this.ioErrorCount; }
            set { this.ioErrorCount = value; }
        }

        public UInt64 SequenceErrorCount
        {
            get { return this.sequenceErrorCount; }
            set { this.sequenceErrorCount = value; }
        }

        public UInt64 TimeoutErrorCount
        {
            get { return this.timeoutErrorCount; }
            set { this.timeoutErrorCount = value; }
        }

        /// <summary>
        /// Equal values in any two counters cancel under XOR, so header 3 and checksum 3 with the
        /// rest zero hash the same as all zeros; equality still tells them apart.
        /// </summary>
        public override int GetHashCode()
        {
            return (this.headerErrorCount.GetHashCode() ^
                    this.checksumErrorCount.GetHashCode() ^
                    this.ioErrorCount.GetHashCode() ^
                    this.sequenceErrorCount.GetHashCode() ^
                    this.timeoutErrorCount.GetHashCode());
        }

        public override bool Equals(object obj)
        {
            // Null or any other type returns false before the cast, so the cast cannot throw.
            if (!(obj != null && obj is TransportLayerErrorCounters))
                return false;
            else
                return (((TransportLayerErrorCounters)obj) == this);
        }

        /// <summary>
        /// Two snapshots match only when all five counters agree.
        /// </summary>
        public static bool operator ==(TransportLayerErrorCounters a, TransportLayerErrorCounters b)
        {
            return (a.headerErrorCount == b.headerErrorCount &&
                a.checksumErrorCount == b.checksumErrorCount &&
                a.ioErrorCount == b.ioErrorCount &&
                a.sequenceErrorCount == b.sequenceErrorCount &&
                a.timeoutErrorCount == b.timeoutErrorCount);
        }

        public static bool operator !=(TransportLayerErrorCounters a, TransportLayerErrorCounters b)
        {
            return !(a == b);
        }
    }
}
