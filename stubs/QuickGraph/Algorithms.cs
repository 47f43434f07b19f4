// Stand-in for QuickGraph's algorithms, which NuGet does not serve: the spanning tree, the
// undirected depth-first search and its predecessor recorder this project calls, each handing on
// to the served QuikGraph package. QuikGraph's search and observer are sealed, so they are wrapped.
using System;
using System.Collections.Generic;

namespace QuickGraph.Algorithms
{
    public static class AlgorithmExtensions
    {
        /// <summary>
        /// Edges of a minimum spanning forest by Kruskal's algorithm: one tree for each connected
        /// component.
        /// </summary>
        public static IEnumerable<TEdge> MinimumSpanningTreeKruskal<TVertex, TEdge>(
            this QuikGraph.IUndirectedGraph<TVertex, TEdge> graph, Func<TEdge, double> edgeWeights)
            where TEdge : QuikGraph.IEdge<TVertex>
        {
            return QuikGraph.Algorithms.AlgorithmExtensions.MinimumSpanningTreeKruskal(graph, edgeWeights);
        }
    }
}

namespace QuickGraph.Algorithms.Search
{
    /// <summary>Depth-first search of the component that holds the root vertex.</summary>
    public class UndirectedDepthFirstSearchAlgorithm<TVertex, TEdge>
        where TEdge : QuikGraph.IEdge<TVertex>
    {
        internal readonly QuikGraph.Algorithms.Search.UndirectedDepthFirstSearchAlgorithm<TVertex, TEdge> Search;

        public UndirectedDepthFirstSearchAlgorithm(QuikGraph.IUndirectedGraph<TVertex, TEdge> graph)
        {
            Search = new QuikGraph.Algorithms.Search.UndirectedDepthFirstSearchAlgorithm<TVertex, TEdge>(graph);
            Search.ProcessAllComponents = false;
        }

        public void Compute(TVertex root)
        {
            Search.Compute(root);
        }
    }
}

namespace QuickGraph.Algorithms.Observers
{
    /// <summary>Records, for each vertex a search reaches, the tree edge it was reached by.</summary>
    public class UndirectedVertexPredecessorRecorderObserver<TVertex, TEdge>
        where TEdge : QuikGraph.IEdge<TVertex>
    {
        private readonly QuikGraph.Algorithms.Observers.UndirectedVertexPredecessorRecorderObserver<TVertex, TEdge> recorder =
            new QuikGraph.Algorithms.Observers.UndirectedVertexPredecessorRecorderObserver<TVertex, TEdge>();

        public IDictionary<TVertex, TEdge> VertexPredecessors
        {
            get { return recorder.VerticesPredecessors; }
        }

        public IDisposable Attach(Search.UndirectedDepthFirstSearchAlgorithm<TVertex, TEdge> algorithm)
        {
            return recorder.Attach(algorithm.Search);
        }
    }
}
