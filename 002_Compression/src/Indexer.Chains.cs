using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

public static partial class Indexer
{
    public static Dictionary<int, List<Seed>> createindex(byte[][] reads)
    {
        var seeds_to_reads = new Dictionary<int, List<Seed>>();
        var builder = new SeedIndexBuilder(seeds_to_reads);
        // Reads are fed in index order, so every list is sorted by read and then position.
        for (int index = 0; index < reads.Length; index++)
            builder.Invoke(index, reads[index]);
        return seeds_to_reads;
    }

    /// <summary>
    /// Score of an exact match of the given length: CHAR_COST per base, less one START_COST.
    /// </summary>
    public static int gain_of_len(int length)
    {
        return length * CHAR_COST - START_COST;
    }

    /// <summary>
    /// Exact matches between input_read and each candidate read, grouped by neighbour and then by
    /// diagonal (position in input_read less position in the neighbour), each as (start, length)
    /// from get_MEM. The candidates are the reads in overlaps, or only the neighbor when one is
    /// given; input_read itself is never one. A hit inside a match already recorded on the same
    /// diagonal is not extended again.
    /// </summary>
    public static Dictionary<int, Dictionary<int, List<Pair>>> MEM_1_read(byte[][] reads, IEnumerable<int> overlaps, Dictionary<int, List<Seed>> seed_index, int input_read, FSharpOption<int> neighbor)
    {
        byte[] read = reads[input_read];
        HashSet<int> candidates = neighbor == null ? new HashSet<int>(overlaps) : new HashSet<int> { neighbor.Value };
        var MEMs_dict = new Dictionary<int, Dictionary<int, List<Pair>>>();
        int[] seeds = genseeds(read);
        for (int position = 0; position < seeds.Length; position++)
        {
            List<Seed> readPositions;
            seed_index.TryGetValue(seeds[position], out readPositions);
            foreach (Seed hit in readPositions)
            {
                if (hit.readIndex == input_read || !candidates.Contains(hit.readIndex))
                    continue;
                Dictionary<int, List<Pair>> diags;
                if (!MEMs_dict.TryGetValue(hit.readIndex, out diags))
                {
                    diags = new Dictionary<int, List<Pair>>();
                    MEMs_dict.Add(hit.readIndex, diags);
                }
                int diag = position - hit.position;
                List<Pair> segments;
                if (!diags.TryGetValue(diag, out segments))
                {
                    segments = new List<Pair>();
                    diags.Add(diag, segments);
                }
                // Matches on a diagonal are stored from the smaller of the two positions, as
                // get_MEM returns them.
                int point = Math.Min(position, hit.position);
                if (!segments.Exists(mem => point >= mem.x && point < mem.x + mem.y))
                    segments.Add(get_MEM(KmerLength, read, reads[hit.readIndex], position, hit.position));
            }
        }
        return MEMs_dict;
    }

    /// <summary>
    /// Finds the chain of rectangles with the highest total score, each strictly right of and
    /// below the one before. Sweeps the Left and Right events in x order: a Left event chains the
    /// rectangle after the best finished one ending above it, a Right event adds it to the
    /// finished list. That list, between two sentinels, is kept sorted by y_br with score_sum
    /// rising, so the best chain ending above a row is its last node above that row. Returns the
    /// best total and, when keepChain, the chain as (x_tl, y_tl, length) in ascending order.
    /// </summary>
    public static Tuple<int, FSharpList<Tuple<int, int, int>>> link_squares(List<Rect> squares, bool keepChain)
    {
        var finished = new LinkedList<Rect>();
        finished.AddFirst(new Rect(-1, -1, -1, -1, 0, 0, null));
        finished.AddLast(new Rect(int.MaxValue, int.MaxValue, int.MaxValue, int.MaxValue, 0, int.MaxValue, null));
        var findThreshold = new LinkedListFindThreshold();
        foreach (Tuple<Direction, Rect> e in new SquaresToDirectionsArray().Invoke(squares))
        {
            Rect square = e.Item2;
            if (e.Item1.IsLeft())
            {
                LinkedListNode<Rect> best = findThreshold.Invoke(finished, square.y_tl);
                square.score_sum = best.Value.score_sum + square.score;
                square.parent = best == finished.First ? null : FSharpOption<Rect>.Some(best.Value);
            }
            else
            {
                LinkedListNode<Rect> above = findThreshold.Invoke(finished, square.y_br + 1);
                if (above.Value.score_sum >= square.score_sum)
                    continue;
                LinkedListNode<Rect> node = finished.AddAfter(above, square);
                // Later rectangles ending lower with no higher score are never the better choice.
                while (node.Next != finished.Last && node.Next.Value.score_sum <= square.score_sum)
                    finished.Remove(node.Next);
            }
        }
        LinkedListNode<Rect> last = finished.Last.Previous;
        FSharpList<Tuple<int, int, int>> chain = FSharpList<Tuple<int, int, int>>.Empty;
        if (keepChain && last != finished.First)
        {
            for (FSharpOption<Rect> link = FSharpOption<Rect>.Some(last.Value); link != null; link = link.Value.parent)
            {
                Rect square = link.Value;
                chain = FSharpList<Tuple<int, int, int>>.Cons(new Tuple<int, int, int>(square.x_tl, square.y_tl, square.x_br - square.x_tl + 1), chain);
            }
        }
        return new Tuple<int, FSharpList<Tuple<int, int, int>>>(last.Value.score_sum, chain);
    }

    internal partial class OverlapChainsWriter
    {
        /// <summary>
        /// Writes every pairing of a read-0 entry with a read-1 entry of one seed run into the
        /// scratch buffers at overlap_count, and advances it.
        /// </summary>
        public override Unit Invoke(Tuple<int, int, int>[] seeds_arr, IEnumerable<int> read0entries, IEnumerable<int> read1entries)
        {
            foreach (int entry0 in read0entries)
            {
                foreach (int entry1 in read1entries)
                {
                    neighborScr[overlap_count.Value] = read1index;
                    thisPosScr[overlap_count.Value] = seeds_arr[entry0].Item3;
                    neighbPosScr[overlap_count.Value] = seeds_arr[entry1].Item3;
                    overlap_count.Value++;
                }
            }
            return null;
        }
    }

    internal partial class SeedsToReadsFiller
    {
        public override Unit Invoke(int index, byte[] read)
        {
            foreach (int seed in genseeds(read))
                seeds_to_reads[seed].Add(index);
            return null;
        }
    }

    internal partial class SeedSetCollector<T>
    {
        public override Unit Invoke(T index, byte[] read)
        {
            foreach (int seed in genseeds(read))
                seeds.Add(seed);
            return null;
        }
    }
}
