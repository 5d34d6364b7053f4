using System;

using Galapagos.Solvers;

namespace Galapagos.GUI
{
    /// <summary>
    /// Provides data for any event that involves a GP_Genome
    /// </summary>
    public class GP_GenomeEventArgs : EventArgs
    {
        #region private members

        int m_index;
        GP_Genome m_genome;

        internal GP_GenomeEventArgs(int index , GP_Genome genome)
        {
            m_index = index ;
            m_genome = genome ;
        }

        #endregion

        #region public members
        /// <summary>
        /// Represents the method that handles a change of the selected genome.
        /// </summary>
        public delegate void GenomeChangedEventHandler(object sender, GP_GenomeEventArgs e);

        /// <summary>
        /// Gets the zero-based index of the genome that event applies to, or -1 if this event doesn't have a data source.
        /// </summary>
        public int SelectedIndex
        {
            get { return m_index;}
        }

        /// <summary>
        /// Gets the genome that this event applies to, or null if no this event doesn't have a data source.
        /// </summary>
        public GP_Genome SelectedGenome
        {
            get { return m_genome;}
        }
        #endregion
    }
}
