/*
 * End-to-end tests of the compression run, each inside a WorkingDirectory scope with its own
 * reads.fa. The first parses the summary line from captured console output and checks the root and
 * stream files against each other and against the reads. The second expects a letter other than A,
 * C, G or T to stop the run.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using App.Compression;
using Xunit;

namespace Tests
{
    public class CompressionRunTests
    {
        /// <summary>
        /// These are the names Compress.test gives its .bin files, in the same order.
        /// </summary>
        private static readonly string[] Streams = { "src_loc", "lengths", "edits_src", "edits_dest", "edits_len", "script_length", "not_encoded" };

        /// <summary>Reads of 50 to 90 bases cut from one random sequence, as 0..3 base codes.</summary>
        private static byte[][] OverlappingReads(int count, int seed)
        {
            byte[] genome = IndexerTests.Bases(500, seed);
            var random = new Random(seed);
            return Enumerable.Range(0, count).Select(i =>
            {
                // Next's upper bound is exclusive, so lengths run from 50 to 90; the start leaves
                // room for the whole read in the 500-base genome.
                int length = random.Next(50, 91);
                return genome.Skip(random.Next(genome.Length - length)).Take(length).ToArray();
            }).ToArray();
        }

        /// <summary>Each read under its header line, with an empty line between records.</summary>
        private static void WriteFasta(params string[] reads)
        {
            File.WriteAllLines("reads.fa", reads.SelectMany((read, i) => new[] { ">read" + i, read, "" }));
        }

        private static int[] Ints(string name)
        {
            byte[] bytes = File.ReadAllBytes(name + ".bin");
            // The streams hold 4-byte BitConverter values, so they read back the same way; a
            // trailing partial value would be dropped.
            return Enumerable.Range(0, bytes.Length / 4).Select(i => BitConverter.ToInt32(bytes, 4 * i)).ToArray();
        }

        [Fact]
        public void RunWritesTheRootsAndTheStreamsForEveryRead()
        {
            byte[][] reads = OverlappingReads(25, 1);
            using (new WorkingDirectory())
            {
                // Bases 0..3 become A, T, C, G. The roots.bin checks compare raw bytes with these
                // reads, so they hold only if the run maps the letters back to the same codes.
                WriteFasta(reads.Select(read => new string(read.Select(b => "ATCG"[b]).ToArray())).ToArray());
                var output = new StringWriter();
                TextWriter console = Console.Out;
                Console.SetOut(output);
                try
                {
                    CompressionTestRunner.RunCompressionTest();
                }
                finally
                {
                    // Restored in finally, so a failing run does not leave later output captured.
                    Console.SetOut(console);
                }

                Match counts = Regex.Match(output.ToString(), @"(\d+) reads: (\d+) roots, (\d+) encoded");
                int roots = int.Parse(counts.Groups[2].Value);
                int encoded = int.Parse(counts.Groups[3].Value);
                Assert.Equal(reads.Length, roots + encoded);
                Assert.All(Streams, name => Assert.True(File.Exists(name + ".bin")));

                // roots.bin is exactly the bases of the root reads, one after another.
                byte[] rootBases = File.ReadAllBytes("roots.bin");
                int position = 0, found = 0;
                while (position < rootBases.Length)
                {
                    // At each offset, the longest read whose bases stand there is taken as the
                    // next root; if none matches, Last throws and the test fails.
                    byte[] root = reads.Where(read => rootBases.Skip(position).Take(read.Length).SequenceEqual(read)).OrderBy(read => read.Length).Last();
                    position += root.Length;
                    found++;
                }
                Assert.Equal(roots, found);

                // Each encoded read has its length, script and uncovered bases in the streams.
                int[] lengths = Ints("lengths");
                Assert.Equal(encoded, lengths.Length);
                Assert.Equal(encoded, Ints("src_loc").Length);
                Assert.Equal(Ints("edits_len").Length, Ints("script_length").Sum());
                // Every base is either in roots.bin or counted in an encoded read's length.
                Assert.Equal(reads.Sum(read => read.Length), rootBases.Length + lengths.Sum());
                // Each encoded read's bases are covered by a script run or stored in not_encoded.
                Assert.Equal(lengths.Sum(), Ints("edits_len").Sum() + File.ReadAllBytes("not_encoded.bin").Length);
            }
        }

        [Fact]
        public void RunFailsOnALetterOtherThanACGT()
        {
            using (new WorkingDirectory())
            {
                WriteFasta("ACGTACGTACGTACGTAC", "ACGTNCGTACGTACGTAC");
                Exception error = Assert.Throws<Exception>(() => CompressionTestRunner.RunCompressionTest());
                Assert.Equal("Unknown letter in fasta string", error.Message);
            }
        }
    }
}
