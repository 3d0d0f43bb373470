namespace Brimerel.Automation.Motion.Devices.Common
{
  using System.Runtime.Serialization;

  /// <summary>
  /// Error counter support
  /// </summary>
  public struct TransportLayerErrorCounters
  {
    /// <summary>
    /// A default instance has every count at zero. Because this is a struct, reading or assigning
    /// it copies all five counts. To change one count held in a property, read the whole struct,
    /// modify the copy and assign it back.
    /// </summary>
    private ulong headerErrorCount;
    private ulong checksumErrorCount;
    private ulong ioErrorCount;
    private ulong sequenceErrorCount;
    private ulong timeoutErrorCount;

    /// <summary>
    /// Gets or sets HeaderErrorCount.
    /// </summary>
    public ulong HeaderErrorCount
    {
      get
      {
        return this.headerErrorCount;
      }

      // Setters accept any value, including zero to reset a single count.
      set
      {
        this.headerErrorCount = value;
      }
    }

    /// <summary>
    /// Gets or sets ChecksumErrorCount.
    /// </summary>
    public ulong ChecksumErrorCount
    {
      get
      {
        return this.checksumErrorCount;
      }

      set
      {
        this.checksumErrorCount = value;
      }
    }

    /// <summary>
    /// Gets or sets IOErrorCount.
    /// </summary>
    public ulong IOErrorCount
    {
      get
      {
        return this.ioErrorCount;
      }

      set
      {
        this.ioErrorCount = value;
      }
    }

    /// <summary>
    /// Gets or sets SequenceErrorCount.
    /// </summary>
    public ulong SequenceErrorCount
    {
      get
      {
        return this.sequenceErrorCount;
      }

      set
      {
        this.sequenceErrorCount = value;
      }
    }

    /// <summary>
    /// Gets or sets TimeoutErrorCount.
    /// </summary>
    public ulong TimeoutErrorCount
    {
      get
      {
        return this.timeoutErrorCount;
      }

      set
      {
        this.timeoutErrorCount = value;
      }
    }

    /// <summary>
    /// The code to implement the GetHashCode function for the struct.
    /// </summary>
    /// <returns> The hash of the struct.</returns>
    public override int GetHashCode()
    {
      // Equal counters always give equal hashes, because the five counts are combined by XOR.
      // Swapped values collide, and so do equal pairs: header 5 and checksum 5, others 0, hash the
      // same as all zero.
      return this.headerErrorCount.GetHashCode()
        ^ this.checksumErrorCount.GetHashCode()
        ^ this.ioErrorCount.GetHashCode()
        ^ this.sequenceErrorCount.GetHashCode()
        ^ this.timeoutErrorCount.GetHashCode();
    }

    /// <summary>
    /// The code to implement the Equals function for the struct.
    /// </summary>
    /// <param name="obj"> The object that is used to compare to the struct for equality.</param>
    /// <returns> true if equal, false if not equal</returns>
    public override bool Equals(object obj)
    {
      // The type test makes null or any other type return false rather than throw, and only then
      // unboxes and compares through ==.
      return obj is TransportLayerErrorCounters && this == (TransportLayerErrorCounters)obj;
    }

    /// <summary>
    /// Carries code to implement the == operator for the struct.
    /// </summary>
    /// <param name="a"> The first struct to be compared.</param>
    /// <param name="b"> The second struct to be compared.</param>
    /// <returns> true if equal, false if not equal</returns>
    public static bool operator ==(TransportLayerErrorCounters a, TransportLayerErrorCounters b)
    {
      // Two sets are equal only when all five counts match. A new counter field must be added here
      // and to GetHashCode, or equal values could hash differently.
      return a.headerErrorCount == b.headerErrorCount && 
        a.checksumErrorCount == b.checksumErrorCount &&
        a.ioErrorCount == b.ioErrorCount &&
        a.sequenceErrorCount == b.sequenceErrorCount &&
        a.timeoutErrorCount == b.timeoutErrorCount;
    }

    /// <summary>
    /// Carries code to implement the != operator for the struct.
    /// </summary>
    /// <param name="a"> The first struct to be compared.</param>
    /// <param name="b"> The second struct to be compared.</param>
    /// <returns> true if not equal, false if equal</returns>
    public static bool operator !=(TransportLayerErrorCounters a, TransportLayerErrorCounters b)
    {
      // Defined as the negation of == so the two operators can never disagree.
      return !(a == b);
    }
  }

  /// <summary>
  /// Exception class for transport layer errors.
  /// </summary>
  [System.Serializable]
  public class TransportLayerException : System.Exception
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="TransportLayerException"/> class.
    /// </summary>
    public TransportLayerException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TransportLayerException"/> class.
    /// </summary>
    /// <param name="message">Message string</param>
    public TransportLayerException(string message)
      : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TransportLayerException"/> class.
    /// </summary>
    /// <param name="message">Message string</param>
    /// <param name="inner">Inner exception object</param>
    public TransportLayerException(string message, System.Exception inner)
      : base(message, inner)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TransportLayerException"/> class.
    /// </summary>
    /// <param name="info">SerializationInfo object</param>
    /// <param name="context">StreamingContext object</param>
    protected TransportLayerException(
      SerializationInfo info,
      StreamingContext context)
      : base(info, context)
    {
    }
  }

  /// <summary>
  /// Interface specifying the methods that a transport layer must implement.
  /// </summary>
  public interface ITransportLayer
  {
    /// <summary>
    /// Gets or sets the number of transactions that have completed.
    /// </summary>
    ulong TransactionCount { get; set; }

    /// <summary>
    /// Gets or sets the ErrorCounters property for the transport layer.
    /// </summary>
    TransportLayerErrorCounters ErrorCounters { get; set; }

    /// <summary>
    /// Open the Transport Layer.
    /// </summary>
    void Open();

    /// <summary>
    /// Close the transport layer.
    /// </summary>
    void Close();

    /// <summary>
    /// Resynchronize the transport layer.
    /// </summary>
    void Resynchronize();

    /// <summary>
    /// Perform a transaction on the transport layer.
    /// </summary>
    /// <param name="address">The slave device's address  to which we are sending the message</param>
    /// <param name="message">The  request message</param>
    /// <param name="reply">The reply message</param>
    void Transaction(ulong address, byte[] message, out byte[] reply);
  }
}
