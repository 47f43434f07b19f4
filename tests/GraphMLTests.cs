/*
 * Runs the GraphML program's entry point by reflection in a WorkingDirectory scope, first without
 * graph.xml and then with a small GraphML file.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace Tests
{
    public class GraphMLTests
    {
        private static void RunMain()
        {
            MethodInfo main = Assembly.Load("GraphML").EntryPoint;
            try
            {
                main.Invoke(null, new object[] { new string[0] });
            }
            catch (TargetInvocationException e)
            {
                // Rethrowing the inner exception lets Assert.Throws see the program's own
                // FileNotFoundException rather than the reflection wrapper.
                throw e.InnerException;
            }
        }

        [Fact]
        public void MainLoadsGraphXmlFromTheWorkingDirectoryAndThrowsWithoutIt()
        {
            using (new WorkingDirectory())
            {
                Assert.Throws<FileNotFoundException>(RunMain);
                // The edge names node b before b appears; DeserializeFromGraphML adds every node
                // before any edge, so such a file still loads.
                File.WriteAllText("graph.xml",
                    "<graphml xmlns=\"http://graphml.graphdrawing.org/xmlns\">" +
                    "<key id=\"k\" for=\"node\" attr.name=\"name\"/><key id=\"s\" for=\"node\" attr.name=\"isSpecial\"/>" +
                    "<graph edgedefault=\"directed\"><node id=\"a\"><data key=\"k\">A</data><data key=\"s\">yes</data></node>" +
                    "<edge id=\"e\" source=\"a\" target=\"b\"/><node id=\"b\"/></graph></graphml>");
                RunMain();
            }
        }
    }
}
