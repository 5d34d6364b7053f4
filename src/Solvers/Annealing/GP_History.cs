using System;
using System.Collections.Generic;

namespace Galapagos.Solvers.Annealing
{
    /// <summary>
    /// Represents a collection of hypothesized solutions and their lineage.
    /// </summary>
    /// <remarks>A history is a collection of tracks, where each track represents a genes pool and its ancestry. A new history track is started when a new genome is hypothesized as the starting point for the search for a solution.</remarks>
    public class GP_History
    {
        #region private members
        GP_GenomeTable m_table = new GP_GenomeTable();
        List<GP_Track> m_tracks = new List<GP_Track>();
        #endregion

        #region public members
        /// <summary>
        /// Create a new instance of a history log.
        /// </summary>
        public GP_History()
        {
        }

        /// <summary>
        /// Gets the number of tracks stored in this history.
        /// </summary>
        public int TrackCount
        {
            get { return m_tracks.Count; }
        }

        /// <summary>
        /// Gets the genome with the highest fitness in this log.
        /// </summary>
        /// <returns>Genome or null reference is no genome are stored.</returns>

        public GP_Genome FittestGenome()
        {
            int a, b;
            return FittestGenome(out a, out b);
        }

        /// <summary>
        /// Gets the genome with the highest fitness in this log.
        /// </summary>
        public GP_Genome FittestGenome(out int trackIndex, out int genomeIndex)
        {
            trackIndex = -1;
            genomeIndex = -1;

            if (m_tracks.Count == 0)
            {
                return null;
            }

            int t_index = -1;
            int g_index = -1;

            double max = double.MinValue;

            for (int t = 0; t < m_tracks.Count; t++)
            {
                for (int g = 0; g < m_tracks[t].Count; g++)
                {
                    GP_Genome genome = m_tracks[t][g];                    

                    if (genome.FitnessInternal > max)
                    {
                        max = genome.FitnessInternal;
                        t_index = t;
                        g_index = g;
                    }
                }
            }

            if (t_index < 0 && g_index < 0)
            { return null; }

            trackIndex = t_index;
            genomeIndex = g_index;

            return m_tracks[t_index][g_index];
        }

        /// <summary>
        /// Gets the range between the smallest and the largest internal fitness values in this log.
        /// </summary>
        internal double[] FitnessRange
        {
            get
            {
                double[] range = new double[2];
                range[0] = double.MaxValue;
                range[1] = double.MinValue;

                foreach (GP_Track track in m_tracks)
                {
                    double[] r = track.FitnessRange;

                    range[0] = Math.Min(range[0], r[0]);
                    range[1] = Math.Max(range[1], r[1]);
                }

                return range;
            }
        }
        /// <summary>
        /// Gets a particular track.
        /// </summary>
        /// <param name="index">Zero-based index.</param>
        /// <returns>Track with specified index</returns>
        /// <exception cref="System.IndexOutOfRangeException">index - The index was outside the allocated bounds of the track collection</exception>
        public GP_Track this[int index]
        {
            get
            {
                if (index < 0)
                {
                    throw new IndexOutOfRangeException("index must be equal to or larger than zero");
                }
                if (index >= m_tracks.Count)
                {
                    throw new IndexOutOfRangeException("index must be smaller than the TrackCount");
                }

                return m_tracks[index];
            }
        }

        /// <summary>
        /// Gets the most recent track or null if no track exists.
        /// </summary>
        public GP_Track MostRecentTrack
        {
            get
            {
                if (m_tracks.Count == 0)
                {
                    return null;
                }

                return m_tracks[m_tracks.Count - 1];
            }
        }

        /// <summary>
        /// Gets all tracks as a collection.
        /// </summary>
        public List<GP_Track> Tracks
        {
            get { return new List<GP_Track>(m_tracks); }
        }

        /// <summary>
        /// Checks if a particular content is log in this history.
        /// </summary>
        /// <param name="genome">Genome</param>
        /// <returns>True if the genome is in the history, false if not.</returns>
        public bool ContainsGenome(GP_Genome genome)
        {
            return m_table.Contains(genome, false);
        }

        /// <summary>
        /// Starts a new lineage with a founder genome. This method will register the founder in the internal table and then add a new track for this genome alone.
        /// </summary>
        /// <param name="founder">The founder genome.</param>
        /// <param name="energy">the energy of the space search while hypothesizing this genome.</param>
        /// <exception cref="System.ArgumentNullException">founder - The founder genome cannot be a null-reference.</exception>
        public void StartLineage(GP_Genome founder, double energy)
        {
            if (founder == null)
            {
                throw new ArgumentNullException("founder");
            }

            m_table.Contains(founder, true);

            GP_Track new_track = new GP_Track();
            new_track.AddGenome(founder, -1, energy);

            m_tracks.Add(new_track);
        }

        /// <summary>
        /// Continues a lineage. The new genome is added to the end of the MostRecentTrack. If the MostRecentTrack is not defined, a new founder lineage is started.
        /// </summary>
        /// <param name="member">The new genome.</param>
        /// <param name="parentGenome">The index of the parent genome.</param>
        /// <param name="energy">the energy of the space search while hypothesizing this genome.</param>
        /// <returns>The genome index this genome was assigned to in the most recent track.</returns>
        /// <exception cref="System.IndexOutOfRangeException">parentGenome - must be smaller than the size of the genome collection.</exception>
        /// <exception cref="System.IndexOutOfRangeException">parentGenome - must be equal to or larger than zero. If you wish to start a new lineage, use the StartLineage() method instead.</exception>
        /// <exception cref="System.ArgumentNullException">member - The genome cannot be a null-reference.</exception>
        public int ContinueLineage(GP_Genome member, int parentGenome, double energy)
        {
            GP_Track track = MostRecentTrack;

            if (track == null)
            {
                StartLineage(member, energy);
                return 0;
            }

            if (member == null)
            {
                throw new ArgumentNullException("member");
            }

            if (parentGenome < 0)
            {
                throw new IndexOutOfRangeException("parentGenome must be equal to or larger than zero. If you wish to start a new lineage, use the StartLineage() method instead.");
            }
            if (parentGenome >= track.Count)
            {
                throw new IndexOutOfRangeException("parentGenome must be smaller than the size of the genome collection.");
            }

            m_table.Contains(member, true);

            track.AddGenome(member, parentGenome, energy);
            return (track.Count - 1);
        }
        #endregion
    }
}
