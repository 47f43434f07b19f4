/*
 * Tests of Indexer: seed generation and the seed index, exact matches and overlaps between two
 * reads, chaining of matches into scores, and the neighbour filters. Most use the
 * TwoOverlappingAndOneApart fixture, whose known overlap gives exact expected positions. The
 * overlap routines write into Indexer's static scratch buffers, which each test reads back slot by
 * slot right after the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Xunit;

namespace Tests
{
    public class IndexerTests
    {
        internal static byte[] Bases(int length, int seed)
        {
            var random = new Random(seed);
            return Enumerable.Range(0, length).Select(i => (byte)random.Next(4)).ToArray();
        }

        /// <summary>
        /// Read 1 overlaps the last 30 bases of read 0 (positions 30 to 59), with one mismatch at
        /// its position 15; read 2 shares nothing with either.
        /// </summary>
        private static byte[][] TwoOverlappingAndOneApart()
        {
            byte[] genome = Bases(90, 11);
            byte[] read1 = genome.Skip(30).ToArray();
            read1[15] = (byte)((read1[15] + 1) % 4);
            return new[] { genome.Take(60).ToArray(), read1, Bases(60, 12) };
        }

        [Fact]
        public void SeedsAreRollingBase4ValuesIndexedByReadAndPosition()
        {
            byte[] read = Bases(20, 1);
            int[] seeds = Indexer.genseeds(read);
            // Windows are 12 bases, so a read of n bases has n - 11 seeds, and 11 bases give none.
            Assert.Equal(20 - 11, seeds.Length);
            // Seed 3 is read[3..14] as a base-4 number, with the first base most significant.
            Assert.Equal(Enumerable.Range(0, 12).Aggregate(0, (value, i) => value * 4 + read[3 + i]), seeds[3]);
            Assert.Equal(seeds, Indexer.genseeds_slow(read).ToArray());
            Assert.Empty(Indexer.genseeds(new byte[11]));

            byte[][] reads = TwoOverlappingAndOneApart();
            Dictionary<int, List<Indexer.Seed>> index = Indexer.createindex(reads);
            Dictionary<int, HashSet<int>> index_old = Indexer.createindex_old(reads);
            Assert.Equal(reads.Sum(r => Indexer.genseeds(r).Length), index.Values.Sum(list => list.Count));
            for (int r = 0; r < reads.Length; r++)
            {
                int[] readSeeds = Indexer.genseeds(reads[r]);
                for (int position = 0; position < readSeeds.Length; position++)
                {
                    Assert.Contains(new Indexer.Seed(r, position), index[readSeeds[position]]);
                    Assert.Contains(r, index_old[readSeeds[position]]);
                }
            }
            Assert.All(index.Values, list => Assert.Equal(list.OrderBy(seed => seed), list));
            Assert.Equal(index.Keys.OrderBy(k => k), index_old.Keys.OrderBy(k => k));
            // The old index keeps only the set of reads per seed; the new lists reduce to the same
            // reads.
            Assert.All(index, entry => Assert.Equal(entry.Value.Select(seed => seed.read).Distinct(), index_old[entry.Key].OrderBy(r => r)));
        }

        [Fact]
        public void OverlapOfTwoReadsFindsTheirSharedSeedsAndMatches()
        {
            byte[][] reads = TwoOverlappingAndOneApart();
            Dictionary<int, List<Indexer.Seed>> index = Indexer.createindex(reads);
            // Exact matches in order, the second resuming past the first in both reads.
            Assert.Equal(new[] { Tuple.Create(30, 0, 15), Tuple.Create(46, 16, 14) }, Indexer.fast_overlap2reads(reads, index, 0, 1));

            // Windows 30..33 and 46..48 of read 0 stand at 0..3 and 16..18 of read 1.
            var expected = new[] { 30, 31, 32, 33, 46, 47, 48 }.Select(p => Tuple.Create(1, p, p - 30)).ToList();
            // Reads the scratch triples (neighbour, position in read 0, position in read 1) from
            // slot from up to slot to, sorted because the write order is not checked.
            Func<int, int, List<Tuple<int, int, int>>> written = (from, to) => Enumerable.Range(from, to - from)
                .Select(n => Tuple.Create(Indexer.neighborScr[n], Indexer.thisPosScr[n], Indexer.neighbPosScr[n])).OrderBy(t => t).ToList();
            // Writing starts at the given slot, and the call returns the next free one: 5 + 7
            // windows = 12.
            Assert.Equal(5 + 7, Indexer.overlap2reads(reads, 0, 1, 5));
            Assert.Equal(expected, written(5, 12));
            Assert.Equal(3 + 7, Indexer.overlap2reads_quick(reads, 0, 1, 3, null));
            Assert.Equal(expected, written(3, 10));
            // Read 0 holds its first window twice; that window keeps position 0 and the seeds after
            // the repeat are still found.
            byte[] window = Bases(12, 13), tail = Bases(20, 14);
            byte[][] repeat = { window.Concat(window).Concat(tail).ToArray(), window.Concat(tail).ToArray() };
            // Read 1 has 32 bases, so it has 21 windows, each written once from slot 0.
            Assert.Equal(21, Indexer.overlap2reads_quick(repeat, 0, 1, 0, null));
            Assert.Equal(Enumerable.Range(0, 21).Select(p => Tuple.Create(1, p == 0 ? 0 : p + 12, p)), written(0, 21));
            // Read 2 shares no seed, so nothing is written and the start slot comes back.
            Assert.Equal(0, Indexer.overlap2reads(reads, 0, 2, 0));
        }

        [Fact]
        public void SeedRunsSplitIntoTheirRead0AndRead1Parts()
        {
            // Entries are (seed value, read 0 or 1, position), sorted; seed 5's run holds two
            // read-0 entries and then one read-1 entry.
            var seeds = new[] { Tuple.Create(5, 0, 0), Tuple.Create(5, 0, 3), Tuple.Create(5, 1, 2), Tuple.Create(7, 1, 0), Tuple.Create(9, 0, 1) };
            Assert.Equal(Tuple.Create(1, 2), Indexer.get_range_one_seed(seeds, 5, 0));
            Assert.Equal(Tuple.Create(2, 3), Indexer.get_range_one_seed(seeds, 5, 3));
            Assert.Equal(Tuple.Create(4, 4), Indexer.get_range_one_seed(seeds, 5, 4));
        }

        [Fact]
        public void ExactMatchesChainAlongTheOverlap()
        {
            byte[][] reads = TwoOverlappingAndOneApart();
            Dictionary<int, List<Indexer.Seed>> index = Indexer.createindex(reads);
            // The second match starts right of and below the first in both reads, so the chain
            // keeps both.
            Assert.Equal(new[] { Tuple.Create(30, 0, 15), Tuple.Create(46, 16, 14) }, Indexer.chains_2_reads(reads, index, 0, 1));
            // The chain scores one gain for each match: (15 - 10) + (14 - 10).
            Assert.Equal(new[] { new Indexer.Pair(1, 9) }, Indexer.chains_scores_1_read(reads, new[] { 1 }, index, 0));
        }

        [Fact]
        public void MatchesExtendBothWaysAndAreRecordedOncePerDiagonal()
        {
            byte[] read1 = { 1, 0, 1, 2, 3, 0, 2, 2 };
            byte[] read2 = { 3, 3, 0, 1, 2, 3, 0, 2, 1 };
            // With windows of 2 from read1[3] and read2[4], the bases agree leftward down to
            // read1[1] and read2[2], and rightward up to read1[6] and read2[7]; the match is 6
            // long and starts at 1, the smaller start.
            Assert.Equal(new Indexer.Pair(1, 6), Indexer.get_MEM(2, read1, read2, 3, 4));

            byte[][] reads = TwoOverlappingAndOneApart();
            // Read 3 is a copy of read 1 but not a candidate, so its hits must not show up.
            reads = reads.Append(reads[1]).ToArray();
            Dictionary<int, List<Indexer.Seed>> index = Indexer.createindex(reads);
            // The input read and reads outside the candidates are left out.
            var mems = Indexer.MEM_1_read(reads, new[] { 0, 1 }, index, 0, null);
            Assert.Equal(new[] { 1 }, mems.Keys);
            // Diagonal 30 is read 0's position less read 1's: read 0's 30 stands against read 1's
            // 0.
            Assert.Equal(new[] { 30 }, mems[1].Keys);
            // The mismatch at read 1's 15 splits the diagonal into two matches, each given from
            // read 1's smaller start.
            Assert.Equal(new[] { new Indexer.Pair(0, 15), new Indexer.Pair(16, 14) }, mems[1][30]);

            Indexer.Rect square = Indexer.convert_diag_to_square(-30, new List<Indexer.Pair> { new Indexer.Pair(0, 15) }).Single();
            // On diagonal -30, x runs 0 to 14 and y = x + 30 runs 30 to 44; score 5 is the gain of
            // a 15-base match, the first term of the chain score of 9.
            Assert.Equal(new[] { 0, 30, 14, 44, 5 }, new[] { square.x_tl, square.y_tl, square.x_br, square.y_br, square.score });
        }

        [Fact]
        public void ChainsTakeOnlyRectanglesStrictlyRightOfAndBelowTheLast()
        {
            Func<int, int, int, int, int, Indexer.Rect> rect = (x, y, xEnd, yEnd, score) => new Indexer.Rect(x, y, xEnd, yEnd, score, 0, null);
            var squares = new List<Indexer.Rect>
            {
                rect(0, 0, 19, 19, 10),
                rect(15, 25, 30, 40, 6),   // overlaps the first in x
                rect(19, 20, 29, 30, 9),   // shares the first's last column
                rect(20, 19, 30, 29, 9),   // shares the first's last row
                rect(21, 21, 40, 40, 7),
                rect(0, 0, 3, 3, 2),
                rect(25, 10, 28, 13, 3),   // only after the small one
                rect(42, 0, 43, 45, 1),    // ends lower than the best chain, with less
            };
            Tuple<int, FSharpList<Tuple<int, int, int>>> best = Indexer.link_squares(squares, true);
            // The sum is 10 for the first rectangle plus 7 for the one at (21, 21); the two that
            // touch the first's last column or row cannot follow it.
            Assert.Equal(17, best.Item1);
            Assert.Equal(new[] { Tuple.Create(0, 0, 20), Tuple.Create(21, 21, 20) }, best.Item2);
            // link_squares writes score_sum into the Rect objects passed in: 3 plus the small
            // one's 2.
            Assert.Equal(5, squares[6].score_sum);
            Assert.Empty(Indexer.link_squares(squares, false).Item2);
            Assert.Equal(0, Indexer.link_squares(new List<Indexer.Rect>(), true).Item1);
            // A later rectangle ending higher with more outranks a chain that ends lower.
            squares = new List<Indexer.Rect> { rect(0, 0, 9, 9, 5), rect(20, 20, 29, 29, 5), rect(30, 0, 31, 1, 12) };
            best = Indexer.link_squares(squares, true);
            // The third rectangle's 12 beats the 10 of the chain ending at row 29, which is
            // removed from the finished list when the higher-ending rectangle goes in.
            Assert.Equal(12, best.Item1);
            Assert.Equal(new[] { Tuple.Create(30, 0, 2) }, best.Item2);
        }

        [Fact]
        public void NeighbourFilterKeepsTheReadsSharingSeeds()
        {
            byte[][] reads = TwoOverlappingAndOneApart();
            // Item1 gives each read's (neighbour, score) pairs, symmetric between reads 0 and 1.
            Indexer.Pair[][] chains = Indexer.MEM_filter(reads).Item1.ToArray();
            Assert.Equal(new[] { new Indexer.Pair(1, 9) }, chains[0]);
            Assert.Equal(new[] { new Indexer.Pair(0, 9) }, chains[1]);
            Assert.Empty(chains[2]);
            // Each read is paired with every later read, whether they overlap or not.
            Assert.Equal(new[] { new[] { 1, 2 }, new[] { 2 }, new int[0] }, Indexer.generate_clique_indexer(reads));
        }

        [Fact]
        public void IndexFilterKeepsAtMostTenCandidatesAboveTheThreshold()
        {
            // Read k shares k seeds with read 0: its first 11 + k bases end read 0.
            byte[] read0 = Bases(60, 3);
            byte[][] reads = new[] { read0 }.Concat(Enumerable.Range(1, 12)
                .Select(k => read0.Skip(49 - k).Concat(Bases(20, 100 + k)).ToArray())).ToArray();
            Dictionary<int, List<Indexer.Seed>> index = Indexer.createindex(reads);
            byte[] scratch = new byte[reads.Length];
            // One entry per shared seed occurrence, read 0's own 49 included.
            List<int> occurrences = Indexer.overlap_1_read_old(reads, index, 0).ToList();
            // Read 0 has 60 - 11 = 49 seeds, all found in itself; read k shares k.
            Assert.Equal(new[] { 49 }.Concat(Enumerable.Range(1, 12)), Enumerable.Range(0, 13).Select(r => occurrences.Count(o => o == r)));
            // Ten reads come back: read 0 first, then the others by shared seeds from 12 down to
            // 4; reads 3, 2 and 1 are not returned.
            Assert.Equal(new[] { 0, 12, 11, 10, 9, 8, 7, 6, 5, 4 }, Indexer.index_filter_i(reads, scratch, index, 0));
            // The per-read counts in scratch are all zero again after the call.
            Assert.All(scratch, hits => Assert.Equal(0, hits));
        }
    }
}
