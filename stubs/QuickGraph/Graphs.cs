// Stand-in for the QuickGraph library, which NuGet does not serve: the graph, vertex and edge
// types this project calls, each handing on to the served QuikGraph package.
namespace QuickGraph
{
    /// <summary>Directed graph that also keeps each vertex's incoming edges (QuikGraph's).</summary>
    public class BidirectionalGraph<TVertex, TEdge> : QuikGraph.BidirectionalGraph<TVertex, TEdge>
        where TEdge : QuikGraph.IEdge<TVertex>
    {
    }

    /// <summary>Vertex that carries the id it was given in the graph file.</summary>
    public abstract class IdentifiableVertex
    {
        protected IdentifiableVertex(string id)
        {
            ID = id;
        }

        public string ID { get; }
    }

    /// <summary>Edge that carries the id it was given in the graph file.</summary>
    public class IdentifiableEdge<TVertex> : QuikGraph.Edge<TVertex>
    {
        public IdentifiableEdge(TVertex source, TVertex target, string id)
            : base(source, target)
        {
            ID = id;
        }

        public string ID { get; }
    }
}
