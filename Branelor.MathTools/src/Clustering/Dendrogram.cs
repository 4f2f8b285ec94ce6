using MathNet.Numerics.Distributions;
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.Linq;
using static Branelor.MathTools.Clustering.HierarchicalClustering;
// ReSharper disable SuggestVarOrType_SimpleTypes

namespace Branelor.MathTools.Clustering
{
    /// <summary>
    /// A dendogram is a structure that contains a sequence of mergers.
    /// The leafs of the dendogram are numbered from 0 to n-1,
    /// all other are numbered from n to (2n)-2
    /// by increasing the number of the two merged subsets.
    /// </summary>
    public class Dendrogram
    {
        /// <summary>
        /// Comparer used during sorting the content of a height-sorted list:
        /// It adds duplicate values.
        /// </summary>
        private class DuplicateKeyComparer<TKey> : IComparer<TKey> where TKey : IComparable
        {
            public int Compare(TKey x, TKey y)
            {
                int result = x.CompareTo(y);

                return result == 0 ? 1 : result; // Handle equality as being greater
            }
        }

        /// <summary>
        /// This is a list of all subclusterings entries. 
        /// </summary>
        private List<DendrogramEntry> dendrogram;

        /// <summary>
        /// Maps from internal node ids to their containing leafs.
        /// </summary>
        private Dictionary<int, List<int>> mapInternalNodesToLeafs;

        /// <summary>
        /// Number of leafs.
        /// </summary>
        private int countLeafs;

        /// <summary>
        /// Number of internal nodes.
        /// </summary>
        private int countNodes;

        /// <summary>
        /// Gets the count of leafs.
        /// </summary>
        /// <value>
        /// The count of leafs.
        /// </value>
        public int CountOfLeafs => countLeafs;

        /// <summary>
        /// Gets the count of nodes.
        /// </summary>
        /// <value>
        /// The count of nodes.
        /// </value>
        public int CountOfNodes => countNodes;

        /// <summary>
        /// Gets the identifier of root node.
        /// </summary>
        /// <value>
        /// The root node.
        /// </value>
        public int RootNode => countNodes - 1;

        /// <summary>
        /// Gets the agglomeration method used for constructing this dendogram.
        /// </summary>
        /// <value>
        /// The method.
        /// </value>
        public AgglomerativeMethods Method { get; }

        /// <summary>
        /// Gets the <see cref="DendrogramEntry"/> at the specified index.
        /// </summary>
        /// <value>
        /// The current dendrogram entry.
        /// </value>
        public DendrogramEntry this[int i] => dendrogram[i];
        
        /// <summary>
        /// Gets the enumerator for all dendogram entries beginning at the root node.
        /// </summary>
        /// <value>
        /// The dendogram entry enumerator.
        /// </value>
        public IEnumerable<(int mergeNode, int firstNode, int secondNode)> NextSplit
        {
            get
            {
                var currentClusterNodes = new SortedList<double, int>(new DuplicateKeyComparer<double>())
                                              { { dendrogram[dendrogram.Count - 1].Distance, dendrogram[dendrogram.Count - 1].NodeID } }; // root node
                while (countLeafs <= currentClusterNodes.Values[currentClusterNodes.Count - 1])
                {
                    var currentParentNode = currentClusterNodes.Values[currentClusterNodes.Count - 1];
                    currentClusterNodes.RemoveAt(currentClusterNodes.Count - 1);
                    var currentParentValue = dendrogram[currentParentNode - countLeafs];
                    currentClusterNodes.Add(HeightOfNode(currentParentValue.ContainedFirstNode), currentParentValue.ContainedFirstNode);
                    currentClusterNodes.Add(HeightOfNode(currentParentValue.ContainedSecondNode), currentParentValue.ContainedSecondNode);
                    yield return (currentParentNode, currentParentValue.ContainedFirstNode, currentParentValue.ContainedSecondNode);
                }
            }
        }


        /// <summary>
        /// Tests if the given node is an internal node.
        /// </summary>
        /// <param name="node">The node ID.</param>
        /// <returns>True if it is an internal, false otherwise.</returns>
        public bool IsInternalNode(int node)
        {
            return countLeafs <= node && node < countNodes;
        }

        /// <summary>
        /// Determines whether the given node is a leaf.
        /// </summary>
        /// <param name="node">The node ID.</param>
        /// <returns>True if it is a leaf, false otherwise.</returns>
        public bool IsLeaf(int node)
        {
            return 0 <= node && node < countLeafs;
        }

        /// <summary>
        /// (Agglomeration) distance of the given node. Leafs have no distance = -1.
        /// </summary>
        /// <param name="nodeId">The node ID.</param>
        /// <returns>Height of subtree at the given node.</returns>
        public double HeightOfNode(int nodeId)
        {
            return nodeId < countLeafs ? -1.0d : dendrogram[nodeId - countLeafs].Distance;
        }

        /// <summary>
        /// Gets the maximal value of all heights of this tree.
        /// </summary>
        /// <value>
        /// The maximal height.
        /// </value>
        public double MaximalHeight => dendrogram[dendrogram.Count - 1].Distance;

        /// <summary>
        /// Creates a new dendogram. 
        /// </summary>
        /// <param name="method">The agglomeration method.</param>
        /// <param name="dissMatrix">The dissimilary matrix.</param>
        public Dendrogram(AgglomerativeMethods method, Matrix<double> dissMatrix)
        {
            Method = method;
            dendrogram = NNChainLinkage(method, dissMatrix);
            countLeafs = dissMatrix.RowCount;
            countNodes = countLeafs + dendrogram.Count;
            mapInternalNodesToLeafs = CreateLeafSetsOfInternalNodes(dendrogram, countLeafs);
        }

        /// <summary>
        /// Creates for a given dendrogram a dictionary that maps from internal node 
        /// identifiers to their leaf containing subsets.
        /// </summary>
        /// <param name="dendrogram">The given dendrogram.</param>
        /// <param name="countLeafs">The count leafs.</param>
        /// <returns>New dictionary that maps from internal nodes to their containing set of leafs.</returns>
        private static Dictionary<int, List<int>> CreateLeafSetsOfInternalNodes(List<DendrogramEntry> dendrogram,
                                                                                int countLeafs)
        {
            var result = new Dictionary<int, List<int>>();
            foreach (var item in dendrogram)
            {
                var newSublist = new List<int>();
                if (item.ContainedFirstNode < countLeafs)
                {
                    newSublist.Add(item.ContainedFirstNode);
                }
                else
                {
                    newSublist.AddRange(result[item.ContainedFirstNode]); // precondition WELL-orderedness!!!
                }

                if (item.ContainedSecondNode < countLeafs)
                {
                    newSublist.Add(item.ContainedSecondNode);
                }
                else
                {
                    newSublist.AddRange(result[item.ContainedSecondNode]); // precondition WELL-orderedness!!!
                }

                newSublist.Sort();
                result[item.NodeID] = newSublist;
            }
            return result;
        }

        /// <summary>
        /// Retrieves the set of leaf identifiers. This can be used to obtain labels from a label set.
        /// </summary>
        /// <param name="nodeId">The node ID.</param>
        /// <returns>Set of leaf identifiers stored in the considered subtree.</returns>
        public List<int> GetContainedLeafs(int nodeId)
        {
            var result = new List<int>();
            if (nodeId < countLeafs)
            {
                result.Add(nodeId);
            }
            else
            {
                result.AddRange(mapInternalNodesToLeafs[nodeId]);
            }
            return result;
        }

        /// <summary>
        /// Retrieve a clustering decomposition for a given number of clusters.
        /// </summary>
        /// <param name="count">The expected number of clusters.</param>
        /// <returns>Leaf identifiers of each resulting cluster.</returns>
        public List<List<int>> GetClustering(int count)
        {
            if (count <= 0 || countLeafs < count)
            {
                throw new ArgumentOutOfRangeException(
                    $"Given number of cluster is outside the valid range of <1,{countLeafs}>!");
            }

            var currentClusterNodes = new SortedList<double, int>(new DuplicateKeyComparer<double>())
                                          { { dendrogram[dendrogram.Count - 1].Distance, dendrogram[dendrogram.Count - 1].NodeID } }; // root node
            while (currentClusterNodes.Count < count)
            {
                var currentParentNode = currentClusterNodes.Values[currentClusterNodes.Count - 1];
                currentClusterNodes.RemoveAt(currentClusterNodes.Count - 1);
                var currentParentValue = dendrogram[currentParentNode - countLeafs];
                currentClusterNodes.Add(HeightOfNode(currentParentValue.ContainedFirstNode), currentParentValue.ContainedFirstNode);
                currentClusterNodes.Add(HeightOfNode(currentParentValue.ContainedSecondNode), currentParentValue.ContainedSecondNode);
            }

            var result = currentClusterNodes.Values.Select(GetContainedLeafs).ToList();

            return result;
        }

        /// <summary>
        /// Cuts off the resulting tree at a given height level.
        /// </summary>
        /// <param name="height">Height to cut at.</param>
        /// <returns>Leaf identifiers of each resulting cluster.</returns>
        public List<List<int>> CutTreeAtHeight(double height)
        {
            var result = new List<int>();
            for (int i = dendrogram.Count - 1; i >= 0; i--)
            {
                if (height < dendrogram[i].Distance) // Continue searching for tree roots
                {
                    if (HeightOfNode(dendrogram[i].ContainedFirstNode) <= height)
                    {
                        result.Add(dendrogram[i].ContainedFirstNode);
                    }
                    if (HeightOfNode(dendrogram[i].ContainedSecondNode) <= height)
                    {
                        result.Add(dendrogram[i].ContainedSecondNode);
                    }
                }
                else
                {
                    if (i == dendrogram.Count - 1) // Only root node
                    {
                        result.Add(dendrogram[i].NodeID);
                    }
                    break;
                }
            }

            var clusters = result.Select(GetContainedLeafs).ToList();

            return clusters;
        }
    }
}
