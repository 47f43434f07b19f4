/*
 * Gives a static entry point that only forwards to Compress.test with no arguments.
 */
using QuickGraph;
using Microsoft.FSharp.Core;


namespace App.Compression {
    static class CompressionTestRunner {
        public static void RunCompressionTest() {
             Compress.test();
            }
        }
    }
