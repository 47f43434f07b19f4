/*
 * Holds shared static settings and preallocated integer buffers, all assigned once in the static
 * constructor; only Offset can be reassigned afterwards.
 */
using Microsoft.FSharp.Collections;
namespace App.Compression {
  internal static class Lookup {
    internal static int Offset;
    internal static readonly int KmerLength;
    internal static readonly byte Threshold;
    internal static readonly int StartCost;
    internal static readonly int CharCost;
    internal static readonly int[] NeighborScratch;
    internal static readonly int[] ThisPosScratch;
    internal static readonly int[] NeighborPosScratch;
    static Lookup() {
      KmerLength = 12;
      Threshold = 1;
      StartCost = 10;
      CharCost = 1;
      // Each buffer is created zero-filled once and shared by every caller, so its contents
      // persist from one use to the next.
      NeighborScratch = ArrayModule.Create<int>(500000, 0);
      ThisPosScratch = ArrayModule.Create<int>(50000, 0);
      NeighborPosScratch = ArrayModule.Create<int>(50000, 0);
    }
  }
}
