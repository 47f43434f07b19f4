// Stand-in for the QuickGraph library, which NuGet does not serve: the graph, vertex and edge
// types this project calls, each handing on to the served QuikGraph package.
namespace QuickGraph
{
    /// <summary>Directed graph that also keeps each vertex's incoming edges (QuikGraph's).</summary>
    public class BidirectionalGraph<TVertex, TEdge> : QuikGraph.BidirectionalGraph<TVertex, TEdge>
        where TEdge : QuikGraph.IEdge<TVertex>
    {
    }

    /// <summary>Undirected graph (QuikGraph's).</summary>
    public class UndirectedGraph<TVertex, TEdge> : QuikGraph.UndirectedGraph<TVertex, TEdge>
        where TEdge : QuikGraph.IEdge<TVertex>
    {
        public UndirectedGraph(bool allowParallelEdges)
            : base(allowParallelEdges)
        {
        }
    }

    /// <summary>Edge held as a value, so two edges with the same ends are equal as dictionary keys.</summary>
    public struct SEdge<TVertex> : QuikGraph.IEdge<TVertex>
    {
        public SEdge(TVertex source, TVertex target)
        {
            Source = source;
            Target = target;
        }

        public TVertex Source { get; }

        public TVertex Target { get; }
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
