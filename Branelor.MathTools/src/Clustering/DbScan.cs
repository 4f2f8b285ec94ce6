using System;
using MathNet.Numerics.LinearAlgebra;
using System.Collections.Generic;
using System.Linq;


namespace Branelor.MathTools.Clustering
{
	public class DbScan : IMultiDimClustering
	{
		/// <summary>
		/// Adaptation as described here https://de.wikipedia.org/wiki/DBSCAN-Algorithmus
		///  Definition 1 (Radius): ε>0 Radius for the neighbourhood search, not chosen too small.
		///  Definition 2 (Core Object): A point p is called a core object, if at least „minPts“ count of points are within the distance ε (including the point p).
 		/// Definition 3 (Direct reachable): A point q is direct reachable from p wrt. ε and „minPts“ if
		///  1. p is a core object
		///  2. q is in the ε-environment of p (q is possibly not a core object).
        ///</summary>
		readonly double eps;
		readonly int minPts;

		private void Test()
		{
			List<Point> points = new List<Point>();
			points.Add(new Point(new[] { 0, 100d }));
			points.Add(new Point(new[] { 0, 200d }));
			points.Add(new Point(new[] { 0, 275d })); // noise
			points.Add(new Point(new[] { 100d, 150d }));
			points.Add(new Point(new[] { 200d, 100d }));
			points.Add(new Point(new[] { 250, 200d }));
			points.Add(new Point(new[] { 0, 300d }));
			points.Add(new Point(new[] { 100d, 200d }));

			points.Add(new Point(new[] { 600, 700d }));
			points.Add(new Point(new[] { 650, 700d }));
			points.Add(new Point(new[] { 675, 700d }));
			points.Add(new Point(new[] { 675, 710d }));
			points.Add(new Point(new[] { 675, 720d }));

			points.Add(new Point(new[] { 50d, 400d })); // noise

			var clusters = GetClusters(points);

			int numberOfPointsInClusters = 0;

			for (int x = 0; x < clusters.Count; x++)
			{
				int count = clusters[x].Count;
				numberOfPointsInClusters += count;

				foreach (var c in clusters[x])
				{
					System.Console.Write(
						string.Format(
							" {0} \n",
							c
							)
						);
				}
			}

			numberOfPointsInClusters = points.Count - numberOfPointsInClusters;
			if (numberOfPointsInClusters > 0)
			{
				foreach (var p in points)

					if (p.ClusterId == -1)
					{
						System.Console.Write(
							string.Format(
								" {0} \n",
								p
								)
							);
					}
				System.Console.WriteLine();
			}

		}

		public DbScan(double eps, int minPts)
		{
			this.eps = eps;
			this.minPts = minPts;
		}


		List<List<Point>> GetClusters(List<Point> points)
		{
			if (points == null) return null;
			var clusters = new List<List<Point>>();
			int clusterId = 1;

			for (var index = 0; index < points.Count; index++)
			{
				Point p = points[index];
				if (p.ClusterId == 0)
				{
					if (ExpandCluster(points, p, clusterId, eps, minPts))
						clusterId++;
				}


			}
			int maxClusterId = points.OrderBy(p => p.ClusterId)
							 .Last().ClusterId;
			if (maxClusterId < 1) return clusters;
			for (int i = 0; i < maxClusterId; i++)
			{
				clusters.Add(new List<Point>());
			}

			foreach (var point in points)
			{
				if (point.ClusterId > 0)
				{
					clusters[point.ClusterId - 1].Add(point);
				}
			}

			return clusters;
		}

		/// <summary>
		/// Find all points whose distance to p is smaller than eps
		/// </summary>
		static List<Point> GetRegion(List<Point> points, Point p, double eps)
		{
			var region = new List<Point>();
			for (int i = 0; i < points.Count; i++)
			{
				if ((p.Vector - points[i].Vector).L2Norm() <= eps)
				{
					region.Add(points[i]);
				}
			}
			return region;
		}

		// try every point in points (Seedlist) that unclassified
		// get all points within eps environment
		// if too few, mark them as noise
		// otherwise set all neighbours to the current cluster,
		// remove center p from the list to try,
		// try all neighbors and their neighbours as starting points for the cluster if they are not noise
		// add them to the seedList 
		// if they are not unclassified, skip
		// stop if the seed list is empty
		// return true if the cluster has more than minPts

		static bool ExpandCluster(List<Point> points, Point p, int clusterId, double eps, int minPts)
		{
			var seedList = GetRegion(points, p, eps);


			if (seedList.Count < minPts)
			{ // no core point
				p.ClusterId = -1;
				return false;
			}
			// all points of the current core point are from the same cluster
			for (int i = 0; i < seedList.Count; i++)
			{
				seedList[i].ClusterId = clusterId;
			}

			// remove this center point from the list of neighbours
			// we already know that it is part of the current cluster
			seedList.Remove(p);

			// try all points in this list as centers of their neighborhood
			while (seedList.Count > 0)
			{
				// take the first point
				Point currentP = seedList[0];

				// get all points within its eps environment
				List<Point> result = GetRegion(points, currentP, eps);

				// if the environment has more than minPoints elements, this is also a core point
				if (result.Count >= minPts)
				{
					// for all points in the environment
					for (int i = 0; i < result.Count; i++)
					{

						Point resultP = result[i]; // select a point from the environment

						// if it is not unclassified, it has already been tested
						// either it is NOISE or has a ClusterID assigned (which should be the same as this one)
						if (resultP.ClusterId == 0 ||
							resultP.ClusterId == -1)
						{
							// if it is unclassified, put it into the list of points to check as centers 
							if (resultP.ClusterId == 0)
							{
								seedList.Add(resultP);
							}
							// if it was noise, set it to this cluster
							resultP.ClusterId = clusterId;
						}
					}
				}
				// remove this point from the list of centers to check, as we already know it is part of the current cluster
				seedList.Remove(currentP);
			}
			return true;
		}

		

		public bool EstimatesClusterNumber
		{
			get { return true; }
		}

		public List<int> PerformClustering(Matrix<double> observations)
		{
			List<Point> points = new List<Point>();

			for (int i = 0; i < observations.ColumnCount; i++)
			{
				var vec = observations.Column(i);
				points.Add(new Point(vec.ToArray()));
			}


			GetClusters(points);

			var result = new List<int>();
			foreach (var p in points)
			{
				if (p.ClusterId != -1)
					result.Add(p.ClusterId - 1);
				else result.Add(p.ClusterId);
			}
			return result;
		}
	}
}
