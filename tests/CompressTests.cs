/*
 * Unit tests of Compress helpers on small hand-built inputs: script runs read from an alignment,
 * the counter closure and seqmaxindex, the split into roots and encoded reads, uncovered
 * destination bases, and placement with reorder. Script runs are (src start, dest start, length),
 * and codes are (source read, destination read, script).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;
using QuickGraph;
using Xunit;

namespace Tests
{
    public class CompressTests
    {
        [Fact]
        public void ScriptRunsComeFromTheAlignmentInAscendingOrder()
        {
            byte[] src = { 0, 1, 2, 3 };
            // dest is src with an extra 1 at index 1 and a trailing 0; the Left pointers sit in
            // those two dest columns, 1 and 5, and the expected runs leave both bases uncovered.
            byte[] dest = { 0, 1, 1, 2, 3, 0 };
            var reverse = new Compress.pred[4, 6];
            reverse[3, 5] = new Compress.pred(Compress.direction.Left, Compress.fromMatrix.Match);
            reverse[0, 1] = new Compress.pred(Compress.direction.Left, Compress.fromMatrix.Match);
            // The last bases differ, so the first run found has length 0 and is dropped.
            var alignment = new Compress.AlignResult<byte[]>(src, dest, Compress.fromMatrix.Match, reverse);
            // Src 0 matches dest 0 for one base, and src 1 to 3 match dest 2 to 4.
            Assert.Equal(new[] { Tuple.Create(0, 0, 1), Tuple.Create(1, 2, 3) }, Compress._compute_script(alignment));
        }

        [Fact]
        public void CounterAndSeqmaxindex()
        {
            FSharpFunc<Unit, int> first = Compress.counter();
            Assert.Equal(1, first.Invoke(null));
            Assert.Equal(2, first.Invoke(null));
            // A fresh counter starts again at 1, so each closure keeps its own count.
            Assert.Equal(1, Compress.counter().Invoke(null));
            // The result is (maximum, index); 7 occurs at 1 and 3, and the first index is
            // expected.
            Assert.Equal(Tuple.Create(7, 1), Compress.seqmaxindex(new[] { 3, 7, 2, 7 }));
        }

        [Fact]
        public void RootsAreTheReadsWithNoProfitableTreeEdge()
        {
            var costs = new Dictionary<SEdge<int>, int> { { new SEdge<int>(0, 1), 5 }, { new SEdge<int>(1, 2), -3 } };
            var tree = new[]
            {
                new KeyValuePair<int, SEdge<int>>(1, new SEdge<int>(0, 1)),
                new KeyValuePair<int, SEdge<int>>(2, new SEdge<int>(1, 2)),
                new KeyValuePair<int, SEdge<int>>(3, new SEdge<int>(2, 3)),   // no cost: 0
            };
            // With five reads, reads 0 and 4 have no tree edge and read 2's edge costs -3, so
            // these three are roots; read 3's edge has no cost entry and still leaves it encoded.
            Tuple<HashSet<int>, Dictionary<int, SEdge<int>>> split = Compress.filter_roots(5, costs, tree);
            Assert.Equal(new[] { 0, 2, 4 }, split.Item1.OrderBy(r => r));
            Assert.Equal(new[] { 1, 3 }, split.Item2.Keys);
            Assert.Equal(new SEdge<int>(0, 1), split.Item2[1]);
        }

        [Fact]
        public void NotEncodedBasesAreTheGapsAndTheTail()
        {
            byte[] dest = Enumerable.Range(10, 10).Select(b => (byte)b).ToArray();
            // These runs cover dest positions 2 to 4 and 6 to 7, leaving 0, 1, 5, 8 and 9, whose
            // values are 10, 11, 15, 18 and 19.
            var runs = new[] { Tuple.Create(0, 2, 3), Tuple.Create(4, 6, 2) };
            Assert.Equal(new byte[] { 10, 11, 15, 18, 19 }, Compress.get_not_encoded_in_dest(new byte[10], dest, runs));
        }

        [Fact]
        public void PlacementsNumberRootsFirstAndReorderFollowsThem()
        {
            byte[][] reads = { new byte[] { 0 }, new byte[] { 1 }, new byte[] { 2 } };
            Exception noRoots = Assert.Throws<Exception>(() => Compress.generate_code_seqs(reads, new HashSet<int>(), new Tuple<int, int, Tuple<int, int, int>[]>[0]));
            Assert.Equal("no roots!\n", noRoots.Message);

            // Read 2 is the root, read 0 is copied from it and read 1 from read 0.
            var codes = new[] { Tuple.Create(2, 0, new Tuple<int, int, int>[0]), Tuple.Create(0, 1, new Tuple<int, int, int>[0]) };
            var placed = Compress.generate_code_seqs(reads, new HashSet<int> { 2 }, codes);
            // The codes are enumerated before the placements are read, the same order
            // Compress.test keeps; each output code starts with its source's placement, so root 2
            // gives 0 and read 0 gives 1.
            Assert.Equal(new[] { 0, 1 }, placed.Item2.Item2.Select(code => code.Item1));
            Dictionary<int, int> placements = placed.Item1;
            Assert.Equal(new[] { 1, 2, 0 }, new[] { 0, 1, 2 }.Select(read => placements[read]));
            Assert.Equal(new[] { reads[2], reads[0], reads[1] }, Compress.reorder(reads, placements));

            // Three reads with two placements make reorder throw.
            placements.Remove(1);
            Exception differ = Assert.Throws<Exception>(() => Compress.reorder(reads, placements));
            Assert.Equal("The numbers of reads and placements differ", differ.Message);
        }
    }
}
