/*
 * Records which integer gene-value vectors have been seen, keyed by the values themselves, so a
 * caller can tell a repeat genome from a new one. GP_GenomeHashComparer orders the keys
 * lexicographically, which is what lets the SortedDictionary find equal vectors.
 */
using System;
using System.Collections.Generic;

namespace Galapagos.Solvers
{
    class GP_GenomeHashComparer : IComparer<int[]>
    {
        /// <summary>
        /// Shared positions decide first; when one array is a prefix of the other, the shorter
        /// sorts first, e.g. {1, 2} &lt; {1, 2, 0} and {1, 3} &gt; {1, 2, 5}.
        /// </summary>
        public int Compare(int[] x, int[] y)
        {
            int xs = x.Length;
            int ys = y.Length;

            if(xs==ys)
            {
                for(int i = 0; i < xs; i++)
                {
                    if (x[i] < y[i]) return -1;
                    if (x[i] > y[i]) return 1;
                }
                return 0;
            }

            if(xs<ys)
            {
                for(int i = 0; i < xs; i++)
                {
                    if (x[i] < y[i]) return -1;
                    if (x[i] > y[i]) return 1;
                }
                return -1;
            }

            if(xs>ys)
            {
                for(int i = 0; i < ys; i++)
                {
                    if (x[i] < y[i]) return -1;
                    if (x[i] > y[i]) return 1;
                }
                return 1;
            }

            return 0;
        }
    }

    class GP_GenomeTable
    {
        public int Count { get { return m_table.Count; } }
        internal SortedDictionary<int[], Guid> Dictionary { get { return m_table; } }

        public void Clear()
        {
            m_table.Clear();
        }
        /// <summary>
        /// Only values form the key, so genomes with equal values but different limits count as the
        /// same, and the stored id is that of the first genome added. With add false the table is
        /// only queried.
        /// </summary>
        public bool Contains(GP_Genome genome, bool add)
        {
            int[] sol = new int[genome.Count];
            for (int i = 0; i < genome.Count; i++)
                sol[i] = genome[i].Value;

            if (m_table.ContainsKey(sol)) return true;

            if (add)
                m_table.Add(sol, genome.GenomeId);

            return false;
        }

        SortedDictionary<int[], Guid> m_table = new SortedDictionary<int[], Guid>(new GP_GenomeHashComparer()); 
    }
}
