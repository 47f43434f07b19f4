/*
 * Starts the program by running the compression test once.
 */
namespace App {
  static class Program {
    static void Main() {
      Compression.CompressionTestRunner.RunCompressionTest();
    }
  }
}
