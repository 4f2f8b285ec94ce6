/*
 * Builds agglomerative dendrograms from a symmetric dissimilarity matrix with the
 * nearest-neighbor-chain method and compares dendrograms. DissimilarityMatrix keeps only the upper
 * triangle of distances between active nodes. Each merge adds a node whose distances to the rest
 * come from the Lance–Williams update in DistanceUpdateFormula. NNChainCore records merges in the
 * order the chain finds reciprocal nearest neighbors; NNChainLinkage sorts them by height and
 * renumbers merged nodes to count up from the leaf count. The comparison methods first rewrite
 * each merge as the sorted set of leaves it contains, then compare step by step or as a set of
 * clusters with heights.
 */
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Branelor.MathTools.Clustering
{
	/// <summary>
	/// One merge step: NodeID is the new node, the two contained nodes are its children (leaf
	/// indices or earlier NodeIDs), and Distance is the height at which they were joined.
	/// </summary>
	public struct DendrogramEntry
	{
		public int NodeID;
		public int ContainedFirstNode;
		public int ContainedSecondNode;
		public double Distance;

		public override string ToString()
		{
			return string.Format("{0}: ({1},{2}) -> {3}", this.NodeID, this.ContainedFirstNode, this.ContainedSecondNode, this.Distance);
		}

		public DendrogramEntry(int id, int firstNode, int secondNode, double dist)
		{
			this.NodeID = id;
			this.ContainedFirstNode = firstNode;
			this.ContainedSecondNode = secondNode;
			this.Distance = dist;
		}
	}

	/// <summary>
	/// Two entries are equal when their IDs match, their children match in either order and their
	/// distances differ by at most epsilon.
	/// </summary>
	public class DendrogramEntryComparer : IEqualityComparer<DendrogramEntry>
	{
		private double epsilon;

		public DendrogramEntryComparer(double eps = 0.0001)
		{
			this.epsilon = eps;
		}

		#region IEqualityComparer<DendrogramEntry> Member

		public bool Equals(DendrogramEntry x, DendrogramEntry y)
		{
			bool nodeIDEquals = x.NodeID == y.NodeID;
			bool containedNodesEquals =
				x.ContainedFirstNode == y.ContainedFirstNode && x.ContainedSecondNode == y.ContainedSecondNode
				|| x.ContainedFirstNode == y.ContainedSecondNode && x.ContainedSecondNode == y.ContainedFirstNode;
			bool distEquals = Math.Abs(x.Distance - y.Distance) <= this.epsilon;

			return nodeIDEquals && containedNodesEquals && distEquals;
		}

		public int GetHashCode(DendrogramEntry obj)
		{
			// XOR ignores child order, matching Equals; Distance is left out because a
			// tolerance-based comparison cannot be hashed exactly.
			return obj.NodeID ^ obj.ContainedFirstNode ^ obj.ContainedSecondNode;
		}

		#endregion
	}

	public class HierarchicalClustering : IMultiDimClustering
	{
		#region Properties

		public bool EstimatesClusterNumber { get; }

		public void SetClusterNumber(int clusterNumber)
		{
			throw new NotImplementedException();
		}

		#endregion

		#region Public Methods

		#region Static Methods

		/// <summary>
		/// A dendrogram node described by the leaves under it instead of by its NodeID, so
		/// dendrograms with different internal numbering can be compared.
		/// </summary>
		public struct LeafeLabelNodeEntry
		{
			public int[] ContainedNodes;
			public double Distance;

			public LeafeLabelNodeEntry(int[] nodes, double dist)
			{
				this.ContainedNodes = nodes;
				this.Distance = dist;
			}

			public override string ToString()
			{
				string r = "[" + this.ContainedNodes.Aggregate("", (string s, int i) => s + string.Format("{0} ", i)) + "]:" + this.Distance.ToString() + "]";
				return r;
			}
		}

		public class LeafeLabelNodeEntryComparer : IEqualityComparer<LeafeLabelNodeEntry>
		{
			private double epsilon;

			public LeafeLabelNodeEntryComparer(double eps = 0.0001)
			{
				this.epsilon = eps;
			}

			#region IEqualityComparer<LeafeLabelNodeEntry> Member

			public bool Equals(LeafeLabelNodeEntry x, LeafeLabelNodeEntry y)
			{
				// Compares leaf sets, so order and repeats do not matter; GetHashCode XORs the
				// distinct leaves to stay consistent with this.
				HashSet<int> xCand = new HashSet<int>(x.ContainedNodes);
				bool containedNodesEquals = xCand.SetEquals(y.ContainedNodes);
				bool distEquals = Math.Abs(x.Distance - y.Distance) <= this.epsilon;

				return containedNodesEquals && distEquals;
			}

			public int GetHashCode(LeafeLabelNodeEntry obj)
			{
				return obj.ContainedNodes.Distinct().Aggregate(0, (h, n) => h ^ n.GetHashCode());
			}

			#endregion
		}

		/// <summary>
		/// Compares two dendrograms merge by merge in order of height; steps whose heights lie
		/// within epsDist of each other form one level, and for each level only the largest leaf
		/// set of each dendrogram is compared.
		/// </summary>
		public static bool EqualStepwiseDendrograms(List<DendrogramEntry> denX, List<DendrogramEntry> denY, double epsDist = 0.0001)
		{
			List<LeafeLabelNodeEntry> dendrogramStepwiseX = RelabelInternalNodesToLeafeLabels(denX);
			List<LeafeLabelNodeEntry> dendrogramStepwiseY = RelabelInternalNodesToLeafeLabels(denY);

			if (dendrogramStepwiseX.Count != dendrogramStepwiseY.Count)
			{
				return false;
			}

			LeafeLabelNodeEntryComparer leafeComp = new LeafeLabelNodeEntryComparer(epsDist);

			for (int i = 0; i < dendrogramStepwiseX.Count; i++)
			{
				// The first step of a level must have the same height in both dendrograms.
				if (Math.Abs(dendrogramStepwiseX[i].Distance - dendrogramStepwiseY[i].Distance) > epsDist)
				{
					return false;
				}

				//Checking for fusions at same level
				int j = i + 1;
				LeafeLabelNodeEntry largestX = dendrogramStepwiseX[i];
				LeafeLabelNodeEntry largestY = dendrogramStepwiseY[i];
				// Extends the level while X's heights stay within epsDist of step i; Y is indexed
				// in parallel, which the equal counts keep in range. With epsDist 0.0001, heights
				// 1.0, 1.00005, 2.0 make steps 0 and 1 one level, and i continues at 2.
				for (; j < dendrogramStepwiseX.Count && dendrogramStepwiseX[j].Distance - dendrogramStepwiseX[i].Distance < epsDist; j++)
				{
					// Strict > keeps the earliest entry among equally large leaf sets.
					largestX = dendrogramStepwiseX[j].ContainedNodes.Length > largestX.ContainedNodes.Length ? dendrogramStepwiseX[j] : largestX;
					largestY = dendrogramStepwiseY[j].ContainedNodes.Length > largestY.ContainedNodes.Length ? dendrogramStepwiseY[j] : largestY;
				}
				// The for loop's increment then moves i to the first step after the level.
				i = j - 1;

				if (!leafeComp.Equals(largestX, largestY))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Treats each dendrogram as a set of leaf sets with heights and reports equality when both
		/// hold the same leaf sets with heights within epsDist, whatever the merge order.
		/// </summary>
		public static bool EqualSetsOfNonTrivialSplits(List<DendrogramEntry> denX, List<DendrogramEntry> denY, double epsDist = 0.0001)
		{
			// The comparer is order-sensitive, which works because
			// RelabelInternalNodesToLeafeLabels sorts every leaf list.
			IntFieldContentEqualityComparer intListComparer = new IntFieldContentEqualityComparer();

			List<LeafeLabelNodeEntry> dendrogramStepwiseX = RelabelInternalNodesToLeafeLabels(denX);
			List<LeafeLabelNodeEntry> dendrogramStepwiseY = RelabelInternalNodesToLeafeLabels(denY);

			Dictionary<int[], double> containedByDistX = new Dictionary<int[], double>(intListComparer);
			foreach (LeafeLabelNodeEntry item in dendrogramStepwiseX)
			{
				// A repeated leaf set keeps the height of its last occurrence.
				containedByDistX[item.ContainedNodes] = item.Distance;
			}
			foreach (LeafeLabelNodeEntry item in dendrogramStepwiseY)
			{
				if (!containedByDistX.ContainsKey(item.ContainedNodes) || Math.Abs(containedByDistX[item.ContainedNodes] - item.Distance) > epsDist)
				{
					return false;
				}
			}

			// Every Y set was found in X above; equal distinct counts then rule out X holding sets
			// that Y lacks.
			return containedByDistX.Count == new HashSet<int[]>(dendrogramStepwiseY.Select(e => e.ContainedNodes), intListComparer).Count;
		}

		/// <summary>
		/// Rewrites each merge as the sorted list of leaves under it, in ascending height order.
		/// IDs that occur as a NodeID are internal and all others are leaves; an internal child
		/// must come before its parent in the height-sorted order so that its leaf list is already
		/// known.
		/// </summary>
		public static List<LeafeLabelNodeEntry> RelabelInternalNodesToLeafeLabels(List<DendrogramEntry> dendrogram)
		{
			// OrderBy is stable, so merges of equal height keep their input order.
			List<DendrogramEntry> sortedDendrogram = dendrogram.OrderBy(t => t.Distance).ToList();
			HashSet<int> internalNodes = new HashSet<int>(dendrogram.Select(node => node.NodeID));
			Dictionary<int, List<int>> containedNodes = new Dictionary<int, List<int>>();

			foreach (var item in sortedDendrogram)
			{
				List<int> contNodes = new List<int>();
				if (internalNodes.Contains(item.ContainedFirstNode))
				{
					contNodes.AddRange(containedNodes[item.ContainedFirstNode]);
				}
				else
				{
					contNodes.Add(item.ContainedFirstNode);
				}
				if (internalNodes.Contains(item.ContainedSecondNode))
				{
					contNodes.AddRange(containedNodes[item.ContainedSecondNode]);
				}
				else
				{
					contNodes.Add(item.ContainedSecondNode);
				}

				// One canonical array per leaf set is what the order-sensitive comparisons need;
				// merging node {0,3} with leaf 1 yields [0,1,3].
				contNodes.Sort();
				containedNodes[item.NodeID] = contNodes;
			}

			List<LeafeLabelNodeEntry> newDendrogram = new List<LeafeLabelNodeEntry>();
			foreach (var item in sortedDendrogram)
			{
				newDendrogram.Add(new LeafeLabelNodeEntry(containedNodes[item.NodeID].ToArray(), item.Distance));
			}

			return newDendrogram;
		}

		#endregion

		#region Hierarchical Clustering

		#region Helper Classes

		public enum AgglomerativeMethods
		{
			Single,
			Complete,
			Average,
			Weighted,
			Ward
		}

		/// <summary>
		/// Working state for the NN-chain: distances, sizes and children of nodes, with merged
		/// nodes numbered after the leaves.
		/// </summary>
		private class DissimilarityMatrix
		{
			#region Members

			/// <summary>
			/// Upper triangle only: diss[a][b] with a &lt; b. New node IDs are always larger than
			/// every existing ID, so distances to a new node are stored in the other node's row.
			/// </summary>
			private Dictionary<int, Dictionary<int, double>> diss;
			/// <summary>
			/// Leaves map to themselves; merged nodes map to their two child IDs, not to leaves.
			/// </summary>
			private Dictionary<int, int[]> containedNodes;
			/// <summary>
			/// Number of leaves under each node, read by the Average and Ward updates.
			/// </summary>
			private Dictionary<int, int> nodeSize;
			/// <summary>
			/// Highest ID assigned so far; it starts at n−1 for n leaves, so the first merge
			/// creates node n.
			/// </summary>
			private int lastNode;
			/// <summary>
			/// Active nodes in the order they became active; NNChainCore restarts chains from the
			/// first two.
			/// </summary>
			private List<int> nodes;

			#endregion

			#region Properties

			public Dictionary<int, int> NodeSize => this.nodeSize;

			public int LastNode => this.lastNode;

			public List<int> Nodes => this.nodes;

			public List<int> NodeLabels => this.diss.Keys.ToList();

			/// <summary>
			/// Returns null for an ID that was never created.
			/// </summary>
			public int[] GetContainedNodes(int node)
			{
				if (this.containedNodes.ContainsKey(node))
				{
					return this.containedNodes[node];
				}

				return null;
			}

			#endregion

			#region Constructors and Destructors

			/// <summary>
			/// Only entries above the diagonal are copied, so the input is taken as symmetric and
			/// its lower triangle and diagonal are ignored.
			/// </summary>
			public DissimilarityMatrix(Matrix<double> dissMatrix)
			{
				this.diss = new Dictionary<int, Dictionary<int, double>>();
				for (int i = 0; i < dissMatrix.RowCount; i++)
				{
					this.diss[i] = new Dictionary<int, double>();
					for (int j = i + 1; j < dissMatrix.ColumnCount; j++)
					{
						this.diss[i][j] = dissMatrix[i, j];
					}
				}

				this.lastNode = dissMatrix.RowCount - 1;

				this.containedNodes = new Dictionary<int, int[]>();
				for (int k = 0; k < dissMatrix.RowCount; k++)
				{
					this.containedNodes[k] = new int[] { k };
				}

				this.nodes = new List<int>();
				this.nodeSize = new Dictionary<int, int>();
				for (int l = 0; l < dissMatrix.RowCount; l++)
				{
					this.nodeSize[l] = 1;
					this.nodes.Add(l);
				}
			}

			/// <summary>
			/// Symmetric access through the smaller ID's row; the diagonal reads as 0 and writes to
			/// it are dropped.
			/// </summary>
			public double this[int x, int y]
			{
				get
				{
					if (x == y)
					{
						return 0.0;
					}
					if (x > y)
					{
						return this.diss[y][x];
					}
					return this.diss[x][y];
				}
				set
				{
					if (x == y)
					{
						return;
					}
					else if (x > y)
					{
						this.diss[y][x] = value;
					}
					else
					{
						this.diss[x][y] = value;
					}
				}
			}
			#endregion

			#region Methods

			/// <summary>
			/// Creates node lastNode+1 from the two nodes and returns its ID; distances from every
			/// other remaining node to it are computed before the two rows are removed, because the
			/// update formula still reads their distances.
			/// </summary>
			public int MergeNodes(AgglomerativeMethods method, int firstNode, int secondNode)
			{
				this.lastNode++;
				this.containedNodes[this.lastNode] = new int[] { firstNode, secondNode };
				this.nodeSize[this.lastNode] = this.nodeSize[firstNode] + this.nodeSize[secondNode];

				foreach (var item in this.diss)
				{
					if (item.Key != firstNode && item.Key != secondNode)
					{
						var updateddist = DistanceUpdateFormula(method, this, firstNode, secondNode, item.Key);
						item.Value[this.lastNode] = updateddist;
					}
				}

				this.diss.Remove(firstNode);
				this.diss.Remove(secondNode);
				this.diss[this.lastNode] = new Dictionary<int, double>();
				this.nodes.Remove(firstNode);
				this.nodes.Remove(secondNode);
				this.nodes.Add(this.lastNode);

				return this.lastNode;
			}

			/// <summary>
			/// Returns the ID, not the distance, of the active node nearest to node. prefNode is
			/// the first candidate and the comparison is strict, so prefNode wins ties; NNChainCore
			/// passes the chain predecessor here so a reciprocal pair is recognized even when
			/// distances tie.
			/// </summary>
			public int MinDist(int node, int prefNode)
			{
				double minDist = this[node, prefNode];
				int nearestNode = prefNode;

				foreach (int item in this.nodes)
				{
					if (item == node)
					{
						continue;
					}

					if (this[node, item] < minDist)
					{
						minDist = this[node, item];
						nearestNode = item;
					}
				}

				return nearestNode;
			}
			#endregion
		}

		#endregion

		#region Queueing Distance Updates

		/// <summary>
		/// Lance–Williams update of the dissimilarity from k to the union of i and j; for Average
		/// with sizes 2 and 1, d(i,k)=3 and d(j,k)=6, it gives (2·3 + 1·6)/3 = 4.
		/// </summary>
		private static double DistanceUpdateFormula(AgglomerativeMethods method, DissimilarityMatrix diss, int i, int j, int k)
		{
			switch (method)
			{
				case AgglomerativeMethods.Single:
					return Math.Min(diss[i, k], diss[j, k]);
				case AgglomerativeMethods.Complete:
					return Math.Max(diss[i, k], diss[j, k]);
				case AgglomerativeMethods.Average:
					return (diss.NodeSize[i] * diss[i, k] + diss.NodeSize[j] * diss[j, k]) / (diss.NodeSize[i] + diss.NodeSize[j]);
				case AgglomerativeMethods.Weighted:
					return (diss[i, k] + diss[j, k]) / 2;
				// Computes ((ni+nk)·d(i,k) + (nj+nk)·d(j,k) − nk·d(i,j)) / (ni+nj+nk); with all
				// sizes 1, d(i,k)=2, d(j,k)=4 and d(i,j)=1 this is (4+8−1)/3 = 11/3.
				case AgglomerativeMethods.Ward:
					{
						long newNodeSize = diss.NodeSize[i] + diss.NodeSize[j] + diss.NodeSize[k];
						double firstTerm = (diss.NodeSize[i] + diss.NodeSize[k]) * diss[i, k] / newNodeSize;
						double secondTerm = (diss.NodeSize[j] + diss.NodeSize[k]) * diss[j, k] / newNodeSize;
						double thirdTerm = diss.NodeSize[k] * diss[i, j] / newNodeSize;
						return firstTerm + secondTerm - thirdTerm;
					}
				default:
					return double.NaN;
			}
		}

		#endregion

		/// <summary>
		/// Grows a chain of nearest neighbors in ordering until the last node's nearest is the node
		/// before it, merges that reciprocal pair and continues from the rest of the chain; merges
		/// come out in the order found, which need not be ascending height.
		/// </summary>
		public static List<DendrogramEntry> NNChainCore(AgglomerativeMethods method, Matrix<double> dissMatrix)
		{
			DissimilarityMatrix diss = new DissimilarityMatrix(dissMatrix);
			List<int> ordering = new List<int>();

			List<DendrogramEntry> nodeMergings = new List<DendrogramEntry>();

			while (diss.Nodes.Count > 1)
			{
				int startX = -1;
				int startY = -1;
				// With at most three entries nothing of the chain survives the merge, so a new
				// chain starts at the first active node with the second as first candidate.
				if (ordering.Count <= 3)
				{
					ordering.Clear();

					startX = diss.Nodes[0];
					ordering.Add(startX);
					startY = diss.Nodes[1];
				}
				else
				{
					// After a merge the chain ends [.., r, new, q, p]; r resumes the chain with
					// the new node as its preferred neighbor, and removing the last three entries
					// leaves r at the end.
					startX = ordering[ordering.Count - 4];
					startY = ordering[ordering.Count - 3];

					ordering.RemoveRange(ordering.Count - 3, 3);
				}

				//Searches for next and prev
				int current = startX;
				int pred = startY;
				// Stops when the chain ends [.., p, q, p], meaning p and q are each other's
				// nearest; current is then p and pred is q.
				do
				{
					int next = diss.MinDist(current, pred);
					pred = current;
					current = next;

					ordering.Add(current);
				}
				while (ordering.Count < 3 || current != ordering[ordering.Count - 3]);

				DendrogramEntry newMerging;
				newMerging.ContainedFirstNode = current;
				newMerging.ContainedSecondNode = pred;
				// The distance is read before MergeNodes, which removes both nodes' rows.
				newMerging.Distance = diss[current, pred];
				newMerging.NodeID = diss.MergeNodes(method, current, pred);
				// The first of the three trailing entries becomes the new node, so the next
				// iteration can resume from the node before it.
				ordering[ordering.Count - 3] = newMerging.NodeID;

				nodeMergings.Add(newMerging);
			}

			return nodeMergings;
		}

		/// <summary>
		/// Sorts merges by height and renumbers merged nodes so the i-th merge in that order gets
		/// ID n+i for n leaves; children are remapped to match and leaves keep their indices. If
		/// every ID already fits, the sorted list is returned unchanged.
		/// </summary>
		public static List<DendrogramEntry> NNChainLinkage(AgglomerativeMethods method, Matrix<double> dissMatrix)
		{
			List<DendrogramEntry> unconvertedMergings = NNChainCore(method, dissMatrix).OrderBy(t => t.Distance).ToList();

			bool idChanged = false;
			Dictionary<int, int> mappedIDs = new Dictionary<int, int>();
			for (int i = 0; i < unconvertedMergings.Count; i++)
			{
				int newID = dissMatrix.RowCount + i;
				mappedIDs[unconvertedMergings[i].NodeID] = newID;

				if (unconvertedMergings[i].NodeID != newID)
				{
					idChanged = true;
				}
			}
			if (idChanged)
			{
				for (int j = 0; j < dissMatrix.RowCount; j++)
				{
					mappedIDs[j] = j;
				}

				for (int k = 0; k < unconvertedMergings.Count; k++)
				{
					DendrogramEntry tmp = unconvertedMergings[k];

					tmp.NodeID = mappedIDs[tmp.NodeID];
					tmp.ContainedFirstNode = mappedIDs[tmp.ContainedFirstNode];
					tmp.ContainedSecondNode = mappedIDs[tmp.ContainedSecondNode];

					// DendrogramEntry is a struct, so the modified copy must be written back into
					// the list.
					unconvertedMergings[k] = tmp;
				}
			}

			return unconvertedMergings;
		}
		#endregion

		#endregion

		#region Private Methods

		/// <summary>
		/// Compares int arrays element by element in order, so [1,2] and [2,1] differ; the hash
		/// mixes the length and the elements in order to match.
		/// </summary>
		private class IntFieldContentEqualityComparer : IEqualityComparer<int[]>
		{
			#region Methods

			#region IEqualityComparer<int[]> Member

			public bool Equals(int[] xField, int[] yField)
			{
				if (xField == yField)
				{
					return true;
				}
				if (xField == null || yField == null)
				{
					return false;
				}

				bool equals = xField.Length == yField.Length && xField.Zip(yField, (x, y) => x == y).All(a => a);
				return equals;
			}

			public int GetHashCode(int[] array)
			{
				int hash = array.Length;
				for (int i = 0; i < array.Length; i++)
				{
					hash = (hash * 314159) + array[i];
				}

				return hash;
			}
			#endregion

			#endregion
		}

		public List<int> PerformClustering(Matrix<double> observations)
		{
			throw new NotImplementedException();
		}

		public List<(int, double)> GetClusterMembershipWithConfidence(Matrix<double> observations)
		{
			throw new NotImplementedException();
		}

		public List<List<(int, double)>> GetAllClusterMembershipConfidences(Matrix<double> observations)
		{
			throw new NotImplementedException();
		}
		#endregion
	}
}
