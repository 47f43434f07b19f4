/*
 * Finds shared windows of KmerLength bytes (seeds) between reads and uses them to rank and chain
 * read overlaps; genseeds packs each window into an int with base-4 rolling arithmetic. Seed
 * indexes map a seed to the reads and positions that hold it. The filtering path counts shared
 * seeds per candidate read in a byte scratch array and keeps the best-supported candidates. It
 * then scores each candidate through MEM_1_read, convert_diag_to_square and link_squares. Other
 * routines pair two reads directly: by sorting their tagged seeds, by binary searching an index,
 * or by hashing read0's seeds into scratch arrays held by Lookup. Pair and Seed carry the
 * field-by-field orderings that these sorts and searches depend on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using App.Compression;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

public static partial class Indexer
{
    /// <summary>
    /// Every seed covers this many consecutive bytes, so genseeds yields Length - (KmerLength - 1)
    /// seeds per read.
    /// </summary>
    public static int KmerLength
    {
        get { return Lookup.KmerLength; }
    }

    /// <summary>
    /// index_filter_i keeps a candidate only when its shared-seed count is strictly greater than
    /// this byte value.
    /// </summary>
    public static byte threshold
    {
        get { return Lookup.Threshold; }
    }

    public static int START_COST
    {
        get { return Lookup.StartCost; }
    }

    public static int CHAR_COST
    {
        get { return Lookup.CharCost; }
    }

    /// <summary>
    /// convert_diag_to_square reads Item1 as a segment start and Item2 as its length.
    /// </summary>
    public static Tuple<int, int> PairToTuple(Pair p)
    {
        return new Tuple<int, int>(p.xCoord, p.yCoord);
    }

    /// <summary>
    /// neighborScr, thisPosScr and neighbPosScr are parallel buffers. overlap2reads_quick writes
    /// each hit to the same index of all three, so that index numbers the hits across calls.
    /// </summary>
    public static int[] neighborScr
    {
        get { return Lookup.NeighborScratch; }
    }

    public static int[] thisPosScr
    {
        get { return Lookup.ThisPosScratch; }
    }

    public static int[] neighbPosScr
    {
        get { return Lookup.NeighborPosScratch; }
    }

    /// <summary>
    /// Lazy form of genseeds: the Select updates the captured current for each byte, and Skip drops
    /// the first KmerLength - 1 partial windows. A leftover current from an earlier enumeration has
    /// been multiplied by 4^KmerLength by the first window kept. That is 0 modulo range, so
    /// repeated enumerations yield the same values.
    /// </summary>
    public static IEnumerable<int> genseeds_slow(byte[] read)
    {
        // range is 4 to the power KmerLength; taking the value modulo range drops the byte that
        // slid out of the window.
        int range = 1;
        for (int power = 0; power < KmerLength; power++)
            range *= 4;
        int current = 0;
        IEnumerable<int> rolling = read.Select(letter => current = (current * 4 + letter) % range);
        return SeqModule.Skip(KmerLength - 1, rolling);
    }

    /// <summary>
    /// Packs each window of k bytes into one int, with the first byte most significant in base 4.
    /// Example with k = 3, range = 64 and read {1, 2, 3, 0}: priming gives 1, then 6. Position 2
    /// gives 27 as seeds[0]; position 3 gives 108 mod 64 = 44 as seeds[1], which is 2*16 + 3*4 + 0.
    /// A read of exactly k - 1 bytes yields an empty array; a shorter one throws
    /// IndexOutOfRangeException in the priming loop.
    /// </summary>
    public static int[] genseeds(byte[] read)
    {
        int length = read.Length;
        int k = KmerLength;
        int range = 1;
        for (int power = 0; power < k; power++)
            range *= 4;
        int current = 0;
        for (int position = 0; position <= k - 2; position++)
            current = (current * 4 + read[position]) % range;
        int[] seeds = new int[length - (k - 1)];
        for (int position = k - 1; position < length; position++)
        {
            current = (current * 4 + read[position]) % range;
            seeds[position - (k - 1)] = current;
        }
        return seeds;
    }

    /// <summary>
    /// Builds seed-to-read sets in two passes over all reads. The collector pass fills the shared
    /// seeds set, and each seed found gets an empty HashSet. The filler pass then receives every
    /// read against that pre-keyed dictionary. The capacity hint is the read count, not the seed
    /// count.
    /// </summary>
    public static Dictionary<int, HashSet<int>> createindex_old(byte[][] reads)
    {
        var seeds_to_reads = new Dictionary<int, HashSet<int>>(reads.Length);
        var seeds = new HashSet<int>();
        var collector = new SeedSetCollector<int>(seeds);
        for (int index = 0; index < reads.Length; index++)
            collector.Invoke(index, reads[index]);
        foreach (int seed in seeds)
            seeds_to_reads.Add(seed, new HashSet<int>());
        var filler = new SeedsToReadsFiller(seeds_to_reads);
        for (int index = 0; index < reads.Length; index++)
            filler.Invoke(index, reads[index]);
        return seeds_to_reads;
    }

    /// <summary>
    /// seeds_arr must be sorted so that equal seeds sit together, with tag 0 entries before tag 1
    /// entries, and start must be the first entry of a group. Returns (last index of the group's
    /// tag-0 entries, last index of the group); Item1 is start - 1 when the group has no tag-0
    /// entry. Example: for {(5,0,2), (5,0,7), (5,1,3), (9,0,0)} and start 0, the first loop stops
    /// at index 2 and the second at 3, giving (1, 2).
    /// </summary>
    public static Tuple<int, int> get_range_one_seed(Tuple<int, int, int>[] seeds_arr, int num_seeds, int start)
    {
        int current = start + 1;
        Tuple<int, int, int> first = seeds_arr[start];
        int seed = first.Item1;
        bool searching = true;
        int end_of_0;
        if (first.Item2 == 0)
        {
            while (current < num_seeds && searching)
            {
                Tuple<int, int, int> next = seeds_arr[current];
                if (next.Item1 != seed || next.Item2 == 1)
                    searching = false;
                else
                    current++;
            }
            end_of_0 = current - 1;
        }
        else
        {
            // With no tag-0 entry, start - 1 makes start <= end_of_0 false, which overlap2reads
            // uses to skip the group.
            end_of_0 = start - 1;
        }
        searching = true;
        // Continues from where the tag-0 scan stopped, so current ends one past the group
        // whichever branch ran.
        while (current < num_seeds && searching)
        {
            if (seeds_arr[current].Item1 != seed)
                searching = false;
            else
                current++;
        }
        return new Tuple<int, int>(end_of_0, current - 1);
    }

    /// <summary>
    /// Walks read1 seed by seed; on each hit into read2 it extends the match forward and records
    /// (position in read1, position in read2, length). posInR2 only grows, so each search asks for
    /// the first read2 occurrence at or after the end of the previous match, and results increase
    /// in both reads. Example with KmerLength 3: a hit at (0, 4) extended to length 5 is stored as
    /// (0, 4, 5). The walk then resumes at read1 position 5 and searches read2 from 9.
    /// </summary>
    public static Tuple<int, int, int>[] fast_overlap2reads(byte[][] reads, Dictionary<int, List<Seed>> seed_index, int read1index, int read2index)
    {
        byte[] read1 = reads[read1index];
        byte[] read2 = reads[read2index];
        int read1len = read1.Length;
        int read2len = read2.Length;
        int[] seeds1 = genseeds(read1);
        int posInR1 = 0;
        int posInR2 = 0;
        int memLen = KmerLength;
        var mems = new List<Tuple<int, int, int>>();
        while (posInR1 < seeds1.Length)
        {
            List<Seed> seedList;
            seed_index.TryGetValue(seeds1[posInR1], out seedList);
            int neighborListSize = seedList.Count;
            // BinarySearch relies on each index list being ordered by Seed.CompareTo, first by
            // read and then by position. A negative result is the bitwise complement of the index
            // of the first larger entry.
            int posInSeedsList = seedList.BinarySearch(new Seed(read2index, posInR2));
            if (posInSeedsList < 0)
                posInSeedsList = ~posInSeedsList;
            // The entry found must belong to read2; otherwise read2 has no occurrence of this seed
            // at or after posInR2, and read1 advances by one window.
            if (posInSeedsList < neighborListSize && seedList[posInSeedsList].readIndex == read2index)
            {
                posInR2 = seedList[posInSeedsList].position;
                // The seed hit is taken as the first KmerLength matched bytes; extension stops at
                // either read's end or at the first mismatch.
                while (posInR1 + memLen < read1len && posInR2 + memLen < read2len
                       && read1[posInR1 + memLen] == read2[posInR2 + memLen])
                    memLen++;
                mems.Add(new Tuple<int, int, int>(posInR1, posInR2, memLen));
                // Jumping past the whole match means windows inside it are not looked up again.
                posInR1 += memLen;
                posInR2 += memLen;
                memLen = KmerLength;
            }
            else
            {
                posInR1++;
            }
        }
        return mems.ToArray();
    }

    /// <summary>
    /// Appends one entry to the shared scratch buffers for every read1 seed also found in read0,
    /// starting at init_count, and returns the new count. A window that read0 holds twice is matched
    /// at its first position. The caller must keep init_count plus the number of hits within the
    /// buffer size.
    /// </summary>
    public static int overlap2reads_quick(byte[][] reads, int read0index, int read1index, int init_count, FSharpOption<Dictionary<int, int>> seeds_opt)
    {
        byte[] read0 = reads[read0index];
        byte[] read1 = reads[read1index];
        Dictionary<int, int> seeds;
        // F# represents None as null, so when no map is supplied, one is built from read0, keyed
        // by seed with its position as the value.
        if (seeds_opt == null)
        {
            var built = new Dictionary<int, int>();
            // If genseeds throws, as for a read0 shorter than KmerLength - 1, the catch leaves
            // built empty and the loop below adds no hits.
            try
            {
                int[] read0Seeds = genseeds(read0);
                for (int position = 0; position < read0Seeds.Length; position++)
                    built.TryAdd(read0Seeds[position], position);
            }
            catch (Exception)
            {
            }
            seeds = built;
        }
        else
        {
            seeds = seeds_opt.Value;
        }
        // read1 goes through genseeds without a catch, so a too-short read1 throws from here.
        int[] read1Seeds = genseeds(read1);
        int positionInRead0;
        int count = init_count;
        for (int position = 0; position < read1Seeds.Length; position++)
        {
            if (seeds.TryGetValue(read1Seeds[position], out positionInRead0))
            {
                // Stores the neighbor read, the window position in read0 and the position in read1
                // at the same index. Example: with init_count 4, two hits fill indexes 4 and 5,
                // and the method returns 6.
                neighborScr[count] = read1index;
                thisPosScr[count] = positionInRead0;
                neighbPosScr[count] = position;
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Pairs the seeds of two reads by sorting. Each read0 seed becomes (seed, 0, position) and
    /// each read1 seed becomes (seed, 1, position). Array.Sort orders tuples item by item, so equal
    /// seeds come together with the read0 entries first. The writer receives the index lists of
    /// each shared group and advances the shared count reference, whose final value is returned.
    /// </summary>
    public static int overlap2reads(byte[][] reads, int read0index, int read1index, int init_count)
    {
        int[] seeds0 = genseeds(reads[read0index]);
        int[] seeds1 = genseeds(reads[read1index]);
        var seeds_arr = new Tuple<int, int, int>[seeds0.Length + seeds1.Length];
        for (int i = 0; i < seeds0.Length; i++)
            seeds_arr[i] = new Tuple<int, int, int>(seeds0[i], 0, i);
        for (int i = 0; i < seeds1.Length; i++)
            seeds_arr[seeds0.Length + i] = new Tuple<int, int, int>(seeds1[i], 1, i);
        Array.Sort(seeds_arr);
        var overlap_count = new FSharpRef<int>(init_count);
        var writer = new OverlapChainsWriter(read1index, overlap_count);
        int num_seeds = seeds_arr.Length;
        int current_index = 0;
        while (current_index < num_seeds)
        {
            Tuple<int, int> range = get_range_one_seed(seeds_arr, num_seeds, current_index);
            int end_of_0 = range.Item1;
            int end_of_1 = range.Item2;
            // True only when the group holds entries from both reads. Example: a group spanning
            // indexes 3 to 6 with end_of_0 = 4 and end_of_1 = 6 passes {3, 4} and {5, 6}.
            if (current_index <= end_of_0 && end_of_0 < end_of_1)
            {
                writer.Invoke(seeds_arr,
                    Enumerable.Range(current_index, end_of_0 - current_index + 1).ToList(),
                    Enumerable.Range(end_of_0 + 1, end_of_1 - end_of_0).ToList());
            }
            // end_of_1 is always the group's last index, so the next group starts right after it.
            current_index = end_of_1 + 1;
        }
        return overlap_count.Value;
    }

    /// <summary>
    /// Lazily yields the read index of every indexed occurrence of every window of input_read, once
    /// per occurrence. A read that shares several windows, or one window several times, therefore
    /// appears several times. Each enumeration recomputes the windows.
    /// </summary>
    public static IEnumerable<int> overlap_1_read_old(byte[][] reads, Dictionary<int, List<Seed>> seed_index, int input_read)
    {
        foreach (int seed in genseeds(reads[input_read]))
        {
            List<Seed> readPositions;
            seed_index.TryGetValue(seed, out readPositions);
            foreach (Seed readpos in readPositions)
                yield return readpos.readIndex;
        }
    }

    /// <summary>
    /// Grows a match around a seed hit whose first k bytes are taken as equal, then returns
    /// Pair(start in the read with the smaller coordinate, total length). Example with k = 3,
    /// start_in_r1 = 10 and start_in_r2 = 4: if the forward loop stops at offset 5, forward is 4.
    /// With backLimit 4 and two matching bytes behind, backward is 2, the length is 4 + 2 + 1 = 7,
    /// and the result is Pair(2, 7).
    /// </summary>
    public static Pair get_MEM(int k, byte[] read1, byte[] read2, int start_in_r1, int start_in_r2)
    {
        // last is the largest forward offset that lies inside both reads.
        int last = Math.Min(read1.Length - start_in_r1, read2.Length - start_in_r2) - 1;
        int offset = k;
        while (offset <= last && read1[start_in_r1 + offset] == read2[start_in_r2 + offset])
            offset++;
        int forward = offset - 1;
        offset = 1;
        // backLimit keeps the backward walk from reading before index 0 in either read.
        int backLimit = Math.Min(start_in_r1, start_in_r2);
        while (offset <= backLimit && read1[start_in_r1 - offset] == read2[start_in_r2 - offset])
            offset++;
        int backward = offset - 1;
        int length = forward + backward + 1;
        return new Pair(Math.Min(start_in_r1 - backward, start_in_r2 - backward), length);
    }

    /// <summary>
    /// Lazily turns each (start, length) segment on a diagonal into a square scored by
    /// gain_of_len(length), with score_sum 0 and no parent. A non-negative diag shifts x; a
    /// negative one shifts y. Example: diag 3 and segment (2, 5) give corners (5, 2) and (9, 6);
    /// diag -3 gives (2, 5) and (6, 9).
    /// </summary>
    public static IEnumerable<Rect> convert_diag_to_square(int diag, List<Pair> segments)
    {
        return segments.Select(segment =>
        {
            Tuple<int, int> startAndLength = PairToTuple(segment);
            int start = startAndLength.Item1;
            int length = startAndLength.Item2;
            int gain = gain_of_len(length);
            if (diag >= 0)
                return new Rect(diag + start, start, diag + start + length - 1, start + length - 1, gain, 0, null);
            return new Rect(start, -diag + start, start + length - 1, -diag + start + length - 1, gain, 0, null);
        });
    }

    /// <summary>
    /// For each neighbor in the MEM_1_read result, flattens its per-diagonal segments into squares
    /// and keeps link_squares' first item as that neighbor's score. The result is Pair(neighbor,
    /// score) in dictionary enumeration order.
    /// </summary>
    public static Pair[] chains_scores_1_read(byte[][] reads, IEnumerable<int> overlaps, Dictionary<int, List<Seed>> seed_index, int input_read)
    {
        Dictionary<int, Dictionary<int, List<Pair>>> MEMs_dict = MEM_1_read(reads, overlaps, seed_index, input_read, null);
        var scores = new List<Pair>();
        foreach (KeyValuePair<int, Dictionary<int, List<Pair>>> entry in MEMs_dict)
        {
            int neighbor = entry.Key;
            Dictionary<int, List<Pair>> diags = entry.Value;
            IEnumerable<Rect> read_pair_squares = diags.SelectMany(diag => convert_diag_to_square(diag.Key, diag.Value));
            var read_pair_squares_List = new List<Rect>(read_pair_squares);
            int neighbor_best_chain_score = link_squares(read_pair_squares_List, false).Item1;
            scores.Add(new Pair(neighbor, neighbor_best_chain_score));
        }
        return scores.ToArray();
    }

    public static FSharpList<Tuple<int, int, int>> chains_2_reads(byte[][] reads, Dictionary<int, List<Seed>> seed_index, int input_read, int neighbor)
    {
        // Passes no overlap list and Some(neighbor), then reads back only that neighbor's entry.
        // If no entry comes back, diags stays null and SelectMany throws ArgumentNullException.
        Dictionary<int, Dictionary<int, List<Pair>>> MEMs_dict = MEM_1_read(reads, Enumerable.Empty<int>(), seed_index, input_read, FSharpOption<int>.Some(neighbor));
        Dictionary<int, List<Pair>> diags;
        MEMs_dict.TryGetValue(neighbor, out diags);
        IEnumerable<Rect> squares = diags.SelectMany(diag => convert_diag_to_square(diag.Key, diag.Value));
        var squaresList = new List<Rect>(squares);
        // With the flag set, this returns link_squares' second item, a list of int triples,
        // instead of the score.
        return link_squares(squaresList, true).Item2;
    }

    /// <summary>
    /// Row i lists every later index from i + 1 to n - 1, so each unordered pair appears once.
    /// Example with 4 reads: {1, 2, 3}, {2, 3}, {3}, {}.
    /// </summary>
    public static int[][] generate_clique_indexer(byte[][] reads)
    {
        int num_of_reads = reads.Length;
        var clique = new int[num_of_reads][];
        for (int i = 0; i < num_of_reads; i++)
            clique[i] = Enumerable.Range(i + 1, num_of_reads - 1 - i).ToArray();
        return clique;
    }

    /// <summary>
    /// overlaps_scratch must hold one zero byte per read on entry, and it is zero again on exit.
    /// The first pass counts how often each read occurs among input_read's seed hits. The second
    /// pass reads each count once and zeroes it, so later repeats of the same read see 0 and are
    /// not added again.
    /// </summary>
    public static int[] index_filter_i(byte[][] reads, byte[] overlaps_scratch, Dictionary<int, List<Seed>> seed_index, int i)
    {
        int max_neighbors = 10;
        foreach (int candidate in overlap_1_read_old(reads, seed_index, i))
            overlaps_scratch[candidate]++;
        var found = new List<Pair>();
        foreach (int candidate in overlap_1_read_old(reads, seed_index, i))
        {
            byte hits = overlaps_scratch[candidate];
            overlaps_scratch[candidate] = 0;
            // Pairs store the negated count, so the default Pair order puts the most hits first,
            // with ties going to the smaller read index. Example: read 7 seen 5 times with
            // threshold 3 becomes Pair(-5, 7).
            if (hits > threshold)
                found.Add(new Pair(-hits, candidate));
        }
        Pair[] neighbors = found.ToArray();
        // Sorting happens only when there are more than max_neighbors candidates; otherwise all
        // are kept in order of first appearance.
        if (neighbors.Length > max_neighbors)
            Array.Sort(neighbors);
        int kept = Math.Min(neighbors.Length, max_neighbors);
        int[] result = new int[kept];
        for (int n = 0; n < kept; n++)
            result[n] = neighbors[n].yCoord;
        return result;
    }

    /// <summary>
    /// Builds the seed index once and returns it together with a lazy sequence. Enumerating the
    /// sequence filters and scores one read at a time, and each new enumeration repeats that work.
    /// </summary>
    public static Tuple<IEnumerable<Pair[]>, Dictionary<int, List<Seed>>> MEM_filter(byte[][] reads)
    {
        Dictionary<int, List<Seed>> seed_index = createindex(reads);
        int num_reads = reads.Length;
        // One counter byte per read is shared by every step of the sequence. index_filter_i's
        // zeroing lets the next read reuse it, so the steps rely on running one after another.
        byte[] overlaps_scratch = new byte[num_reads];
        IEnumerable<Pair[]> chains = Enumerable.Range(0, num_reads).Select(i =>
        {
            int[] overlaps = index_filter_i(reads, overlaps_scratch, seed_index, i);
            return chains_scores_1_read(reads, overlaps, seed_index, i);
        });
        return new Tuple<IEnumerable<Pair[]>, Dictionary<int, List<Seed>>>(chains, seed_index);
    }

    /// <summary>
    /// Adds Seed(index, position) to the list of every window in the read, creating a list the
    /// first time a seed is seen. When reads arrive in increasing index order, each list stays
    /// sorted by read and then position, the order that BinarySearch in fast_overlap2reads needs.
    /// Returns null, which is F#'s unit value.
    /// </summary>
    [Serializable]
    internal class SeedIndexBuilder : OptimizedClosures.FSharpFunc<int, byte[], Unit>
    {
        public Dictionary<int, List<Seed>> seeds_to_reads;

        internal SeedIndexBuilder(Dictionary<int, List<Seed>> seeds_to_reads)
        {
            this.seeds_to_reads = seeds_to_reads;
        }

        public override Unit Invoke(int index, byte[] read)
        {
            int[] seeds = genseeds(read);
            for (int position = 0; position < seeds.Length; position++)
            {
                int seed = seeds[position];
                List<Seed> readPositions;
                if (!seeds_to_reads.TryGetValue(seed, out readPositions))
                {
                    readPositions = new List<Seed>(1);
                    seeds_to_reads.Add(seed, readPositions);
                }
                readPositions.Add(new Seed(index, position));
            }
            return null;
        }
    }

    /// <summary>
    /// Maps a seed to position i with Dictionary.Add, so a window seen twice throws
    /// ArgumentException, unlike the TryAdd in overlap2reads_quick.
    /// </summary>
    [Serializable]
    internal class SeedsAddFunc : OptimizedClosures.FSharpFunc<int, int, Unit>
    {
        public Dictionary<int, int> seeds;

        internal SeedsAddFunc(Dictionary<int, int> seeds)
        {
            this.seeds = seeds;
        }

        public override Unit Invoke(int i, int seed)
        {
            seeds.Add(seed, i);
            return null;
        }
    }

    [Serializable]
    internal partial class OverlapChainsWriter : OptimizedClosures.FSharpFunc<Tuple<int, int, int>[], IEnumerable<int>, IEnumerable<int>, Unit>
    {
        /// <summary>
        /// overlap_count is the same reference that overlap2reads reads back after its loop, so
        /// counting done through this writer is visible there.
        /// </summary>
        public int read1index;
        public FSharpRef<int> overlap_count;

        internal OverlapChainsWriter(int read1index, FSharpRef<int> overlap_count)
        {
            this.read1index = read1index;
            this.overlap_count = overlap_count;
        }
    }

    /// <summary>
    /// Returns seeds_arr[i]; SeedsArrayLookupAlt below has the same body.
    /// </summary>
    internal class SeedsArrayLookup : FSharpFunc<int, Tuple<int, int, int>>
    {
        public Tuple<int, int, int>[] seeds_arr;

        internal SeedsArrayLookup(Tuple<int, int, int>[] seeds_arr)
        {
            this.seeds_arr = seeds_arr;
        }

        public override Tuple<int, int, int> Invoke(int i)
        {
            return seeds_arr[i];
        }
    }

    internal class SeedsArrayLookupAlt : FSharpFunc<int, Tuple<int, int, int>>
    {
        public Tuple<int, int, int>[] seeds_arr;

        internal SeedsArrayLookupAlt(Tuple<int, int, int>[] seeds_arr)
        {
            this.seeds_arr = seeds_arr;
        }

        public override Tuple<int, int, int> Invoke(int i)
        {
            return seeds_arr[i];
        }
    }

    [Serializable]
    internal partial class SeedsToReadsFiller : OptimizedClosures.FSharpFunc<int, byte[], Unit>
    {
        /// <summary>
        /// The dictionary that createindex_old pre-keys, with an empty set per seed, before it
        /// calls this filler.
        /// </summary>
        public Dictionary<int, HashSet<int>> seeds_to_reads;

        internal SeedsToReadsFiller(Dictionary<int, HashSet<int>> seeds_to_reads)
        {
            this.seeds_to_reads = seeds_to_reads;
        }
    }

    [Serializable]
    internal partial class SeedSetCollector<T> : OptimizedClosures.FSharpFunc<T, byte[], Unit>
    {
        /// <summary>
        /// The set that createindex_old collects into; its contents later become the keys of the
        /// seed dictionary.
        /// </summary>
        public HashSet<int> seeds;

        internal SeedSetCollector(HashSet<int> seeds)
        {
            this.seeds = seeds;
        }
    }

    /// <summary>
    /// Turns n squares into 2n sweep events sorted by x: a left event keyed 2 * x_tl and a right
    /// event keyed 2 * x_br + 1. At equal x, a square's start therefore sorts before any end.
    /// Example: squares A and B with x ranges 2..5 and 5..8 give keys 4, 11, 10 and 17, ordered
    /// start A, start B, end A, end B. Array.Sort is unstable, so events with equal keys, such as
    /// two squares starting at one x, may come out in either order.
    /// </summary>
    [Serializable]
    internal class SquaresToDirectionsArray : FSharpFunc<List<Rect>, Tuple<Direction, Rect>[]>
    {
        internal SquaresToDirectionsArray()
        {
        }

        public override Tuple<Direction, Rect>[] Invoke(List<Rect> squares)
        {
            int count = squares.Count;
            var directions = new Tuple<Direction, Rect>[2 * count];
            var keys = new int[2 * count];
            for (int i = 0; i < 2 * count; i++)
            {
                directions[i] = i < count
                    ? new Tuple<Direction, Rect>(Direction.Left, squares[i])
                    : new Tuple<Direction, Rect>(Direction.Right, squares[i - count]);
                Rect square = directions[i].Item2;
                keys[i] = directions[i].Item1.Equals(Direction.Left) ? 2 * square.x_tl : 2 * square.x_br + 1;
            }
            Array.Sort(keys, directions);
            return directions;
        }
    }

    /// <summary>
    /// Starting from the first node, moves on while the next node's y_br is below threshold and
    /// returns the last node passed; the first node's own y_br is never checked. The list needs at
    /// least two nodes and a later node with y_br &gt;= threshold; otherwise node.Next becomes null
    /// and the access throws NullReferenceException.
    /// </summary>
    [Serializable]
    internal class LinkedListFindThreshold : OptimizedClosures.FSharpFunc<LinkedList<Rect>, int, LinkedListNode<Rect>>
    {
        internal LinkedListFindThreshold()
        {
        }

        public override LinkedListNode<Rect> Invoke(LinkedList<Rect> sortedList, int threshold)
        {
            LinkedListNode<Rect> node = sortedList.First;
            while (node.Next.Value.y_br < threshold)
                node = node.Next;
            return node;
        }
    }

    /// <summary>
    /// Two-case tag type, Left (0) and Right (1), with one shared instance of each. Equality,
    /// ordering and hashing use only the tag: Left orders before Right, and any instance compares
    /// greater than null.
    /// </summary>
    [Serializable]
    public class Direction : IStructuralEquatable, IStructuralComparable, IComparable
    {
        public int tag;
        public const int tag_Left = 0;
        public const int tag_Right = 1;
        internal static readonly Direction Left_uniq = new Direction(tag_Left);
        internal static readonly Direction Right_uniq = new Direction(tag_Right);

        public int Tag
        {
            get { return tag; }
        }

        public Direction(int tag)
        {
            this.tag = tag;
        }

        public static Direction get_uniq_Left()
        {
            return Left_uniq;
        }

        public bool IsLeft()
        {
            return tag == tag_Left;
        }

        public static Direction Left
        {
            get { return get_uniq_Left(); }
        }

        public static Direction get_uniq_Right()
        {
            return Right_uniq;
        }

        public bool IsRight()
        {
            return tag == tag_Right;
        }

        public static Direction Right
        {
            get { return get_uniq_Right(); }
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public int CompareTo(Direction obj)
        {
            if (obj == null)
                return 1;
            // Tags are 0 and 1, so when they differ the difference is -1 or 1.
            return tag == obj.tag ? 0 : tag - obj.tag;
        }

        public int CompareTo(object obj)
        {
            return CompareTo((Direction)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            return CompareTo((Direction)obj);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            return tag == tag_Left ? 0 : 1;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            return Equals((Direction)obj);
        }

        public bool Equals(Direction obj)
        {
            return obj != null && tag == obj.tag;
        }

        public sealed override bool Equals(object obj)
        {
            if (!(obj is Direction))
                return false;
            return Equals((Direction)obj);
        }
    }

    /// <summary>
    /// Box from (x_tl, y_tl) to (x_br, y_br). Squares from convert_diag_to_square have inclusive
    /// corners, equal width and height, score_sum 0 and no parent. score_sum and parent are public
    /// mutable fields.
    /// </summary>
    [Serializable]
    public class Rect
    {
        internal int xTopLeft;
        internal int yTopLeft;
        internal int xBottomRight;
        internal int yBottomRight;
        internal int scoreValue;
        public int score_sum;
        public FSharpOption<Rect> parent;

        public int x_tl
        {
            get { return xTopLeft; }
        }

        public int y_tl
        {
            get { return yTopLeft; }
        }

        public int x_br
        {
            get { return xBottomRight; }
        }

        public int y_br
        {
            get { return yBottomRight; }
        }

        public int score
        {
            get { return scoreValue; }
        }

        public Rect(int x_tl, int y_tl, int x_br, int y_br, int score, int score_sum, FSharpOption<Rect> parent)
        {
            xTopLeft = x_tl;
            yTopLeft = y_tl;
            xBottomRight = x_br;
            yBottomRight = y_br;
            scoreValue = score;
            this.score_sum = score_sum;
            this.parent = parent;
        }
    }

    /// <summary>
    /// Keeps (start, length) matches in the order that Add_MEM appends them.
    /// </summary>
    [Serializable]
    public class Diag
    {
        internal List<Tuple<int, int>> MEMs;

        public Diag(int diag)
        {
            MEMs = new List<Tuple<int, int>>();
        }

        public void Is_here(int point)
        {
            bool found = false;
            int index = 0;
            int count = MEMs.Count;
            while (index < count && !found)
            {
                Tuple<int, int> mem = MEMs[index];
                int start = mem.Item1;
                int len = mem.Item2;
                if (point >= start && point < start + len)
                    found = true;
                else
                    index++;
            }
        }

        public void Add_MEM(int start, int len)
        {
            MEMs.Add(new Tuple<int, int>(start, len));
        }
    }

    /// <summary>
    /// Value pair ordered by x, then by y. Here it carries (start, length) from get_MEM, (neighbor,
    /// score) from chains_scores_1_read and (negated hits, read) in index_filter_i.
    /// </summary>
    [Serializable]
    public struct Pair : IStructuralEquatable, IStructuralComparable, IComparable
    {
        internal int xCoord;
        internal int yCoord;

        public int x
        {
            get { return xCoord; }
        }

        public int y
        {
            get { return yCoord; }
        }

        public Pair(int x, int y)
        {
            xCoord = x;
            yCoord = y;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public int CompareTo(Pair obj)
        {
            if (xCoord < obj.xCoord)
                return -1;
            if (xCoord > obj.xCoord)
                return 1;
            if (yCoord < obj.yCoord)
                return -1;
            return yCoord > obj.yCoord ? 1 : 0;
        }

        public int CompareTo(object obj)
        {
            return CompareTo((Pair)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            return CompareTo((Pair)obj);
        }

        /// <summary>
        /// Folds y first and then x into the hash, so swapping the two coordinates usually changes
        /// it.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            hash = -1640531527 + (comp.GetHashCode(yCoord) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (comp.GetHashCode(xCoord) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            return Equals((Pair)obj);
        }

        public bool Equals(Pair obj)
        {
            return xCoord == obj.xCoord && yCoord == obj.yCoord;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Pair))
                return false;
            return Equals((Pair)obj);
        }
    }

    /// <summary>
    /// One occurrence of a window in a read, ordered by read index and then by position; index
    /// lists searched with BinarySearch depend on this order.
    /// </summary>
    [Serializable]
    public struct Seed : IStructuralEquatable, IStructuralComparable, IComparable
    {
        internal int readIndex;
        public int position;

        public int read
        {
            get { return readIndex; }
        }

        public Seed(int read, int position)
        {
            readIndex = read;
            this.position = position;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public int CompareTo(Seed obj)
        {
            if (readIndex < obj.readIndex)
                return -1;
            if (readIndex > obj.readIndex)
                return 1;
            if (position < obj.position)
                return -1;
            return position > obj.position ? 1 : 0;
        }

        public int CompareTo(object obj)
        {
            return CompareTo((Seed)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            return CompareTo((Seed)obj);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            hash = -1640531527 + (comp.GetHashCode(position) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (comp.GetHashCode(readIndex) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            return Equals((Seed)obj);
        }

        public bool Equals(Seed obj)
        {
            return readIndex == obj.readIndex && position == obj.position;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Seed))
                return false;
            return Equals((Seed)obj);
        }
    }

    /// <summary>
    /// Match record ordered by neighbor, then pos_in_curr, then pos_in_neighbor; equality and
    /// hashing use all three fields.
    /// </summary>
    [Serializable]
    public struct Overlap : IStructuralEquatable, IStructuralComparable, IComparable
    {
        internal int neighborIndex;
        internal int posInCurr;
        internal int posInNeighbor;

        public int neighbor
        {
            get { return neighborIndex; }
        }

        public int pos_in_curr
        {
            get { return posInCurr; }
        }

        public int pos_in_neighbor
        {
            get { return posInNeighbor; }
        }

        public Overlap(int neighbor, int pos_in_curr, int pos_in_neighbor)
        {
            neighborIndex = neighbor;
            posInCurr = pos_in_curr;
            posInNeighbor = pos_in_neighbor;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public int CompareTo(Overlap obj)
        {
            if (neighborIndex < obj.neighborIndex)
                return -1;
            if (neighborIndex > obj.neighborIndex)
                return 1;
            if (posInCurr < obj.posInCurr)
                return -1;
            if (posInCurr > obj.posInCurr)
                return 1;
            if (posInNeighbor < obj.posInNeighbor)
                return -1;
            return posInNeighbor > obj.posInNeighbor ? 1 : 0;
        }

        public int CompareTo(object obj)
        {
            return CompareTo((Overlap)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            return CompareTo((Overlap)obj);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            hash = -1640531527 + (comp.GetHashCode(posInNeighbor) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (comp.GetHashCode(posInCurr) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (comp.GetHashCode(neighborIndex) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            return Equals((Overlap)obj);
        }

        public bool Equals(Overlap obj)
        {
            return neighborIndex == obj.neighborIndex && posInCurr == obj.posInCurr && posInNeighbor == obj.posInNeighbor;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Overlap))
                return false;
            return Equals((Overlap)obj);
        }
    }
}
