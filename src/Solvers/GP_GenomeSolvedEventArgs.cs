using System;

namespace Galapagos.Solvers
{
    /// <summary>
    /// Provides data for the event raised when a genome has been given its fitness.
    /// </summary>
    public class GP_GenomeSolvedEventArgs : EventArgs
    {
        #region private members
        object m_solver;
        GP_Genome m_genome;
        #endregion

        public GP_GenomeSolvedEventArgs(GP_Genome genome) : this(null, genome) { }
        public GP_GenomeSolvedEventArgs(object solver, GP_Genome genome)
        {
            m_solver = solver;
            m_genome = genome;
        }

        /// <summary>
        /// Gets the solved genome.
        /// </summary>
        public GP_Genome Genome { get { return m_genome; } }

        /// <summary>
        /// Gets the solver that raised the event.
        /// </summary>
        public object Solver { get { return m_solver; } }

        internal void AssignSolver(object solver)
        {
            m_solver = solver;
        }
    }
}
