using System;
using System.Collections.Generic;

namespace Galapagos.Solvers.Annealing
{
    /// <summary>
    /// Represents a track of genomes and their parents.
    /// </summary>
    public class GP_Track
    {
        #region private members
        List<GP_Genome> m_genomes = new List<GP_Genome>();
        List<double> m_energy = new List<double>();
        List<int> m_parents = new List<int>();
        #endregion

        #region public members
        /// <summary>
        /// Gets the genome count associated with this track. This is also the amount of parent indices and energy values.
        /// </summary>
        public int Count
        {
            get { return m_genomes.Count; }
        }

        /// <summary>
        /// Gets all genomes in this track as a collection.
        /// </summary>
        public List<GP_Genome> Genomes
        {
            get
            {
                return new List<GP_Genome>(m_genomes);
            }
        }

        /// <summary>
        /// Gets the genome with a particular index.
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>Genome</returns>
        /// <exception cref="System.IndexOutOfRangeException">index - The index was outside the allocated bounds of the genome collection</exception>
         
        public GP_Genome this[int index]
        {
            get
            {
                if (index < 0)
                {
                    throw new IndexOutOfRangeException("index must be equal to or larger than zero.");
                }
                if (index >= m_genomes.Count)
                {
                    throw new IndexOutOfRangeException("index must be smaller than the Genome count");
                }

                return m_genomes[index];
            }
        }

        /// <summary>
        /// Get the index of the genome with the highest fitness in this track.
        /// </summary>
        /// <returns>
        /// The index of the genome with the highest fitness in this track or -1 if the track is empty.
        /// </returns>
        public int BestGenome
        {
            get
            {
                double max = double.MinValue;
                int index = -1;
                for (int i = 0; i < m_genomes.Count; i++)
                {
                    if(m_genomes[i].FitnessInternal > max)
                    {
                        max = m_genomes[i].FitnessInternal;
                        index = i;
                    }
                }
                return index;
            }
        }

        /// <summary>
        /// Gets the fitness range of this track.
        /// </summary>
        public double[] FitnessRange
        {
            get
            {
                double[] range = new double[2];
                range[0] = double.MaxValue;
                range[1] = double.MinValue;

                for (int i = 0; i < m_genomes.Count; i++)
                {
                    range[0] = Math.Min(range[0], m_genomes[i].FitnessInternal);
                    range[1] = Math.Max(range[1], m_genomes[i].FitnessInternal);
                }

                return range;
            }
        }

        /// <summary>
        /// Find the index of a genome.
        /// </summary>
        /// <param name="genome">Genome instance.</param>
        /// <returns>The index of the genome or -1 if it is not found.</returns>
        public int GenomeIndex(GP_Genome genome)
        {
            return m_genomes.IndexOf(genome);
        }

        /// <summary>
        /// Gets the energy at the point that a particular genome was created.
        /// </summary>
        /// <param name="index">the index of the genome in the track.</param>
        /// <returns>Energy at that point in history.</returns>
        /// <exception cref="System.IndexOutOfRangeException">index - The index was outside the allocated bounds of the genome collection</exception>
        public double Energy(int index)
        {
            if (index < 0)
            {
                throw new IndexOutOfRangeException("index must be equal to or larger than zero.");
            }
            if (index >= m_genomes.Count)
            {
                throw new IndexOutOfRangeException("index must be smaller than the Genome count");
            }
            return m_energy[index];            
        }

        /// <summary>
        /// Gets the index of the genome that generated this genome.
        /// </summary>
        /// <remarks>
        /// If the genome is the founder of its own track, this method will return -1.
        /// </remarks>
        /// <param name="index">the index of the genome in the track.</param>
        /// <returns>Index of the parent genome.</returns>
        /// <exception cref="System.IndexOutOfRangeException">index - The index was outside the allocated bounds of the genome collection</exception>
        public int Parent(int index)
        {
            if (index < 0)
            {
                throw new IndexOutOfRangeException("index must be equal to or larger than zero.");
            }
            if (index >= m_genomes.Count)
            {
                throw new IndexOutOfRangeException("index must be smaller than the Genome count");
            }
            return m_parents[index];
        }

        /// <summary>
        /// Adds a new genome to this history track.
        /// </summary>
        /// <param name="genome">the new genome.</param>
        /// <param name="parentIndex">the index of the parent genome or a negative value to terminate the track. A parent index must be specified for all genomes that are not termorary terminators.</param>
        /// <param name="energy">the energy of the space search while hypothesizing this genome.</param>
        /// <returns>The index of the genome in this track.</returns>
        /// <exception cref="System.ArgumentNullException">genome - The genome cannot be a null-reference.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">parentIndex - parameter must be smaller than the track Genome count, and equal to or larger than zero for non-founder genomes.</exception>
        public int AddGenome(GP_Genome genome, int parentIndex, double energy)
        {
            if (genome == null)
            {
                throw new ArgumentNullException("genome");
            }

            if (Count > 0 && parentIndex < 0)
            {
                throw new ArgumentOutOfRangeException("parentIndex must be a positive integer for non-founder genomes");
            }
            if (parentIndex >= Count)
            {
                throw new ArgumentOutOfRangeException("parentIndex must be smaller than the genome count");
            }

            m_genomes.Add(genome);
            m_parents.Add(Math.Max(parentIndex, -1));
            m_energy.Add(energy);

            return m_genomes.Count - 1;
        }
        #endregion

    }
}
