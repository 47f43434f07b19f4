/*
 * Loads the GraphML file graph.xml into a bidirectional graph of custom vertices and id-carrying
 * edges. The using blocks keep the file stream and XML reader open only while the graph is filled.
 * Factory delegates turn each GraphML id into a vertex or edge.
 */
using QuickGraph;
using QuickGraph.Serialization;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace GraphML
{
    class Program
    {

        /// <summary>
        /// The id is passed to the base type, and the attributed properties carry each node's extra
        /// values.
        /// </summary>
        internal class Vertex : IdentifiableVertex
        {
            internal Vertex(string id)
            : base(id)
            {
            }

            private string _name; //名前

            [XmlAttribute("name")]
            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }

            /// <summary>
            /// The flag is kept as a string, so its text is not parsed as a boolean.
            /// </summary>
            private string _isSpecial; //特別なノードかどうか

            [XmlAttribute("isSpecial")]
            public string IsSpecial
            {
                get { return _isSpecial; }
                set { _isSpecial = value; }
            }

            private string _isSuperSpecial; //超特別なノードかどうか

            [XmlAttribute("isSuperSpecial")]
            public string IsSuperSpecial
            {
                get { return _isSuperSpecial; }
                set { _isSuperSpecial = value; }
            }
        }

        static void Main(string[] args)
        {
            var result = new BidirectionalGraph<Vertex, IdentifiableEdge<Vertex>>();

            // FileMode.Open throws if graph.xml does not exist, and the relative path resolves
            // against the current working directory.
            using (var stream = File.Open("graph.xml",FileMode.Open))
            using (var reader = XmlReader.Create(stream))
            {
                // The edge factory receives the source and target vertices along with the edge's
                // GraphML id.
                result.DeserializeFromGraphML(
                  reader,
                  id => new Vertex(id),
                  (source, target, id) => new IdentifiableEdge<Vertex>(source, target, id));

            }


        }
    }
}
