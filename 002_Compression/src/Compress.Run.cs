using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

public static partial class Compress
{
  /// <summary>
  /// The whole run on reads.fa in the working directory: the overlap graph of the reads, its
  /// spanning tree of highest-cost edges, the roots and the copy scripts of the other reads, then
  /// roots.bin and the seven streams of unzip_data_stream, each in its own .bin file.
  /// </summary>
  public static void test()
  {
    byte[][] reads = read_seqs("reads.fa");
    int num_reads = reads.Length;
    Tuple<IEnumerable<Indexer.Pair[]>, Dictionary<int, List<Indexer.Seed>>> chains_index = Indexer.MEM_filter(reads);
    Compress.overlap_graph overlaps = build_graph(reads, chains_index.Item1);
    // Kruskal's algorithm gives one tree for each component of the graph.
    IEnumerable<QuickGraph.SEdge<int>> mst_edges = QuickGraph.Algorithms.AlgorithmExtensions.MinimumSpanningTreeKruskal(overlaps.Graph, new Compress.NegatedCost(overlaps.Costs).Invoke);
    QuickGraph.UndirectedGraph<int, QuickGraph.SEdge<int>> mst = create_vertices(reads);
    foreach (QuickGraph.SEdge<int> edge in mst_edges)
    {
      mst.AddEdge(edge);
    }
    Tuple<HashSet<int>, Dictionary<int, QuickGraph.SEdge<int>>> roots_and_encoded = filter_roots(num_reads, overlaps.Costs, new Compress.MstEdgeSeq(mst, num_reads, new HashSet<int>()));
    Tuple<HashSet<int>, IEnumerable<Tuple<int, int, Tuple<int, int, int>[]>>> roots_codes = encode(reads, chains_index.Item2, roots_and_encoded.Item1, roots_and_encoded.Item2);
    Tuple<Dictionary<int, int>, Tuple<IEnumerable<byte[]>, IEnumerable<Tuple<int, int, Tuple<int, int, int>[], byte[]>>>> placements_seqs = generate_code_seqs(reads, roots_codes.Item1, roots_codes.Item2);
    using (FileStream roots_file = File.Create("roots.bin"))
    {
      FSharpFunc<byte, Unit> write_letter = new Compress.ByteFileWriter(roots_file);
      foreach (byte[] root in placements_seqs.Item2.Item1)
      {
        ArrayModule.Iterate<byte>(write_letter, root);
      }
    }
    Tuple<List<byte>, List<byte>, List<byte>, List<byte>, List<byte>, List<byte>, List<byte>> streams = unzip_data_stream(placements_seqs.Item2.Item2);
    string[] names = { "src_loc", "lengths", "edits_src", "edits_dest", "edits_len", "script_length", "not_encoded" };
    List<byte>[] lists = { streams.Item1, streams.Item2, streams.Item3, streams.Item4, streams.Item5, streams.Item6, streams.Item7 };
    for (int i = 0; i < names.Length; i++)
    {
      File.WriteAllBytes(names[i] + ".bin", lists[i].ToArray());
    }
    // The placements are complete only now that the codes have been enumerated.
    reorder(reads, placements_seqs.Item1);
    Console.WriteLine("{0} reads: {1} roots, {2} encoded", num_reads, roots_and_encoded.Item1.Count, roots_and_encoded.Item2.Count);
    Console.WriteLine("roots.bin: {0} bytes", new FileInfo("roots.bin").Length);
    for (int i = 0; i < names.Length; i++)
    {
      Console.WriteLine("{0}.bin: {1} bytes", names[i], lists[i].Count);
    }
  }

  internal partial class GraphEdgeBuilder
  {
    /// <summary>
    /// Adds an edge from read i to each neighbour, with the neighbour's chain score as its cost.
    /// </summary>
    public override Unit Invoke(int i, Indexer.Pair[] neighbors)
    {
      foreach (Indexer.Pair neighbor in neighbors)
      {
        QuickGraph.SEdge<int> edge = new QuickGraph.SEdge<int>(i, neighbor.x);
        graph.AddEdge(edge);
        edgeCost[edge] = neighbor.y;
      }
      return null;
    }
  }

  internal partial class SegmentArrayAppender
  {
    /// <summary>
    /// Appends one code to the streams: its source placement, destination length, every script
    /// entry's src, dest and length, and the script's entry count, each as its 4 bytes; and the
    /// bases that no entry covers, as they are.
    /// </summary>
    public override Unit Invoke(int i, Tuple<int, int, Tuple<int, int, int>[], byte[]> code)
    {
      src_loc_array.AddRange(BitConverter.GetBytes(code.Item1));
      lengths_array.AddRange(BitConverter.GetBytes(code.Item2));
      foreach (Tuple<int, int, int> entry in code.Item3)
      {
        edits_src_array.AddRange(BitConverter.GetBytes(entry.Item1));
        edits_dest_array.AddRange(BitConverter.GetBytes(entry.Item2));
        edits_len_array.AddRange(BitConverter.GetBytes(entry.Item3));
      }
      script_length_array.AddRange(BitConverter.GetBytes(code.Item3.Length));
      not_encoded_array.AddRange(code.Item4);
      return null;
    }
  }
}
