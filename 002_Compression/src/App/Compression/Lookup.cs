using Microsoft.FSharp.Collections;
namespace App.Compression {
  internal static class Lookup {
    /// <summary>
    /// Offset is the only writable field; everything else is fixed after initialization.
    /// </summary>
    internal static int Offset;
    internal static readonly int HeaderSize;
    internal static readonly byte DefaultFlag;
    internal static readonly int ItemLimit;
    internal static readonly int InitialStep;
    internal static readonly int[] LargeBuffer;
    internal static readonly int[] MediumBuffer;
    internal static readonly int[] SecondaryBuffer;
    /// <summary>
    /// Static constructor runs once before first use of Lookup; buffers are shared by every caller,
    /// so contents persist between uses unless a caller clears them.
    /// </summary>
    static Lookup() {
      var headerSize = 12;
      HeaderSize = headerSize;
      var defaultFlag = 1;
      DefaultFlag = (byte)defaultFlag;
      var itemLimit = 10;
      ItemLimit = itemLimit;
      var initialStep = 1;
      InitialStep = initialStep;
      // ArrayModule.Create fills with zero, so buffers start cleared.
      var largeBuffer = ArrayModule.Create<int>(500000, 0);
      LargeBuffer = largeBuffer;
      var mediumBuffer = ArrayModule.Create<int>(50000, 0);
      MediumBuffer = mediumBuffer;
      var secondaryBuffer = ArrayModule.Create<int>(50000, 0);
      SecondaryBuffer = secondaryBuffer;
    }
  }
}
