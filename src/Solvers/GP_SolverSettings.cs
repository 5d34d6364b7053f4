using System;
using System.Collections.Generic;
using System.Xml;
using Galapagos.Solvers.Evolution;

namespace Galapagos.Solvers
{
    /// <summary>
    /// Settings shared by the evolutionary (GA_) and the annealing (SA_) solver.
    /// </summary>
    public class GP_SolverSettings
    {
        #region private members
        List<GP_Coupling> m_coupling = new List<GP_Coupling>();
        List<GP_Coalescence> m_coalescence = new List<GP_Coalescence>();
        List<GP_Mutation> m_mutations = new List<GP_Mutation>();
        int m_initial_size = 50;
        int m_maintain = 5;
        int m_fruitless = 50;
        int m_inbreeding = 75;
        double m_energy = 1.0;
        double m_decay = 0.95;
        int m_drift = 25;
        double m_threshold = double.NaN;
        #endregion

        /// <summary>
        /// Gets new settings with one coupling, one coalescence and one mutation.
        /// </summary>
        public static GP_SolverSettings Default
        {
            get
            {
                GP_SolverSettings settings = new GP_SolverSettings();
                settings.GA_Coupling.Add(new GP_Coupling());
                settings.GA_Coalescence.Add(new GP_Coalescence());
                settings.GA_Mutations.Add(new GP_Mutation());
                return settings;
            }
        }

        #region genetic settings
        public List<GP_Coupling> GA_Coupling { get { return m_coupling; } }
        public List<GP_Coalescence> GA_Coalescence { get { return m_coalescence; } }
        public List<GP_Mutation> GA_Mutations { get { return m_mutations; } }

        /// <summary>
        /// Number of genomes in every new generation.
        /// </summary>
        public int GA_InitialSize
        {
            get { return m_initial_size; }
            set { m_initial_size = value; }
        }

        /// <summary>
        /// Percentage of a new generation that the fittest of the previous one may replace.
        /// </summary>
        public int GA_MaintainPercentage
        {
            get { return m_maintain; }
            set { m_maintain = value; }
        }

        /// <summary>
        /// Number of generations without progress after which the solver terminates.
        /// </summary>
        public int GA_FruitlessLimit
        {
            get { return m_fruitless; }
            set { m_fruitless = value; }
        }

        /// <summary>
        /// Inbreeding factor between -100 (partners far apart) and 100 (partners close together).
        /// </summary>
        public int GA_InbreedingFactor
        {
            get { return m_inbreeding; }
            set { m_inbreeding = Math.Max(Math.Min(value, 100), -100); }
        }
        #endregion

        #region annealing settings
        /// <summary>
        /// Start energy of every annealing run, between 0 and 1.
        /// </summary>
        public double SA_InitialEnergyInternal
        {
            get { return m_energy; }
            set { m_energy = value; }
        }

        /// <summary>
        /// Factor applied to the energy after every annealing step, below 1.
        /// </summary>
        public double SA_EnergyDecay
        {
            get { return m_decay; }
            set { m_decay = value; }
        }

        /// <summary>
        /// Chance in percent that an annealing neighbour changes one more gene.
        /// </summary>
        public int SA_DriftRate
        {
            get { return m_drift; }
            set { m_drift = value; }
        }
        #endregion

        /// <summary>
        /// Fitness at which a solve is complete, or NaN to solve until the solver stops.
        /// </summary>
        public double FitnessThreshold
        {
            get { return m_threshold; }
            set { m_threshold = value; }
        }

        /// <summary>
        /// Sets the internal fitness of a genome from its fitness; higher values are fitter.
        /// </summary>
        public void RemapFitness(GP_Genome genome)
        {
            if (genome == null) throw new ArgumentNullException("genome");
            genome.FitnessInternal = genome.Fitness;
        }

        /// <summary>
        /// True once a fitness reaches the FitnessThreshold; never when no threshold is set.
        /// </summary>
        public bool IsFitnessGoodEnough(double fitness)
        {
            if (double.IsNaN(m_threshold)) return false;
            return fitness >= m_threshold;
        }

        /// <summary>
        /// Reads the child element [name] of a node as an integer; value stays as it was when the element is missing or no number.
        /// </summary>
        public static void ParseXmlInteger(XmlNode node, string name, ref int value)
        {
            if (node == null) return;
            XmlNode child = node.SelectSingleNode(name);
            if (child == null) return;

            int result;
            if (int.TryParse(child.InnerText, out result)) value = result;
        }
    }
}
