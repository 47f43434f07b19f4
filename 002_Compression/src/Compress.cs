/*
 * Loads FASTA reads, codes each base as 0–3, and re-expresses reads as copy scripts against other
 * reads. build_graph gives every read a vertex and a cost table that GraphEdgeBuilder fills.
 * filter_roots turns spanning-tree entries into either an encoding edge (cost zero or more) or a
 * root. encode computes a script per encoded read. generate_code_seqs numbers roots first and
 * encoded reads after them, and pairs each script with the destination bytes it leaves uncovered.
 * unzip_data_stream and reorder consume those numbers. The tag and record types at the end carry
 * alignment tracebacks, which _compute_script turns into (source start, dest start, length) runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Text;

public static partial class Compress
{
  /// <summary>
  /// Returns a closure over a fresh ref cell. Each call adds one and returns the new value, so the
  /// first call yields 1 and the second yields 2. Separate counter() calls never share a count.
  /// </summary>
  public static FSharpFunc<Unit, int> counter()
  {
    // CounterNext captures this ref cell, which is how the count survives between calls.
    FSharpRef<int> count = Operators.Ref<int>(0);
    return new Compress.CounterNext(count);
  }

  /// <summary>
  /// Enumerates the sequence twice: once for the maximum, then again for the first element equal to
  /// it, so the index is that of the earliest maximum. For [3; 7; 7] the result is (7, 1). An empty
  /// sequence makes SeqModule.Max throw, and the sequence must yield the same items on both passes.
  /// </summary>
  public static Tuple<T, int> seqmaxindex<T>(IEnumerable<T> sequence)
  {
    T max = SeqModule.Max<T>(sequence);
    int index = SeqModule.FindIndex<T>(new Compress.EqualsTargetCheck<T>(max), sequence);
    return new Tuple<T, int>(max, index);
  }

  /// <summary>
  /// Walks an alignment backward from the last cell of both arrays and returns the runs of equal
  /// elements as (src start, dest start, length) triples in forward order. In the Mismatch state it
  /// follows the stored predecessor of the current cell. In the Match state it consumes a whole run
  /// of equal elements and switches to Mismatch. The walk stops as soon as either position passes
  /// index 0, so unmatched leading elements produce no triple.
  /// </summary>
  public static IEnumerable<Tuple<int, int, int>> _compute_script<T>(Compress.AlignResult<T[]> alignment)
  {
    Compress.pred[,] reverse = alignment.reverse;
    T[] src = alignment.src;
    T[] dest = alignment.dest;
    Compress.fromMatrix matrix = alignment.lastMatrix;
    FSharpList<Tuple<int, int, int>> script = FSharpList<Tuple<int, int, int>>.Empty;
    // Positions start at the last index. An empty src or dest gives -1, so the loop never runs and
    // the result is empty.
    int srcPos = ArrayModule.Length<T>(src) - 1;
    int destPos = ArrayModule.Length<T>(dest) - 1;
    while (srcPos >= 0 && destPos >= 0)
    {
      // The Mismatch state moves one cell per iteration along stored predecessors, while the Match
      // state jumps over a whole run at once.
      if (matrix.tag == Compress.fromMatrix.tag_Mismatch)
      {
        // Step and next matrix are read from the current cell before moving, since the cell is
        // addressed by the positions that the switch then changes.
        Compress.direction step = reverse[srcPos, destPos].step;
        matrix = reverse[srcPos, destPos].fromCell;
        // Left consumes one dest element, Diag consumes one of each, and any other step (Up)
        // consumes one src element.
        switch (step.tag)
        {
          case Compress.direction.tag_Left:
            destPos = destPos - 1;
            break;
          case Compress.direction.tag_Diag:
            srcPos = srcPos - 1;
            destPos = destPos - 1;
            break;
          default:
            srcPos = srcPos - 1;
            break;
        }
      }
      else
      {
        // Example: src [A,C,G] and dest [T,C,G], starting in Match at (2,2). G and C match, so run
        // becomes 2; then A and T differ. The positions drop to (0,0) and the triple (1,1,2) is
        // recorded.
        int run = 0;
        // The bound keeps srcPos - run and destPos - run at zero or above, so the comparison never
        // indexes before the start of either array.
        while (run <= Math.Min(srcPos, destPos)
          && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<T>(src[srcPos - run], dest[destPos - run]))
        {
          run = run + 1;
        }
        srcPos = srcPos - run;
        destPos = destPos - run;
        // Consing onto the front while walking backward leaves the list in ascending position
        // order. srcPos + 1 and destPos + 1 are the first indices of the run, because the
        // positions now sit one before it.
        script = FSharpList<Tuple<int, int, int>>.Cons(new Tuple<int, int, int>(srcPos + 1, destPos + 1, run), script);
        // After a run the walk must take a predecessor step. If the run was zero the positions did
        // not move, and the zero-length triple is dropped by the filter below.
        matrix = Compress.fromMatrix.get_uniq_Mismatch();
      }
    }
    // HasPositiveLength removes the zero-length triples recorded when the Match state met unequal
    // elements.
    return SeqModule.Filter<Tuple<int, int, int>>(new Compress.HasPositiveLength(), script);
  }

  /// <summary>
  /// Builds a graph with no edges whose vertices are 0 to reads.Length - 1, one per read. The true
  /// argument lets parallel edges between the same pair of vertices be added.
  /// </summary>
  public static QuickGraph.UndirectedGraph<int, QuickGraph.SEdge<int>> create_vertices(byte[][] reads)
  {
    QuickGraph.UndirectedGraph<int, QuickGraph.SEdge<int>> graph = new QuickGraph.UndirectedGraph<int, QuickGraph.SEdge<int>>(true);
    int count = ArrayModule.Length<byte[]>(reads);
    int[] vertices = ArrayModule.Initialize<int>(count, new Compress.IdentityVertex());
    graph.AddVertexRange(vertices);
    return graph;
  }

  /// <summary>
  /// Pairs the i-th entry of neighbor_array with read i. IterateIndexed hands GraphEdgeBuilder each
  /// index and entry, and the builder holds the same graph and edgeCost that end up in the returned
  /// overlap_graph.
  /// </summary>
  public static Compress.overlap_graph build_graph(byte[][] reads, IEnumerable<Indexer.Pair[]> neighbor_array)
  {
    QuickGraph.UndirectedGraph<int, QuickGraph.SEdge<int>> graph = create_vertices(reads);
    // The vertex count is only an initial capacity; the dictionary grows as edges are costed.
    Dictionary<QuickGraph.SEdge<int>, int> edgeCost = new Dictionary<QuickGraph.SEdge<int>, int>(graph.VertexCount);
    SeqModule.IterateIndexed<Indexer.Pair[]>(new Compress.GraphEdgeBuilder(reads, graph, edgeCost), neighbor_array);
    return new Compress.overlap_graph(reads, graph, edgeCost);
  }

  /// <summary>
  /// Splits reads into roots, which are stored whole, and encoded reads, each mapped to the
  /// spanning-tree edge it is encoded along. An entry whose edge cost is zero or more (a missing
  /// cost counts as 0) goes to encoded_reads, while a negative cost makes its vertex a root. Every
  /// read index with no encoded entry is then also added as a root, which covers vertices that have
  /// no entry in mst at all.
  /// </summary>
  public static Tuple<HashSet<int>, Dictionary<int, QuickGraph.SEdge<int>>> filter_roots(int num_reads, Dictionary<QuickGraph.SEdge<int>, int> edgeCost, IEnumerable<KeyValuePair<int, QuickGraph.SEdge<int>>> mst)
  {
    HashSet<int> roots = new HashSet<int>();
    // Keyed by read index; Dictionary.Add throws if mst lists the same vertex twice with a
    // non-negative cost.
    Dictionary<int, QuickGraph.SEdge<int>> encoded_reads = new Dictionary<int, QuickGraph.SEdge<int>>(1000);
    FSharpFunc<int, FSharpFunc<QuickGraph.SEdge<int>, FSharpOption<int>>> is_unprofitable_edge = new Compress.EncodeIfProfitable(edgeCost, encoded_reads);
    FSharpFunc<int, Unit> add_root = new Compress.RootCollector(roots);
    // Choose with the identity keeps only the Some values, meaning vertices whose edge was
    // rejected. Iterate forces this whole pass here, and it must finish before the next line
    // filters on encoded_reads.
    SeqModule.Iterate<int>(add_root, SeqModule.Choose<FSharpOption<int>, int>(new Compress.IdentityOption(), SeqModule.Map<KeyValuePair<int, QuickGraph.SEdge<int>>, FSharpOption<int>>(new Compress.UnprofitableEdgeMapper(is_unprofitable_edge), mst)));
    // The read indices 0 to num_reads - 1 are first materialised into a list. The IsNotEncoded
    // filter then makes every read without an encoding a root; adding an index already in the set
    // has no effect.
    SeqModule.Iterate<int>(add_root, SeqModule.Filter<int>(new Compress.IsNotEncoded(encoded_reads), Operators.CreateSequence<int>(SeqModule.ToList<int>(new Compress.ReadIndexSeq(num_reads)))));
    return new Tuple<HashSet<int>, Dictionary<int, QuickGraph.SEdge<int>>>(roots, encoded_reads);
  }

  /// <summary>
  /// Prints a progress line, then maps each encoded read to (source, dest, script) with
  /// Indexer.fast_overlap2reads. The map is lazy: scripts are computed only when the returned
  /// sequence is enumerated, and again on every enumeration. roots passes through unchanged.
  /// </summary>
  public static Tuple<HashSet<int>, IEnumerable<Tuple<int, int, Tuple<int, int, int>[]>>> encode(byte[][] reads, Dictionary<int, List<Indexer.Seed>> seed_index, HashSet<int> roots, Dictionary<int, QuickGraph.SEdge<int>> encoded_reads)
  {
    PrintfModule.PrintFormat<Unit>(new PrintfFormat<Unit, TextWriter, Unit, Unit, Unit>("Entering encode\n"));
    FSharpFunc<KeyValuePair<int, QuickGraph.SEdge<int>>, Tuple<int, int, Tuple<int, int, int>[]>> computeScript = new Compress.ComputeEdgeScript(reads, seed_index);
    // encoded_reads is enumerated as (read, edge) entries in dictionary order, which fixes the
    // order the codes, and later the dest placements, come out in.
    IEnumerable<Tuple<int, int, Tuple<int, int, int>[]>> codes = SeqModule.Map<KeyValuePair<int, QuickGraph.SEdge<int>>, Tuple<int, int, Tuple<int, int, int>[]>>(computeScript, encoded_reads);
    return new Tuple<HashSet<int>, IEnumerable<Tuple<int, int, Tuple<int, int, int>[]>>>(roots, codes);
  }

  /// <summary>
  /// Returns the bytes of dest that no edit's destination range covers, in order; only the dest
  /// start (Item2) and length (Item3) of each edit are read. Each gap is emitted once only if the
  /// edits are in ascending, non-overlapping dest order. Example: dest of length 10 with edits at
  /// dest 2 length 3 and dest 7 length 1 yields dest[0..1], dest[5..6] and dest[8..9], six bytes in
  /// all.
  /// </summary>
  public static byte[] get_not_encoded_in_dest(byte[] source, byte[] dest, IEnumerable<Tuple<int, int, int>> edits)
  {
    int destLength = ArrayModule.Length<byte>(dest);
    // The trailing (0, destLength, 0) edit starts at the end of dest, so the bytes after the last
    // real edit are emitted. With no edits at all, the whole of dest is returned.
    IEnumerable<Tuple<int, int, int>> edits_append = SeqModule.Append<Tuple<int, int, int>>(edits, Operators.CreateSequence<Tuple<int, int, int>>(FSharpList<Tuple<int, int, int>>.Cons(new Tuple<int, int, int>(0, destLength, 0), FSharpList<Tuple<int, int, int>>.Empty)));
    // The ref cell holds the end of the last edit consumed and is shared with the sequence object;
    // ToArray enumerates that sequence once.
    FSharpRef<int> current_position = Operators.Ref<int>(0);
    return SeqModule.ToArray<byte>(new Compress.EncodedBytesSeq(dest, edits_append, current_position));
  }

  /// <summary>
  /// Assigns each read a placement: with k roots, the roots get 0 to k - 1 in the set's enumeration
  /// order, and encoded reads get k + i for the i-th code. Returns the placements, the root reads
  /// in that same order, and a lazy sequence of (source placement, dest length, script, uncovered
  /// dest bytes). Dest placements are filled in only as that sequence is enumerated, so code that
  /// reads placements needs it enumerated first.
  /// </summary>
  public static Tuple<Dictionary<int, int>, Tuple<IEnumerable<byte[]>, IEnumerable<Tuple<int, int, Tuple<int, int, int>[], byte[]>>>> generate_code_seqs(byte[][] reads, HashSet<int> roots, IEnumerable<Tuple<int, int, Tuple<int, int, int>[]>> codes)
  {
    // RootReadsSeq walks the same HashSet as the IterateIndexed below, so while the set is
    // unchanged the n-th root read yielded is the one given placement n.
    IEnumerable<byte[]> rootReads = new Compress.RootReadsSeq(reads, roots);
    Dictionary<int, int> placements = new Dictionary<int, int>();
    SeqModule.IterateIndexed<int>(new Compress.RecordPlacement(placements), roots);
    int num_of_roots = roots.Count;
    // The check comes after the placement loop, which does nothing on an empty set; FailWith then
    // throws.
    if (num_of_roots == 0)
    {
      Operators.FailWith<Unit>("no roots!\n");
    }
    // PlaceCodeFunc mutates placements, so the mapped sequence can be enumerated only once. A
    // second pass would Add the same dest keys again, and Dictionary.Add throws on a duplicate
    // key.
    return new Tuple<Dictionary<int, int>, Tuple<IEnumerable<byte[]>, IEnumerable<Tuple<int, int, Tuple<int, int, int>[], byte[]>>>>(placements, new Tuple<IEnumerable<byte[]>, IEnumerable<Tuple<int, int, Tuple<int, int, int>[], byte[]>>>(rootReads, SeqModule.MapIndexed<Tuple<int, int, Tuple<int, int, int>[]>, Tuple<int, int, Tuple<int, int, int>[], byte[]>>(new Compress.PlaceCodeFunc(reads, placements, num_of_roots), codes)));
  }

  /// <summary>
  /// Feeds every (index, code) pair to SegmentArrayAppender, which holds the seven lists, and
  /// returns the lists in the order they were passed to it. If codes is the sequence from
  /// generate_code_seqs, this iteration is what records the encoded reads' placements.
  /// </summary>
  public static Tuple<List<byte>, List<byte>, List<byte>, List<byte>, List<byte>, List<byte>, List<byte>> unzip_data_stream(IEnumerable<Tuple<int, int, Tuple<int, int, int>[], byte[]>> codes)
  {
    List<byte> src_loc_array = new List<byte>();
    List<byte> lengths_array = new List<byte>();
    List<byte> edits_src_array = new List<byte>();
    List<byte> edits_dest_array = new List<byte>();
    List<byte> edits_len_array = new List<byte>();
    List<byte> script_length_array = new List<byte>();
    List<byte> not_encoded_array = new List<byte>();
    SeqModule.IterateIndexed<Tuple<int, int, Tuple<int, int, int>[], byte[]>>(new Compress.SegmentArrayAppender(src_loc_array, lengths_array, edits_src_array, edits_dest_array, edits_len_array, script_length_array, not_encoded_array), codes);
    return new Tuple<List<byte>, List<byte>, List<byte>, List<byte>, List<byte>, List<byte>, List<byte>>(src_loc_array, lengths_array, edits_src_array, edits_dest_array, edits_len_array, script_length_array, not_encoded_array);
  }

  /// <summary>
  /// Reads at most the first 50,000 non-header, non-empty lines of a FASTA file, each as a separate
  /// read, and turns each into bytes 0 to 3 through ASCII encoding and NucleotideCode. Any other
  /// letter, such as N, makes the whole call throw. ToArray drives the pipeline; Truncate stops
  /// pulling lines after 50,000, though FastaLineSeq has already loaded the whole file.
  /// </summary>
  public static byte[][] read_seqs(string filename)
  {
    ASCIIEncoding encoding = new ASCIIEncoding();
    FSharpFunc<byte[], byte[]> encodeWord = new Compress.EncodeWordFunc();
    return SeqModule.ToArray<byte[]>(SeqModule.Map<byte[], byte[]>(encodeWord, SeqModule.Map<string, byte[]>(new Compress.AsciiEncodeFunc(encoding), SeqModule.Truncate<string>(50000, new Compress.FastaLineSeq(filename)))));
  }

  /// <summary>
  /// Builds the read array in placement order: position i receives the read whose placement is i.
  /// The count check requires every read to have a placement.
  /// </summary>
  public static byte[][] reorder(byte[][] reads, Dictionary<int, int> placements)
  {
    int readCount = ArrayModule.Length<byte[]>(reads);
    int placementCount = placements.Count;
    if (readCount != placementCount)
    {
      Operators.FailWith<Unit>("The numbers of reads and placements differ");
    }
    // Inverts the map to placement → read. Two reads with the same placement make Add throw.
    Dictionary<int, int> readAtPlacement = new Dictionary<int, int>(placementCount);
    foreach (KeyValuePair<int, int> placement in placements)
    {
      readAtPlacement.Add(placement.Value, placement.Key);
    }
    // Example: placements {0→2, 1→0, 2→1} invert to {2→0, 0→1, 1→2}, so the result is [reads[1],
    // reads[2], reads[0]].
    return ArrayModule.Initialize<byte[]>(readCount, new Compress.ReadAtPlacement(reads, readAtPlacement));
  }

  /// <summary>
  /// Maps a placement to its read through the inverted dictionary that reorder passes in as
  /// placements. A placement with no entry falls back to index 0 and returns reads[0].
  /// </summary>
  internal class ReadAtPlacement : FSharpFunc<int, byte[]>
  {
    public byte[][] reads;
    public Dictionary<int, int> placements;
    internal ReadAtPlacement(byte[][] reads, Dictionary<int, int> placements)
    {
      this.reads = reads;
      this.placements = placements;
    }
    public override byte[] Invoke(int i)
    {
      int position = 0;
      placements.TryGetValue(i, out position);
      return reads[position];
    }
  }

  /// <summary>
  /// Lazy over the file: nothing is read until enumeration starts, and each new enumeration reads
  /// the file again.
  /// </summary>
  internal sealed class FastaLineSeq : IEnumerable<string>
  {
    public string filename;
    public FastaLineSeq(string filename)
    {
      this.filename = filename;
    }
    public IEnumerator<string> GetEnumerator()
    {
      // The whole file is loaded at once. A line starting with '>' is a header and is skipped, as
      // is an empty line. Sequences split over several lines become separate reads.
      foreach (string line in File.ReadAllLines(filename))
      {
        if (line.Length > 0 && line[0] != '>')
        {
          yield return line;
        }
      }
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }

  /// <summary>
  /// Converts a line to one byte per character. ASCIIEncoding replaces characters outside ASCII
  /// with '?', which NucleotideCode then rejects.
  /// </summary>
  [Serializable]
  internal class AsciiEncodeFunc : FSharpFunc<string, byte[]>
  {
    public ASCIIEncoding encoding;
    internal AsciiEncodeFunc(ASCIIEncoding encoding)
    {
      this.encoding = encoding;
    }
    public override byte[] Invoke(string line)
    {
      return encoding.GetBytes(line);
    }
  }

  /// <summary>
  /// Applies NucleotideCode to every byte of a read, giving a new array of the same length.
  /// </summary>
  [Serializable]
  internal class EncodeWordFunc : FSharpFunc<byte[], byte[]>
  {
    internal EncodeWordFunc()
    {
    }
    public override byte[] Invoke(byte[] word)
    {
      FSharpFunc<byte, byte> code = new Compress.NucleotideCode();
      return ArrayModule.Map<byte, byte>(code, word);
    }
  }

  /// <summary>
  /// Maps A, T, C, G in either case to 0, 1, 2, 3 in that order. Any other byte raises an exception
  /// through FailWith, so a single bad letter aborts read_seqs.
  /// </summary>
  [Serializable]
  internal class NucleotideCode : FSharpFunc<byte, byte>
  {
    internal NucleotideCode()
    {
    }
    public override byte Invoke(byte @char)
    {
      switch (@char)
      {
        case (byte)'A':
        case (byte)'a':
          return 0;
        case (byte)'T':
        case (byte)'t':
          return 1;
        case (byte)'C':
        case (byte)'c':
          return 2;
        case (byte)'G':
        case (byte)'g':
          return 3;
        default:
          return Operators.FailWith<byte>("Unknown letter in fasta string");
      }
    }
  }

  /// <summary>
  /// Writes each byte it receives straight to the given stream and returns unit (null); flushing
  /// and closing stay with whoever owns the stream.
  /// </summary>
  internal class ByteFileWriter : FSharpFunc<byte, Unit>
  {
    public FileStream roots_file;
    internal ByteFileWriter(FileStream roots_file)
    {
      this.roots_file = roots_file;
    }
    public override Unit Invoke(byte letter)
    {
      roots_file.WriteByte(letter);
      return null;
    }
  }

  [Serializable]
  internal partial class SegmentArrayAppender : OptimizedClosures.FSharpFunc<int, Tuple<int, int, Tuple<int, int, int>[], byte[]>, Unit>
  {
    /// <summary>
    /// Invoked once per code with the code's index. The seven lists are the caller's own objects,
    /// so anything appended to them shows up in the tuple that unzip_data_stream returns.
    /// </summary>
    public List<byte> src_loc_array;
    public List<byte> lengths_array;
    public List<byte> edits_src_array;
    public List<byte> edits_dest_array;
    public List<byte> edits_len_array;
    public List<byte> script_length_array;
    public List<byte> not_encoded_array;
    internal SegmentArrayAppender(List<byte> src_loc_array, List<byte> lengths_array, List<byte> edits_src_array, List<byte> edits_dest_array, List<byte> edits_len_array, List<byte> script_length_array, List<byte> not_encoded_array)
    {
      this.src_loc_array = src_loc_array;
      this.lengths_array = lengths_array;
      this.edits_src_array = edits_src_array;
      this.edits_dest_array = edits_dest_array;
      this.edits_len_array = edits_len_array;
      this.script_length_array = script_length_array;
      this.not_encoded_array = not_encoded_array;
    }
  }

  /// <summary>
  /// Turns one (source read, dest read, script) code and its index in the code sequence into the
  /// stored form. It records the dest read's placement as num_of_roots + offset, then looks up the
  /// source's placement. A source that is itself an encoded read must therefore have appeared
  /// earlier in the sequence; otherwise TryGetValue leaves sourcePlacement at 0.
  /// </summary>
  internal class PlaceCodeFunc : OptimizedClosures.FSharpFunc<int, Tuple<int, int, Tuple<int, int, int>[]>, Tuple<int, int, Tuple<int, int, int>[], byte[]>>
  {
    public byte[][] reads;
    public Dictionary<int, int> placements;
    public int num_of_roots;
    internal PlaceCodeFunc(byte[][] reads, Dictionary<int, int> placements, int num_of_roots)
    {
      this.reads = reads;
      this.placements = placements;
      this.num_of_roots = num_of_roots;
    }
    public override Tuple<int, int, Tuple<int, int, int>[], byte[]> Invoke(int offset, Tuple<int, int, Tuple<int, int, int>[]> code)
    {
      int source = code.Item1;
      Tuple<int, int, int>[] script = code.Item3;
      int dest = code.Item2;
      // Add throws if dest already has a placement, for example on a second enumeration.
      placements.Add(dest, num_of_roots + offset);
      int sourcePlacement = 0;
      placements.TryGetValue(source, out sourcePlacement);
      int destLength = ArrayModule.Length<byte>(reads[dest]);
      byte[] notEncoded = Compress.get_not_encoded_in_dest(reads[source], reads[dest], script);
      return new Tuple<int, int, Tuple<int, int, int>[], byte[]>(sourcePlacement, destLength, script, notEncoded);
    }
  }

  /// <summary>
  /// Stores placements[read] = pos. It is fed by IterateIndexed over the root set, so pos counts 0,
  /// 1, 2… in set order, and Add never meets a duplicate root.
  /// </summary>
  [Serializable]
  internal class RecordPlacement : OptimizedClosures.FSharpFunc<int, int, Unit>
  {
    public Dictionary<int, int> placements;
    internal RecordPlacement(Dictionary<int, int> placements)
    {
      this.placements = placements;
    }
    public override Unit Invoke(int pos, int read)
    {
      placements.Add(read, pos);
      return null;
    }
  }

  /// <summary>
  /// Yields reads[root] for each root, lazily and in the HashSet's enumeration order, which is the
  /// order RecordPlacement numbered them in. Changing the set between the two walks would break
  /// that match.
  /// </summary>
  internal sealed class RootReadsSeq : IEnumerable<byte[]>
  {
    public byte[][] reads;
    public HashSet<int> roots;
    public RootReadsSeq(byte[][] reads, HashSet<int> roots)
    {
      this.reads = reads;
      this.roots = roots;
    }
    public IEnumerator<byte[]> GetEnumerator()
    {
      foreach (int root in roots)
      {
        yield return reads[root];
      }
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }

  /// <summary>
  /// For each edit in turn, yields the dest bytes from the current position up to the edit's dest
  /// start, then moves the position to the end of that edit. An edit starting at or before the
  /// position yields nothing but still resets the position to its own end.
  /// </summary>
  internal sealed class EncodedBytesSeq : IEnumerable<byte>
  {
    public byte[] dest;
    public IEnumerable<Tuple<int, int, int>> edits_append;
    public FSharpRef<int> current_position;
    public EncodedBytesSeq(byte[] dest, IEnumerable<Tuple<int, int, int>> edits_append, FSharpRef<int> current_position)
    {
      this.dest = dest;
      this.edits_append = edits_append;
      this.current_position = current_position;
    }
    public IEnumerator<byte> GetEnumerator()
    {
      foreach (Tuple<int, int, int> edit in edits_append)
      {
        int start_in_dest = edit.Item2;
        int len = edit.Item3;
        for (int pos = Operators.op_Dereference<int>(current_position); pos < start_in_dest; pos++)
        {
          // Every edit's dest start must be within dest's length, since each position before it is
          // indexed here.
          yield return dest[pos];
        }
        Operators.op_ColonEquals<int>(current_position, start_in_dest + len);
      }
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }

  /// <summary>
  /// For an entry (encoded read, tree edge), the source is whichever endpoint of the edge is not
  /// the key: Source when the key is the Target, otherwise Target. Indexer.fast_overlap2reads then
  /// builds the script from source to dest.
  /// </summary>
  internal class ComputeEdgeScript : FSharpFunc<KeyValuePair<int, QuickGraph.SEdge<int>>, Tuple<int, int, Tuple<int, int, int>[]>>
  {
    public byte[][] reads;
    public Dictionary<int, List<Indexer.Seed>> seed_index;
    internal ComputeEdgeScript(byte[][] reads, Dictionary<int, List<Indexer.Seed>> seed_index)
    {
      this.reads = reads;
      this.seed_index = seed_index;
    }
    public override Tuple<int, int, Tuple<int, int, int>[]> Invoke(KeyValuePair<int, QuickGraph.SEdge<int>> kvp)
    {
      int dest = kvp.Key;
      QuickGraph.SEdge<int> edge = kvp.Value;
      int source;
      if (dest == edge.Target)
      {
        source = edge.Source;
      }
      else
      {
        source = edge.Target;
      }
      Tuple<int, int, int>[] script = Indexer.fast_overlap2reads(reads, seed_index, source, dest);
      return new Tuple<int, int, Tuple<int, int, int>[]>(source, dest, script);
    }
  }

  /// <summary>
  /// Yields 0 to num_reads - 1; a count of zero or less yields nothing.
  /// </summary>
  [Serializable]
  internal sealed class ReadIndexSeq : IEnumerable<int>
  {
    public int num_reads;
    public ReadIndexSeq(int num_reads)
    {
      this.num_reads = num_reads;
    }
    public IEnumerator<int> GetEnumerator()
    {
      int limit = num_reads - 1;
      for (int position = 0; position <= limit; position++)
      {
        yield return position;
      }
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }

  /// <summary>
  /// True when the read has no encoding edge, meaning filter_roots must keep it as a root.
  /// </summary>
  [Serializable]
  internal class IsNotEncoded : FSharpFunc<int, bool>
  {
    public Dictionary<int, QuickGraph.SEdge<int>> encoded_reads;
    internal IsNotEncoded(Dictionary<int, QuickGraph.SEdge<int>> encoded_reads)
    {
      this.encoded_reads = encoded_reads;
    }
    public override bool Invoke(int i)
    {
      QuickGraph.SEdge<int> edge = default(QuickGraph.SEdge<int>);
      return !encoded_reads.TryGetValue(i, out edge);
    }
  }

  /// <summary>
  /// Unpacks a (vertex, edge) entry into the two arguments of the curried is_unprofitable_edge.
  /// InvokeFast calls a two-argument closure directly when it is given one.
  /// </summary>
  [Serializable]
  internal class UnprofitableEdgeMapper : FSharpFunc<KeyValuePair<int, QuickGraph.SEdge<int>>, FSharpOption<int>>
  {
    public FSharpFunc<int, FSharpFunc<QuickGraph.SEdge<int>, FSharpOption<int>>> is_unprofitable_edge;
    internal UnprofitableEdgeMapper(FSharpFunc<int, FSharpFunc<QuickGraph.SEdge<int>, FSharpOption<int>>> is_unprofitable_edge)
    {
      this.is_unprofitable_edge = is_unprofitable_edge;
    }
    public override FSharpOption<int> Invoke(KeyValuePair<int, QuickGraph.SEdge<int>> kvp)
    {
      return FSharpFunc<int, QuickGraph.SEdge<int>>.InvokeFast<FSharpOption<int>>(is_unprofitable_edge, kvp.Key, kvp.Value);
    }
  }

  /// <summary>
  /// Lets Choose keep each Some value and drop each None.
  /// </summary>
  [Serializable]
  internal class IdentityOption : FSharpFunc<FSharpOption<int>, FSharpOption<int>>
  {
    internal IdentityOption()
    {
    }
    public override FSharpOption<int> Invoke(FSharpOption<int> x)
    {
      return x;
    }
  }

  /// <summary>
  /// Adds a read index to the root set; HashSet.Add ignores an index that is already present.
  /// </summary>
  [Serializable]
  internal class RootCollector : FSharpFunc<int, Unit>
  {
    public HashSet<int> roots;
    internal RootCollector(HashSet<int> roots)
    {
      this.roots = roots;
    }
    public override Unit Invoke(int root)
    {
      roots.Add(root);
      return null;
    }
  }

  /// <summary>
  /// Decides one spanning-tree entry. A cost of zero or more, including a missing edge read as 0,
  /// records the vertex as encoded along that edge and returns None. A negative cost returns Some
  /// vertex, so filter_roots makes it a root. Example: cost 5 means encoded, while cost -3 means
  /// root.
  /// </summary>
  [Serializable]
  internal class EncodeIfProfitable : OptimizedClosures.FSharpFunc<int, QuickGraph.SEdge<int>, FSharpOption<int>>
  {
    public Dictionary<QuickGraph.SEdge<int>, int> edgeCost;
    public Dictionary<int, QuickGraph.SEdge<int>> encoded_reads;
    internal EncodeIfProfitable(Dictionary<QuickGraph.SEdge<int>, int> edgeCost, Dictionary<int, QuickGraph.SEdge<int>> encoded_reads)
    {
      this.edgeCost = edgeCost;
      this.encoded_reads = encoded_reads;
    }
    public override FSharpOption<int> Invoke(int vertex, QuickGraph.SEdge<int> edge)
    {
      int cost = 0;
      edgeCost.TryGetValue(edge, out cost);
      if (cost >= 0)
      {
        encoded_reads.Add(vertex, edge);
        return null;
      }
      return FSharpOption<int>.Some(vertex);
    }
  }

  /// <summary>
  /// Yields (vertex, edge) pairs from depth-first searches over mst. For each vertex 0 to num_reads
  /// - 1 not yet in closed, it runs a search from that vertex and yields each entry of the
  /// predecessor map: a reached vertex with the tree edge it was reached through. The start vertex
  /// has no entry of its own. closed is shared and grows during enumeration, so a later start
  /// vertex is skipped once an earlier search has touched it.
  /// </summary>
  internal sealed class MstEdgeSeq : IEnumerable<KeyValuePair<int, QuickGraph.SEdge<int>>>
  {
    public QuickGraph.UndirectedGraph<int, QuickGraph.SEdge<int>> mst;
    public int num_reads;
    public HashSet<int> closed;
    public MstEdgeSeq(QuickGraph.UndirectedGraph<int, QuickGraph.SEdge<int>> mst, int num_reads, HashSet<int> closed)
    {
      this.mst = mst;
      this.num_reads = num_reads;
      this.closed = closed;
    }
    public IEnumerator<KeyValuePair<int, QuickGraph.SEdge<int>>> GetEnumerator()
    {
      int lastVertex = num_reads - 1;
      for (int vertex = 0; vertex <= lastVertex; vertex++)
      {
        if (closed.Contains(vertex))
        {
          continue;
        }
        // A fresh search and observer per start vertex, so each batch of yielded entries comes
        // only from that search.
        QuickGraph.Algorithms.Search.UndirectedDepthFirstSearchAlgorithm<int, QuickGraph.SEdge<int>> dfs = new QuickGraph.Algorithms.Search.UndirectedDepthFirstSearchAlgorithm<int, QuickGraph.SEdge<int>>(mst);
        // Closing the start vertex here puts it in closed even when its search yields nothing, as
        // for a vertex with no edges.
        closed.Add(vertex);
        QuickGraph.Algorithms.Observers.UndirectedVertexPredecessorRecorderObserver<int, QuickGraph.SEdge<int>> observer = new QuickGraph.Algorithms.Observers.UndirectedVertexPredecessorRecorderObserver<int, QuickGraph.SEdge<int>>();
        observer.Attach(dfs);
        dfs.Compute(vertex);
        foreach (KeyValuePair<int, QuickGraph.SEdge<int>> kvp in observer.VertexPredecessors)
        {
          QuickGraph.SEdge<int> edge = kvp.Value;
          // Both endpoints go into closed so that neither is used as the start of a later search.
          closed.Add(edge.Source);
          closed.Add(edge.Target);
          yield return kvp;
        }
      }
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }

  /// <summary>
  /// Weighs an edge as the negative of its cost, with 0 for an edge missing from the table; for
  /// example, cost 12 becomes -12.0. A routine that minimises total weight over these values
  /// favours the highest-cost edges.
  /// </summary>
  [Serializable]
  internal sealed class NegatedCost
  {
    public Dictionary<QuickGraph.SEdge<int>, int> edgeCost;
    public NegatedCost(Dictionary<QuickGraph.SEdge<int>, int> edgeCost)
    {
      this.edgeCost = edgeCost;
    }
    internal double Invoke(QuickGraph.SEdge<int> edge)
    {
      int cost = 0;
      edgeCost.TryGetValue(edge, out cost);
      return -(double)cost;
    }
  }

  internal partial class GraphEdgeBuilder : OptimizedClosures.FSharpFunc<int, Indexer.Pair[], Unit>
  {
    /// <summary>
    /// build_graph's IterateIndexed hands this closure each read's index with its neighbour Pair
    /// array. graph and edgeCost are the same objects build_graph returns, so changes made here
    /// show up in the overlap_graph.
    /// </summary>
    public byte[][] reads;
    public QuickGraph.UndirectedGraph<int, QuickGraph.SEdge<int>> graph;
    public Dictionary<QuickGraph.SEdge<int>, int> edgeCost;
    internal GraphEdgeBuilder(byte[][] reads, QuickGraph.UndirectedGraph<int, QuickGraph.SEdge<int>> graph, Dictionary<QuickGraph.SEdge<int>, int> edgeCost)
    {
      this.reads = reads;
      this.graph = graph;
      this.edgeCost = edgeCost;
    }
  }

  /// <summary>
  /// Maps i to i, so vertex ids equal read indices.
  /// </summary>
  [Serializable]
  internal class IdentityVertex : FSharpFunc<int, int>
  {
    internal IdentityVertex()
    {
    }
    public override int Invoke(int i)
    {
      return i;
    }
  }

  /// <summary>
  /// Keeps only triples whose third item, the run length, is above zero.
  /// </summary>
  [Serializable]
  internal class HasPositiveLength : FSharpFunc<Tuple<int, int, int>, bool>
  {
    internal HasPositiveLength()
    {
    }
    public override bool Invoke(Tuple<int, int, int> run)
    {
      int length = run.Item3;
      return length > 0;
    }
  }

  /// <summary>
  /// Yields 1 to length - 1, skipping position 0; for length 4 that is 1, 2, 3, and a length of 1
  /// or less yields nothing.
  /// </summary>
  [Serializable]
  internal sealed class InteriorPositions : IEnumerable<int>
  {
    public int length;
    public InteriorPositions(int length)
    {
      this.length = length;
    }
    public IEnumerator<int> GetEnumerator()
    {
      int last = length - 1;
      for (int position = 1; position <= last; position++)
      {
        yield return position;
      }
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }

  /// <summary>
  /// Same range as InteriorPositions: 1 to length - 1, empty when length is 1 or less.
  /// </summary>
  [Serializable]
  internal sealed class InteriorOffsets : IEnumerable<int>
  {
    public int length;
    public InteriorOffsets(int length)
    {
      this.length = length;
    }
    public IEnumerator<int> GetEnumerator()
    {
      int last = length - 1;
      for (int offset = 1; offset <= last; offset++)
      {
        yield return offset;
      }
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }

  /// <summary>
  /// Scores firstRead[0] against otherRead[i]: CHAR_COST - START_COST when they match and
  /// -START_COST when they differ, so a match scores exactly CHAR_COST higher. firstRead must not
  /// be empty, and i must index into otherRead.
  /// </summary>
  internal class FirstBaseScore : FSharpFunc<int, int>
  {
    public byte[] firstRead;
    public byte[] otherRead;
    internal FirstBaseScore(byte[] firstRead, byte[] otherRead)
    {
      this.firstRead = firstRead;
      this.otherRead = otherRead;
    }
    public override int Invoke(int i)
    {
      if (firstRead[0] == otherRead[i])
      {
        return Indexer.CHAR_COST - Indexer.START_COST;
      }
      return -Indexer.START_COST;
    }
  }

  /// <summary>
  /// True only when x equals the captured max.
  /// </summary>
  [Serializable]
  internal class EqualsMaxCheck : FSharpFunc<int, bool>
  {
    public int max;
    internal EqualsMaxCheck(int max)
    {
      this.max = max;
    }
    public override bool Invoke(int x)
    {
      return x == max;
    }
  }

  [Serializable]
  internal class IdentityPosition : FSharpFunc<int, int>
  {
    internal IdentityPosition()
    {
    }
    public override int Invoke(int i)
    {
      return i;
    }
  }

  /// <summary>
  /// Yields 1 to length - 1, like the other interior ranges.
  /// </summary>
  [Serializable]
  internal sealed class InteriorIndices : IEnumerable<int>
  {
    public int length;
    public InteriorIndices(int length)
    {
      this.length = length;
    }
    public IEnumerator<int> GetEnumerator()
    {
      int last = length - 1;
      for (int index = 1; index <= last; index++)
      {
        yield return index;
      }
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }

  /// <summary>
  /// Yields 1 to length - 1; nothing when length is 1 or less.
  /// </summary>
  [Serializable]
  internal sealed class InteriorSteps : IEnumerable<int>
  {
    public int length;
    public InteriorSteps(int length)
    {
      this.length = length;
    }
    public IEnumerator<int> GetEnumerator()
    {
      int last = length - 1;
      for (int step = 1; step <= last; step++)
      {
        yield return step;
      }
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }

  /// <summary>
  /// Same scoring as FirstBaseScore: CHAR_COST - START_COST on a first-base match, -START_COST
  /// otherwise.
  /// </summary>
  internal class FirstBaseScoreAlt : FSharpFunc<int, int>
  {
    public byte[] firstRead;
    public byte[] otherRead;
    internal FirstBaseScoreAlt(byte[] firstRead, byte[] otherRead)
    {
      this.firstRead = firstRead;
      this.otherRead = otherRead;
    }
    public override int Invoke(int i)
    {
      if (firstRead[0] == otherRead[i])
      {
        return Indexer.CHAR_COST - Indexer.START_COST;
      }
      return -Indexer.START_COST;
    }
  }

  /// <summary>
  /// Uses F# generic equality, so arrays and tuples compare by content. seqmaxindex uses it to find
  /// the first element equal to the maximum.
  /// </summary>
  [Serializable]
  internal class EqualsTargetCheck<T> : FSharpFunc<T, bool>
  {
    public T max;
    internal EqualsTargetCheck(T max)
    {
      this.max = max;
    }
    public override bool Invoke(T x)
    {
      return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<T>(x, max);
    }
  }

  [Serializable]
  internal class IdentityRead : FSharpFunc<int, int>
  {
    internal IdentityRead()
    {
    }
    public override int Invoke(int i)
    {
      return i;
    }
  }

  /// <summary>
  /// Increments first and then reads, so the value returned is the updated count.
  /// </summary>
  [Serializable]
  internal class CounterNext : FSharpFunc<Unit, int>
  {
    public FSharpRef<int> count;
    internal CounterNext(FSharpRef<int> count)
    {
      this.count = count;
    }
    public override int Invoke(Unit unit)
    {
      Operators.op_ColonEquals<int>(count, Operators.op_Dereference<int>(count) + 1);
      return Operators.op_Dereference<int>(count);
    }
  }

  /// <summary>
  /// Result of an alignment: the two sequences, the matrix the traceback starts in, and a
  /// predecessor table indexed [src position, dest position] that _compute_script follows backward.
  /// Equality and ordering compare src, dest, lastMatrix and reverse in that order.
  /// </summary>
  [Serializable]
  public sealed class AlignResult<T> : IStructuralEquatable, IStructuralComparable, IComparable
  {
    internal T src;
    internal T dest;
    internal Compress.fromMatrix lastMatrix;
    internal Compress.pred[,] reverse;
    public T Src
    {
      get
      {
        return src;
      }
    }
    public T Dest
    {
      get
      {
        return dest;
      }
    }
    public Compress.fromMatrix LastMatrix
    {
      get
      {
        return lastMatrix;
      }
    }
    public Compress.pred[,] Reverse
    {
      get
      {
        return reverse;
      }
    }
    public AlignResult(T src, T dest, Compress.fromMatrix lastMatrix, Compress.pred[,] reverse)
    {
      this.src = src;
      this.dest = dest;
      this.lastMatrix = lastMatrix;
      this.reverse = reverse;
    }
    public override int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
    public int CompareTo(Compress.AlignResult<T> obj)
    {
      return CompareTo(obj, LanguagePrimitives.GenericComparer);
    }
    public int CompareTo(object obj)
    {
      return CompareTo((Compress.AlignResult<T>)obj);
    }
    /// <summary>
    /// Compares field by field and returns the first non-zero result. The argument is cast
    /// directly, so a value of another type throws InvalidCastException.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      Compress.AlignResult<T> other = (Compress.AlignResult<T>)obj;
      int result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<T>(comp, src, other.src);
      if (result != 0)
      {
        return result;
      }
      result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<T>(comp, dest, other.dest);
      if (result != 0)
      {
        return result;
      }
      result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Compress.fromMatrix>(comp, lastMatrix, other.lastMatrix);
      if (result != 0)
      {
        return result;
      }
      return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Compress.pred[,]>(comp, reverse, other.reverse);
    }
    public int GetHashCode(IEqualityComparer comp)
    {
      int hash = 0;
      // Each step folds the previous hash, shifted left by 6 and right by 2, into the next field's
      // hash; the fields are folded from reverse back to src.
      hash = -1640531527 + (comp.GetHashCode(reverse) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (comp.GetHashCode(lastMatrix) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (comp.GetHashCode(dest) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (comp.GetHashCode(src) + ((hash << 6) + (hash >> 2)));
      return hash;
    }
    public bool Equals(object obj, IEqualityComparer comp)
    {
      Compress.AlignResult<T> other = (Compress.AlignResult<T>)obj;
      return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<T>(comp, src, other.src)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<T>(comp, dest, other.dest)
        && lastMatrix.Equals(other.lastMatrix, comp)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Compress.pred[,]>(comp, reverse, other.reverse);
    }
    public bool Equals(Compress.AlignResult<T> obj)
    {
      return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<T>(src, obj.src)
        && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<T>(dest, obj.dest)
        && lastMatrix.Equals(obj.lastMatrix)
        && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Compress.pred[,]>(reverse, obj.reverse);
    }
    /// <summary>
    /// Returns false for any object that is not an AlignResult&lt;T&gt;, including null; otherwise
    /// it compares all four fields.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (!LanguagePrimitives.IntrinsicFunctions.TypeTestGeneric<Compress.AlignResult<T>>(obj))
      {
        return false;
      }
      return Equals(LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Compress.AlignResult<T>>(obj));
    }
  }

  /// <summary>
  /// One traceback cell: the direction to step and the matrix to continue in after the step.
  /// </summary>
  [Serializable]
  public sealed class pred : IStructuralEquatable, IStructuralComparable, IComparable
  {
    internal Compress.direction step;
    internal Compress.fromMatrix fromCell;
    public Compress.direction Dir
    {
      get
      {
        return step;
      }
    }
    public Compress.fromMatrix From
    {
      get
      {
        return fromCell;
      }
    }
    public pred(Compress.direction dir, Compress.fromMatrix from)
    {
      step = dir;
      fromCell = from;
    }
    public override int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
    public int CompareTo(Compress.pred obj)
    {
      return CompareTo(obj, LanguagePrimitives.GenericComparer);
    }
    public int CompareTo(object obj)
    {
      return CompareTo((Compress.pred)obj);
    }
    /// <summary>
    /// Orders by step first, and by fromCell only when the steps are equal.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      Compress.pred other = (Compress.pred)obj;
      int result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Compress.direction>(comp, step, other.step);
      if (result != 0)
      {
        return result;
      }
      return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Compress.fromMatrix>(comp, fromCell, other.fromCell);
    }
    public int GetHashCode(IEqualityComparer comp)
    {
      int hash = 0;
      hash = -1640531527 + (comp.GetHashCode(fromCell) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (comp.GetHashCode(step) + ((hash << 6) + (hash >> 2)));
      return hash;
    }
    public bool Equals(object obj, IEqualityComparer comp)
    {
      Compress.pred other = (Compress.pred)obj;
      return step.Equals(other.step, comp) && fromCell.Equals(other.fromCell, comp);
    }
    public bool Equals(Compress.pred obj)
    {
      return step.Equals(obj.step) && fromCell.Equals(obj.fromCell);
    }
    public override bool Equals(object obj)
    {
      if (!LanguagePrimitives.IntrinsicFunctions.TypeTestGeneric<Compress.pred>(obj))
      {
        return false;
      }
      return Equals(LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Compress.pred>(obj));
    }
  }

  /// <summary>
  /// Two-case tag type naming the matrix a traceback is in. Match and Mismatch are shared single
  /// instances, but equality compares tags, so a separately constructed instance with the same tag
  /// is still equal.
  /// </summary>
  [Serializable]
  public class fromMatrix : IStructuralEquatable, IStructuralComparable, IComparable
  {
    public int tag;
    public const int tag_Match = 0;
    public const int tag_Mismatch = 1;
    internal static readonly Compress.fromMatrix Match_uniq = new Compress.fromMatrix(tag_Match);
    internal static readonly Compress.fromMatrix Mismatch_uniq = new Compress.fromMatrix(tag_Mismatch);
    public int Tag
    {
      get
      {
        return tag;
      }
    }
    public fromMatrix(int tag)
    {
      this.tag = tag;
    }
    public static Compress.fromMatrix get_uniq_Match()
    {
      return Match_uniq;
    }
    public bool IsMatch()
    {
      return tag == tag_Match;
    }
    public static Compress.fromMatrix Match
    {
      get
      {
        return get_uniq_Match();
      }
    }
    public static Compress.fromMatrix get_uniq_Mismatch()
    {
      return Mismatch_uniq;
    }
    public bool IsMismatch()
    {
      return tag == tag_Mismatch;
    }
    public static Compress.fromMatrix Mismatch
    {
      get
      {
        return get_uniq_Mismatch();
      }
    }
    public override int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
    /// <summary>
    /// Orders by tag, so Match (0) sorts before Mismatch (1); any instance is greater than null.
    /// </summary>
    public int CompareTo(Compress.fromMatrix obj)
    {
      if (obj != null)
      {
        if (tag == obj.tag)
        {
          return 0;
        }
        return tag - obj.tag;
      }
      return 1;
    }
    public int CompareTo(object obj)
    {
      return CompareTo((Compress.fromMatrix)obj);
    }
    public int CompareTo(object obj, IComparer comp)
    {
      return CompareTo((Compress.fromMatrix)obj);
    }
    /// <summary>
    /// The hash is the tag value, 0 or 1.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (tag == tag_Match)
      {
        return 0;
      }
      return 1;
    }
    public bool Equals(object obj, IEqualityComparer comp)
    {
      return Equals((Compress.fromMatrix)obj);
    }
    public bool Equals(Compress.fromMatrix obj)
    {
      if (obj != null)
      {
        return tag == obj.tag;
      }
      return false;
    }
    public override bool Equals(object obj)
    {
      if (!LanguagePrimitives.IntrinsicFunctions.TypeTestGeneric<Compress.fromMatrix>(obj))
      {
        return false;
      }
      return Equals(LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Compress.fromMatrix>(obj));
    }
  }

  /// <summary>
  /// Three-case tag type for a traceback step: Up 0, Left 1, Diag 2. _compute_script treats any tag
  /// other than Left and Diag as Up.
  /// </summary>
  [Serializable]
  public class direction : IStructuralEquatable, IStructuralComparable, IComparable
  {
    public int tag;
    public const int tag_Up = 0;
    public const int tag_Left = 1;
    public const int tag_Diag = 2;
    internal static readonly Compress.direction Up_uniq = new Compress.direction(tag_Up);
    internal static readonly Compress.direction Left_uniq = new Compress.direction(tag_Left);
    internal static readonly Compress.direction Diag_uniq = new Compress.direction(tag_Diag);
    public int Tag
    {
      get
      {
        return tag;
      }
    }
    public direction(int tag)
    {
      this.tag = tag;
    }
    public static Compress.direction get_uniq_Up()
    {
      return Up_uniq;
    }
    public bool IsUp()
    {
      return tag == tag_Up;
    }
    public static Compress.direction Up
    {
      get
      {
        return get_uniq_Up();
      }
    }
    public static Compress.direction get_uniq_Left()
    {
      return Left_uniq;
    }
    public bool IsLeft()
    {
      return tag == tag_Left;
    }
    public static Compress.direction Left
    {
      get
      {
        return get_uniq_Left();
      }
    }
    public static Compress.direction get_uniq_Diag()
    {
      return Diag_uniq;
    }
    public bool IsDiag()
    {
      return tag == tag_Diag;
    }
    public static Compress.direction Diag
    {
      get
      {
        return get_uniq_Diag();
      }
    }
    public override int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
    public int CompareTo(Compress.direction obj)
    {
      if (obj != null)
      {
        if (tag == obj.tag)
        {
          return 0;
        }
        return tag - obj.tag;
      }
      return 1;
    }
    public int CompareTo(object obj)
    {
      return CompareTo((Compress.direction)obj);
    }
    public int CompareTo(object obj, IComparer comp)
    {
      return CompareTo((Compress.direction)obj);
    }
    /// <summary>
    /// The hash equals the tag; an unexpected tag hashes as 0, like Up.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      switch (tag)
      {
        case tag_Left:
          return 1;
        case tag_Diag:
          return 2;
        default:
          return 0;
      }
    }
    public bool Equals(object obj, IEqualityComparer comp)
    {
      return Equals((Compress.direction)obj);
    }
    public bool Equals(Compress.direction obj)
    {
      if (obj != null)
      {
        return tag == obj.tag;
      }
      return false;
    }
    public override bool Equals(object obj)
    {
      if (!LanguagePrimitives.IntrinsicFunctions.TypeTestGeneric<Compress.direction>(obj))
      {
        return false;
      }
      return Equals(LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Compress.direction>(obj));
    }
  }

  /// <summary>
  /// Bundles the reads with their vertex-per-read graph and the edge cost table keyed by edge.
  /// </summary>
  [Serializable]
  public sealed class overlap_graph : IStructuralEquatable, IStructuralComparable, IComparable
  {
    internal byte[][] reads;
    internal QuickGraph.UndirectedGraph<int, QuickGraph.SEdge<int>> graph;
    internal Dictionary<QuickGraph.SEdge<int>, int> costs;
    public byte[][] Reads
    {
      get
      {
        return reads;
      }
    }
    public QuickGraph.UndirectedGraph<int, QuickGraph.SEdge<int>> Graph
    {
      get
      {
        return graph;
      }
    }
    public Dictionary<QuickGraph.SEdge<int>, int> Costs
    {
      get
      {
        return costs;
      }
    }
    public overlap_graph(byte[][] reads, QuickGraph.UndirectedGraph<int, QuickGraph.SEdge<int>> graph, Dictionary<QuickGraph.SEdge<int>, int> costs)
    {
      this.reads = reads;
      this.graph = graph;
      this.costs = costs;
    }
    public override int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
    public int CompareTo(Compress.overlap_graph obj)
    {
      return CompareTo(obj, LanguagePrimitives.GenericComparer);
    }
    public int CompareTo(object obj)
    {
      return CompareTo((Compress.overlap_graph)obj);
    }
    public int CompareTo(object obj, IComparer comp)
    {
      Compress.overlap_graph other = (Compress.overlap_graph)obj;
      int result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<byte[][]>(comp, reads, other.reads);
      if (result != 0)
      {
        return result;
      }
      result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<QuickGraph.UndirectedGraph<int, QuickGraph.SEdge<int>>>(comp, graph, other.graph);
      if (result != 0)
      {
        return result;
      }
      return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Dictionary<QuickGraph.SEdge<int>, int>>(comp, costs, other.costs);
    }
    public int GetHashCode(IEqualityComparer comp)
    {
      int hash = 0;
      hash = -1640531527 + (comp.GetHashCode(costs) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (comp.GetHashCode(graph) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (comp.GetHashCode(reads) + ((hash << 6) + (hash >> 2)));
      return hash;
    }
    /// <summary>
    /// The reads arrays compare element by element under F# generic equality, while the graph and
    /// dictionary fall back to their own Equals.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      Compress.overlap_graph other = (Compress.overlap_graph)obj;
      return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<byte[][]>(comp, reads, other.reads)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<QuickGraph.UndirectedGraph<int, QuickGraph.SEdge<int>>>(comp, graph, other.graph)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Dictionary<QuickGraph.SEdge<int>, int>>(comp, costs, other.costs);
    }
    public bool Equals(Compress.overlap_graph obj)
    {
      return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<byte[][]>(reads, obj.reads)
        && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<QuickGraph.UndirectedGraph<int, QuickGraph.SEdge<int>>>(graph, obj.graph)
        && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Dictionary<QuickGraph.SEdge<int>, int>>(costs, obj.costs);
    }
    public override bool Equals(object obj)
    {
      if (!LanguagePrimitives.IntrinsicFunctions.TypeTestGeneric<Compress.overlap_graph>(obj))
      {
        return false;
      }
      return Equals(LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Compress.overlap_graph>(obj));
    }
  }

  /// <summary>
  /// Holds the root, source and dest sequences and the segment codes, stored as given without
  /// copying or forcing them.
  /// </summary>
  [Serializable]
  public sealed class output_stream : IStructuralEquatable, IStructuralComparable, IComparable
  {
    internal IEnumerable<int> roots;
    internal IEnumerable<int> sources;
    internal IEnumerable<int> dests;
    internal IEnumerable<Compress.segment> codes;
    public IEnumerable<int> Roots
    {
      get
      {
        return roots;
      }
    }
    public IEnumerable<int> Sources
    {
      get
      {
        return sources;
      }
    }
    public IEnumerable<int> Dests
    {
      get
      {
        return dests;
      }
    }
    public IEnumerable<Compress.segment> Codes
    {
      get
      {
        return codes;
      }
    }
    public output_stream(IEnumerable<int> roots, IEnumerable<int> sources, IEnumerable<int> dests, IEnumerable<Compress.segment> codes)
    {
      this.roots = roots;
      this.sources = sources;
      this.dests = dests;
      this.codes = codes;
    }
    public override int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
    public int CompareTo(Compress.output_stream obj)
    {
      return CompareTo(obj, LanguagePrimitives.GenericComparer);
    }
    public int CompareTo(object obj)
    {
      return CompareTo((Compress.output_stream)obj);
    }
    public int CompareTo(object obj, IComparer comp)
    {
      Compress.output_stream other = (Compress.output_stream)obj;
      int result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<IEnumerable<int>>(comp, roots, other.roots);
      if (result != 0)
      {
        return result;
      }
      result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<IEnumerable<int>>(comp, sources, other.sources);
      if (result != 0)
      {
        return result;
      }
      result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<IEnumerable<int>>(comp, dests, other.dests);
      if (result != 0)
      {
        return result;
      }
      return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<IEnumerable<Compress.segment>>(comp, codes, other.codes);
    }
    public int GetHashCode(IEqualityComparer comp)
    {
      int hash = 0;
      hash = -1640531527 + (comp.GetHashCode(codes) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (comp.GetHashCode(dests) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (comp.GetHashCode(sources) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (comp.GetHashCode(roots) + ((hash << 6) + (hash >> 2)));
      return hash;
    }
    public bool Equals(object obj, IEqualityComparer comp)
    {
      Compress.output_stream other = (Compress.output_stream)obj;
      return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<IEnumerable<int>>(comp, roots, other.roots)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<IEnumerable<int>>(comp, sources, other.sources)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<IEnumerable<int>>(comp, dests, other.dests)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<IEnumerable<Compress.segment>>(comp, codes, other.codes);
    }
    public bool Equals(Compress.output_stream obj)
    {
      return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<IEnumerable<int>>(roots, obj.roots)
        && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<IEnumerable<int>>(sources, obj.sources)
        && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<IEnumerable<int>>(dests, obj.dests)
        && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<IEnumerable<Compress.segment>>(codes, obj.codes);
    }
    public override bool Equals(object obj)
    {
      if (!LanguagePrimitives.IntrinsicFunctions.TypeTestGeneric<Compress.output_stream>(obj))
      {
        return false;
      }
      return Equals(LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Compress.output_stream>(obj));
    }
  }

  /// <summary>
  /// One copy run in the same shape as the script triples: source start, destination start and
  /// length. Ordering is by source start, then destination start, then length.
  /// </summary>
  [Serializable]
  public sealed class segment : IStructuralEquatable, IStructuralComparable, IComparable
  {
    internal int srcStart;
    internal int destStart;
    internal int length;
    public int Src_start
    {
      get
      {
        return srcStart;
      }
    }
    public int Dest_start
    {
      get
      {
        return destStart;
      }
    }
    public int Length
    {
      get
      {
        return length;
      }
    }
    public segment(int src_start, int dest_start, int length)
    {
      srcStart = src_start;
      destStart = dest_start;
      this.length = length;
    }
    public override int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
    /// <summary>
    /// Returns -1, 0 or 1 rather than left - right, which would overflow for widely separated
    /// values such as int.MinValue and 1.
    /// </summary>
    private static int CompareInts(int left, int right)
    {
      if (left < right)
      {
        return -1;
      }
      return left > right ? 1 : 0;
    }
    public int CompareTo(Compress.segment obj)
    {
      int result = CompareInts(srcStart, obj.srcStart);
      if (result != 0)
      {
        return result;
      }
      result = CompareInts(destStart, obj.destStart);
      if (result != 0)
      {
        return result;
      }
      return CompareInts(length, obj.length);
    }
    public int CompareTo(object obj)
    {
      return CompareTo((Compress.segment)obj);
    }
    public int CompareTo(object obj, IComparer comp)
    {
      return CompareTo((Compress.segment)obj);
    }
    public int GetHashCode(IEqualityComparer comp)
    {
      int hash = 0;
      hash = -1640531527 + (comp.GetHashCode(length) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (comp.GetHashCode(destStart) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (comp.GetHashCode(srcStart) + ((hash << 6) + (hash >> 2)));
      return hash;
    }
    /// <summary>
    /// Ignores the comparer and casts directly, so an argument of another type throws.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      return Equals((Compress.segment)obj);
    }
    public bool Equals(Compress.segment obj)
    {
      return srcStart == obj.srcStart && destStart == obj.destStart && length == obj.length;
    }
    public override bool Equals(object obj)
    {
      if (!LanguagePrimitives.IntrinsicFunctions.TypeTestGeneric<Compress.segment>(obj))
      {
        return false;
      }
      return Equals(LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Compress.segment>(obj));
    }
  }
}
