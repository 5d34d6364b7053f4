/*
 * Keeps a list of sampled points in a box-bounded space and proposes new points far from them, so
 * a search can reach unvisited regions. Bounds default to [0, 1] on each axis; they can be
 * replaced by copies or filled from a genome's gene limits. Points arrive as raw arrays, as
 * enumerables, or as genomes read either by value or by normalised value mapped into the bounds. A
 * query draws searchDepth random candidates inside the bounds and scores each one with inverse
 * squared distances against every stored point. It returns the lowest-scoring candidate,
 * optionally rounded into a new genome.
 */
using System;
using System.Collections.Generic;

namespace Galapagos.Solvers
{
    public class GP_DensitySearch
    {
        public GP_DensitySearch(int dimensionality)
        {
            if (dimensionality <= 0)
                throw new System.InvalidOperationException("Dimensionality must be one or higher");

            // Every bound array and stored point must match this length; the setters, the adders
            // and SetMinMaxFromGenome all check it.
            m_dimensionality = dimensionality;
            m_min = new double[Dimensionality];
            m_max = new double[Dimensionality];

            for (int i = 0; i < Dimensionality; i++)
            {
                m_min[i] = 0.0;
                m_max[i] = 1.0;
            }
        }

        int m_dimensionality;
        double[] m_min;
        double[] m_max;

        /// <summary>
        /// Holds the stored points; AddCoordinate(double[]) keeps the caller's array itself, so
        /// later edits to that array change the space.
        /// </summary>
        List<double[]> m_space = new List<double[]>();

        #region public properties
        public int Count { get { return m_space.Count; } }
        public int Dimensionality { get { return m_dimensionality; } }

        /// <summary>
        /// The getter hands out the live array, while the setter stores a clone. Edits to an array
        /// passed in therefore do not leak into the space, but edits to a returned array do.
        /// </summary>
        public double[] Minimum
        {
            get { return m_min; }
            set
            {
                if (value == null) throw new ArgumentNullException("Minimum");
                if (value.Length != Dimensionality) throw new InvalidOperationException("Minimum must have the same dimensionality as the space");
                m_min = (double[])value.Clone();
            }
        }
        public double[] Maximum
        {
            get { return m_max; }
            set
            {
                if (value == null) throw new ArgumentNullException("Maximum");
                if (value.Length != Dimensionality) throw new InvalidOperationException("Maximum must have the same dimensionality as the space");
                m_max = (double[])value.Clone();
            }
        }
        #endregion

        public void SetMinMaxFromGenome(GP_Genome genome)
        {
            if (genome == null) throw new ArgumentNullException("genome");
            if (genome.Count != Dimensionality) throw new InvalidOperationException("Genome must have same dimensionality as the search space.");
            
            // Writes into the existing bound arrays rather than replacing them, so arrays
            // previously returned by Minimum or Maximum see the new limits.
            for (int i = 0; i < Dimensionality; i++)
            {
                m_min[i] = genome[i].LowerLimit;
                m_max[i] = genome[i].UpperLimit;
            }
        }

        public void AddCoordinate(IEnumerable<double> coordinate)
        {
            if (coordinate == null) throw new ArgumentNullException("coordinate");
            // Copies the sequence into a fresh array, so the stored point is independent of its
            // source; 50 is only the initial list capacity.
            List<double> list = new List<double>(50);
            foreach (double x in coordinate)
                list.Add(x);
            AddCoordinate(list.ToArray());
        }
        public void AddCoordinate(double[] coordinate)
        {
            if (coordinate == null) throw new ArgumentNullException("coordinate");
            if (coordinate.Length != Dimensionality) throw new InvalidOperationException("Coordinate must have same dimensionality as the space");
            m_space.Add(coordinate);
        }

        public void AddNormalisedGenome(GP_Genome genome)
        {
            if (genome == null) throw new ArgumentNullException("genome");
            if (genome.Count != Dimensionality) throw new InvalidOperationException("Genome must have the dimensionality as the search space");

            double[] coords = new double[genome.Count];
            // Maps each normalised value into that axis's bounds; for example, min 0, max 10 and
            // normalised 0.25 give 2.5.
            for (int i = 0; i < genome.Count; i++)
                coords[i] = m_min[i] + (genome[i].NormalisedValue * (m_max[i] - m_min[i]));

            AddCoordinate(coords);
        }
        public void AddGenome(GP_Genome genome)
        {
            if (genome == null) throw new ArgumentNullException("genome");
            if (genome.Count != Dimensionality) throw new InvalidOperationException("Genome must have the dimensionality as the search space");

            double[] coords = new double[genome.Count];
            for (int i = 0; i < genome.Count; i++)
                coords[i] = genome[i].Value;

            AddCoordinate(coords);
        }

        /// <summary>
        /// Grows sublinearly with the number of points and never drops below 20: 10 points give 20,
        /// and 100 points give 100^0.8 ≈ 39.8, rounded to 40.
        /// </summary>
        public int DecentSampleCount { get { return Convert.ToInt32(Math.Max(20, Math.Pow(Count, 0.8))); } }

        #region methods for query
        public GP_Genome FindIsolatedGenome(GP_DensitySearchMethod searchMethod)
        {
            return FindIsolatedGenome(searchMethod, DecentSampleCount);
        }

        public GP_Genome FindIsolatedGenome(GP_DensitySearchMethod searchMethod, int searchDepth)
        {
            double[] coordinate = FindIsolatedCoordinate(searchMethod, searchDepth);
            GP_Genome result = new GP_Genome();
            for (int i = 0; i < coordinate.Length; i++)
            {
                // Each coordinate and bound is rounded with Convert.ToInt32, which rounds halves
                // to even (2.5 becomes 2), so fractional positions and bounds are lost.
                result.Add(new GP_Gene(Convert.ToInt32(coordinate[i]), Convert.ToInt32(m_min[i]), Convert.ToInt32(m_max[i])));
            }
            return result;
        }

        public double[] FindIsolatedCoordinate(GP_DensitySearchMethod searchMethod)
        {
            return FindIsolatedCoordinate(searchMethod, DecentSampleCount);
        }

        public double[] FindIsolatedCoordinate(GP_DensitySearchMethod searchMethod, int searchDepth)
        {
            // Clamping to at least one candidate means both scoring strategies always return a
            // point rather than null.
            searchDepth = Math.Max(searchDepth, 1);
            switch (searchMethod)
            {
                case GP_DensitySearchMethod.NearestNeighbour:
                    return FindIsolatedCoordinate_NN(searchDepth);
                case GP_DensitySearchMethod.AllCoordinates:
                    return FindIsolatedCoordinate_AL(searchDepth);
            }
            // Any other method value falls back to an unscored random point inside the bounds.
            return RandomCoordinate();
        }
        #endregion

        #region internal methods
        /// <summary>
        /// Scores each candidate by its largest inverse squared distance, which comes from its
        /// nearest stored point, and keeps the smallest score, meaning the candidate whose nearest
        /// neighbour is farthest away. With an empty space every score is 0, and the last candidate
        /// wins because the test uses &lt;=.
        /// </summary>
        double[] FindIsolatedCoordinate_NN(int searchDepth)
         {
            double largest_distance = double.MaxValue;
            double[] best_coordinate = null;

            for (int i = 0; i < searchDepth; i++)
            {
                double[] rand_coordinate = RandomCoordinate();
                double closest_neighbour = 0.0;

                for (int j = 0; j < m_space.Count; j++)
                {
                    double newDistance = Distance(rand_coordinate, m_space[j]);
                    if (newDistance > closest_neighbour) closest_neighbour = newDistance;
                }

                if (closest_neighbour <= largest_distance)
                {
                    largest_distance = closest_neighbour;
                    best_coordinate = rand_coordinate;
                }
            }

            return best_coordinate;
        }
        /// <summary>
        /// Sums the inverse squared distances to all stored points, so close points dominate the
        /// total, and keeps the candidate with the lowest sum.
        /// </summary>
        double[] FindIsolatedCoordinate_AL(int searchDepth)
        {
            double largest_distance = double.MaxValue;
            double[] best_coordinate = null;

            for (int i = 0; i < searchDepth; i++)
            {
                double[] rand_coordinate = RandomCoordinate();
                double total_distance = 0.0;

                for (int j = 0; j < m_space.Count; j++)
                {
                    total_distance += Distance(rand_coordinate, m_space[j]);
                }

                if (total_distance <= largest_distance)
                {
                    largest_distance = total_distance;
                    best_coordinate = rand_coordinate;
                }
            }

            return best_coordinate;
        }

        double[] RandomCoordinate()
        {
            if (Dimensionality < 1) return null;

            double[] result = new double[Dimensionality];
            for (int i = 0; i < Dimensionality; i++)
            {
                result[i] = GP_Galapagos.RandomValue(m_min[i], m_max[i]);
            }

            return result;
        }

        double Distance(double[] A, double[] B)
        {
            // inverse of the squared euclidian distance
            double temp = 0.0;
            for (int i = 0; i < A.Length; i++)
            {
                temp += (B[i] - A[i]) * (B[i] - A[i]);
            }


            // Identical points return 0 instead of dividing by zero. For example, A (0,0) and B
            // (1,2) give a squared distance of 5 and return 0.2.
            if (temp == 0.0) return 0.0;
            return 1.0 / temp;
        }
        #endregion
    }
}
