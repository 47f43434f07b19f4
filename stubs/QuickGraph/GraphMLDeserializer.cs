// Stand-in for QuickGraph's GraphML reader, which NuGet does not serve: reads a GraphML document
// into any mutable QuikGraph graph through the caller's vertex and edge factories.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace QuickGraph.Serialization
{
    public static class GraphMLExtensions
    {
        /// <summary>
        /// Adds every &lt;node&gt; of the document as a vertex made from its id, with each public
        /// property marked [XmlAttribute("x")] set to the text of the node's &lt;data&gt; whose
        /// &lt;key&gt; declares attr.name="x"; then adds every &lt;edge&gt; between its source and
        /// target vertices.
        /// </summary>
        public static void DeserializeFromGraphML<TVertex, TEdge>(
            this QuikGraph.IMutableVertexAndEdgeListGraph<TVertex, TEdge> graph,
            XmlReader reader,
            Func<string, TVertex> vertexFactory,
            Func<TVertex, TVertex, string, TEdge> edgeFactory)
            where TEdge : QuikGraph.IEdge<TVertex>
        {
            XElement root = XDocument.Load(reader).Root;
            var attributeNames = new Dictionary<string, string>();
            foreach (XElement key in Elements(root.Elements(), "key"))
                attributeNames[(string)key.Attribute("id")] = (string)key.Attribute("attr.name");

            var vertices = new Dictionary<string, TVertex>();
            foreach (XElement node in Elements(root.Descendants(), "node"))
            {
                string id = (string)node.Attribute("id");
                TVertex vertex = vertexFactory(id);
                foreach (XElement data in Elements(node.Elements(), "data"))
                {
                    string name = attributeNames[(string)data.Attribute("key")];
                    PropertyInfo property = vertex.GetType().GetProperties()
                        .FirstOrDefault(p => p.GetCustomAttribute<XmlAttributeAttribute>()?.AttributeName == name);
                    if (property != null)
                        property.SetValue(vertex, data.Value);
                }
                vertices.Add(id, vertex);
                graph.AddVertex(vertex);
            }

            foreach (XElement edge in Elements(root.Descendants(), "edge"))
            {
                TVertex source = vertices[(string)edge.Attribute("source")];
                TVertex target = vertices[(string)edge.Attribute("target")];
                graph.AddEdge(edgeFactory(source, target, (string)edge.Attribute("id")));
            }
        }

        // GraphML elements are matched by local name, so a document with or without the GraphML
        // namespace reads the same.
        private static IEnumerable<XElement> Elements(IEnumerable<XElement> elements, string localName)
        {
            return elements.Where(e => e.Name.LocalName == localName);
        }
    }
}
