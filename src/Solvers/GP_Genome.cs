/*
 * Defines a gene as an integer clamped between two limits, and a genome as an ordered list of
 * genes that also carries an id, parentage, an offspring count, fitness and an optional history.
 * Genes also expose a normalised view in 0 to 1, which Distance and GenomeDescription read. A
 * genome has two fitness fields: Fitness is the one callers set, while FitnessInternal drives
 * CompareTo, and FitnessDefined needs both. Undefined fitness is NaN and sorts below every defined
 * one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace Galapagos.Solvers
{
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class GP_Gene
    {
        private int m_value; 

        /// <summary>
        /// These default limits of 0 to 1000 apply to genes made with the parameterless
        /// constructor.
        /// </summary>
        private int m_min = 0;
        private int m_max = 1000;

        #region Constructors
        /// <summary>
        /// Gene constructor.
        /// </summary>
        public GP_Gene() { }
        /// <summary>
        /// Gene constructor
        /// </summary>
        /// <param name="value">Value of gene.</param>
        /// <param name="lower_limit">Lower limit.</param>
        /// <param name="upper_limit">Upper limit.</param>
        public GP_Gene(int value, int lower_limit, int upper_limit)
        {
            // Set orders the limits and clamps the value, so GP_Gene(1200, 1000, 0) ends up with
            // limits 0 to 1000 and value 1000.
            Set(value, lower_limit, upper_limit);
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public GP_Gene(GP_Gene other)
        {
            if (other == null) throw new ArgumentNullException("other");
            m_min = other.m_min;
            m_max = other.m_max;
            m_value = other.m_value;
        } 

        /// <summary>
        /// Factor 0 gives A's numbers and 1 gives B's; the two limits and the value are each
        /// blended separately and truncated toward zero, e.g. values 100 and 900 at factor 0.5 give
        /// 500. Set then orders and clamps the results.
        /// </summary>
        public static GP_Gene Interpolate(GP_Gene A, GP_Gene B, double factor)
        {
            if (A == null) throw new ArgumentNullException("A");
            if (B == null) throw new ArgumentNullException("B");

            // interpolate the limits and values
            int minimum = (int)(A.LowerLimit + factor * (B.LowerLimit - A.LowerLimit));
            int maximum = (int)(A.UpperLimit + factor * (B.UpperLimit - A.UpperLimit));
            int value = (int)(A.Value + factor * (B.Value - A.Value));

            GP_Gene result = new GP_Gene();
            result.Set(value, minimum, maximum);
            return result;
        } 
        #endregion

        /// <summary>
        /// Gene value (normalised between min and max).
        /// </summary>
        public double NormalisedValue
        {
            get
            {
                // Value 700 in 0 to 1000 reads as 0.7; a gene whose limits coincide reads as 0,
                // which avoids dividing by zero.
                int range = m_max - m_min;
                if (range == 0) return 0.0;
                return (m_value - (double)m_min) / range;
            }
            set 
            {
                int range = m_max - m_min;
                if (range == 0)
                {
                    m_value = m_min;
                    return;
                }
                else
                {
                    // The product is truncated, then Set clamps it, so 0.25 over 0 to 1000 stores
                    // 250 and 1.2 stores 1000 rather than 1200.
                    m_value = (int)(m_min + value * range);
                    Set(m_value);
                }
            }
        }

        public int Value
        {
            get{ return m_value; }
            // Stores the value as given; unlike Set, no clamping to the limits happens here.
            set{ m_value = value; }
        }

        public int LowerLimit
        {
            get { return m_min; }
            set { m_min = value; }
        }

        public int UpperLimit
        {
            get { return m_max; }
            set { m_max = value; }
        }

        /// <summary>
        /// Compares raw values only, ignoring both genes' limits.
        /// </summary>
        public int DistanceTo(GP_Gene other)
        {
            if (other == null) throw new ArgumentNullException("other");
            return Math.Abs(other.Value - this.Value);
        }

        public void Set(int value)
        {
            Set(value, m_min, m_max);
        }
        
        public void Set(int value, int limit_0, int limit_1)
        {
            // Limits may arrive in either order; the smaller always becomes the lower one.
            m_min = Math.Min(limit_0, limit_1);
            m_max = Math.Max(limit_0, limit_1);
            m_value = value;
            
            // Clamping comes after the limits are stored, so value 1500 in 0 to 1000 becomes 1000
            // and −5 becomes 0.
            m_value = Math.Max(m_value, m_min);
            m_value = Math.Min(m_value, m_max);
        }

        internal String DebuggerDisplay
        {
            get
            {
                return string.Format("[{0}~{1}] {2}", m_min, m_max, m_value);
            }
        }
    }

    [DebuggerDisplay("{DebuggerDisplay}")]
    public class GP_Genome : List<GP_Gene>, IComparable<GP_Genome>
    {
        /// <summary>
        /// Stays Guid.Empty until a caller assigns a parent id.
        /// </summary>
        private Guid m_mother = Guid.Empty;
        private Guid m_father = Guid.Empty;
        /// <summary>
        /// Every genome, copies included, gets a fresh id here.
        /// </summary>
        private Guid m_id = Guid.NewGuid();
        private int m_offspring = 0;
        /// <summary>
        /// NaN marks the fitness as not yet set; see FitnessDefined.
        /// </summary>
        private double m_fitness = double.NaN;
        private double m_fitness_internal = double.NaN;
        /// <summary>
        /// Created on the first AddHistoryRecord call, so History returns null until then.
        /// </summary>
        private List<string> m_history = null;

        public GP_Genome()
        {
        }

        public GP_Genome(params GP_Gene[] genes)
        {
            // The given gene objects are stored as they are, not copied, so genomes built from the
            // same genes share gene instances.
            AddRange(genes);
        }

        /// <summary>
        /// Genes and history are copied entry by entry, so changing the copy leaves the source
        /// alone; the id is not copied, so the copy is a new genome with the source's parents,
        /// offspring count and fitness.
        /// </summary>
        public GP_Genome(GP_Genome other)
        {
            Capacity = other.Count;
            foreach (GP_Gene gene in other)
            {
                Add(new GP_Gene(gene));
            }

            m_mother = other.m_mother;
            m_father = other.m_father;
            m_offspring = other.m_offspring;
            m_fitness = other.m_fitness;
            m_fitness_internal = other.m_fitness_internal;
            if (other.m_history != null)
                m_history = new List<string>(other.m_history);

        }

        /// <summary>
        /// To be used in the debugger only
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal String DebuggerDisplay
        {
            get
            {
                if (FitnessDefined)
                    return string.Format("size = {0}; fitness = {1:0.00}", Count, Fitness);
                else
                    return string.Format("size = {0}; fitness = undefined", Count);
            }
        }

        /// <summary>
        /// To be used internally only.
        /// </summary>
        internal String GenomeDescription
        {
            get
            {
                string[] percents = new string[this.Count];
                // A gene at 700 in 0 to 1000 prints as 70%, giving e.g. Genes [70% · 30%].
                for (int i = 0; i < this.Count; i++) percents[i] = String.Format("{0:0}%", 100 * this[i].NormalisedValue);

                return String.Format("Genes [{0}]", String.Join(" · ", percents));
            }
        }

        public Guid GenomeId { get { return m_id; } }

        /// <summary>
        /// Mother genome record.
        /// </summary>
        public Guid MotherId
        {
            get { return m_mother; }
            set { m_mother = value; }
        }

        /// <summary>
        /// Father genome record.
        /// </summary>
        public Guid FatherId
        {
            get { return m_father; }
            set { m_father = value; }
        }

        /// <summary>
        /// Record of how many offspring (directly) this genome has produced.
        /// </summary>
        public int Offspring
        {
            get { return m_offspring; }
            set { m_offspring = value; }
        }

        public IList<string> History { get { return m_history; } }

        /// <summary>
        /// True when the genome's fitness has been set;
        /// </summary>
        public bool FitnessDefined
        {
            get 
            {
                // Both fields must be set; setting only Fitness leaves this false until something
                // such as RemapFitness copies it to FitnessInternal.
                if (Double.IsNaN(m_fitness)) return false;
                if (Double.IsNaN(m_fitness_internal)) return false;
                return true;
            }
        }

        /// <summary>
        /// The genome's fitness. Higher values are fitter.
        /// </summary>
        public double Fitness
        {
            get { return m_fitness; }
            set { m_fitness = value; }
        }

        internal double FitnessInternal
        {
            get { return m_fitness_internal; }
            set { m_fitness_internal = value; }
        }

        /// <summary>
        /// Shaped as a Predicate&lt;GP_Genome&gt;, for use with list methods such as FindAll or
        /// RemoveAll.
        /// </summary>
        public static bool IsDefinedPredicate(GP_Genome genome)
        {
            return genome.FitnessDefined;
        }

        public static bool IsUndefinedPredicate(GP_Genome genome)
        {
            return !(genome.FitnessDefined);
        }

        public void AddHistoryRecord(string record)
        {
            if (m_history == null)
            {
                m_history = new List<string>();
            }
            
            m_history.Add(record);
        }

        /// <summary>
        /// Returns the geometric distance between this genome and another.
        /// Genes are normalised between their limits before measuring the distance.
        /// </summary>
        public double Distance(GP_Genome other)
        {
            if (other == null) throw new ArgumentNullException("other");
            // Only gene counts are checked; limits may differ because each gene is normalised
            // against its own limits.
            if (other.Count != Count) throw new InvalidOperationException("Genomes are not of the same bauplan");

            double distance = 0.0;
            for (int i = 0; i < Count; i++)
            {
                double a = this[i].NormalisedValue;
                double b = other[i].NormalisedValue;
                double delta = Math.Abs(a - b);
                // Example: (0.1, 0.9) against (0.5, 0.5) sums 0.16 + 0.16 = 0.32, and the method
                // returns about 0.566.
                distance += (delta * delta);
            }

            if (distance <= 0.0) return 0.0;
            return Math.Sqrt(distance);
        }

        #region IComparable methods
        public int CompareTo(GP_Genome other)
        {
            if (other == null) throw new ArgumentNullException("other");

            // Compares FitnessInternal, not Fitness, so a genome whose Fitness alone is set still
            // sorts as undefined.
            double A = this.m_fitness_internal;
            double B = other.m_fitness_internal;

            // genomes with undefined fitness are never in a better state
            // than a genome with a defined fitness
            if (double.IsNaN(A))
            { 
                // A is undefined
                if (double.IsNaN(B)) return 0; 
                return -1;
            }

            if (double.IsNaN(B))
            { 
                // B is undefined
                return +1;
            }

            // With both defined this is plain numeric order, so an ascending sort puts the fittest
            // genome last.
            return A.CompareTo(B);
        } 
        #endregion
    }
}
