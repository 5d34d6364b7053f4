using System;

namespace Galapagos.Solvers.Annealing
{
    public class GP_Solver
    {
        #region private members

        double m_energy ;
        GP_History m_history = new GP_History();
        GP_DensitySearch m_searchSpace;       
        GP_AbortDelegate m_abort_delegate = null;
        GP_FitnessDelegate m_fitness_delegate = null;
        GP_SolverSettings m_settings = GP_SolverSettings.Default;
        #endregion

        #region public members

        /// <summary>
        /// Represents the method that handles a solved genome.
        /// </summary>
        public delegate void GenomeSolvedEventHandler(object sender, GP_GenomeSolvedEventArgs e);

        /// <summary>
        /// Gets or sets history log for this solver.
        /// </summary>
        public GP_History History
        {
            get { return m_history; }
            set
            {
                if (value == null)
                {
                    m_history = new GP_History();
                    return;
                }

                m_history = value;                 
            }
        }

        /// <summary>
        /// Gets or sets annealing settings for this solver.
        /// </summary>
        public GP_SolverSettings Settings
        {
            get 
            {
                return m_settings;
            }
            set
            {
                if (value == null)
                {
                    m_settings = GP_SolverSettings.Default;
                    return;
                }

                m_settings = value; 
            }
        }

        /// <summary>
        /// Gets or sets method without any parameters that will be called while solving in order to verify whether or not a solution should be found.
        /// </summary>
        public GP_AbortDelegate AbortDelegate
        {
            get { return m_abort_delegate; }
            set { m_abort_delegate = value; }
        }

        /// <summary>
        /// Gets or sets method that is responsible for attributing a fitness value to any Genome passed to it.
        /// </summary>
        public GP_FitnessDelegate FitnessDelegate
        {
            get { return m_fitness_delegate; }
            set { m_fitness_delegate = value; }
        }

        /// <summary>
        /// Gets the current temperature of the annealing system. The temperature ranges between 0 and 100.
        /// </summary>
        public double CurrentTemperature
        {
            get
            {
                return m_energy * 100.0;
            }
        }

        /// <summary>
        /// You can register to this event in order to keep track of when in is called when a Genome has been solved.
        /// </summary>
        /// <remarks><para>
        /// Warning! The event handler may be called from different APARTMENTS (i.e. different main threads) - if and only if the event handler is defined to call a method in the main thread (e.g. winforms and WPF), then you should ALWAYS call Invoke() or BeginInvoke() in the main thread.        
        /// </para></remarks>
        public event GenomeSolvedEventHandler GenomeSolved;

        /// <summary>
        /// Clears the internal history of this annealing solver instance. Calling <see cref="Anneal"/> will henceforth restart the search from scratch.
        /// </summary>
        public void Clear()
        {
            History = null;
            m_searchSpace = null;
        }

        /// <summary>
        /// Perform an annealing step and return an instruction.
        /// </summary>
        public GP_SolverInstruction Anneal(GP_Genome hint)
        {
            
            if (History == null)
            {
                throw new GP_Exception("GP_AnnealingSolver.History is a null reference");
            }
            if (Settings == null)
            {
                throw new GP_Exception("GP_AnnealingSolver.Settings is a null reference");
            }
            if (FitnessDelegate == null)
            {
                throw new GP_Exception("GP_AnnealingSolver.Anneal() cannot be called without a defined Fitness Delegate.");
            }

            if (hint == null && m_searchSpace == null)
            {
                throw new GP_Exception("GP_AnnealingSolver.Anneal() must have a genome hint the first time it is called");
            }



            if (m_searchSpace == null)
            {
                m_searchSpace = new GP_DensitySearch(hint.Count);
                m_searchSpace.SetMinMaxFromGenome(hint);
                m_searchSpace.AddGenome(hint);
                
            }
            

            GP_Genome current = hint;

            if (current == null)
            {
                current = m_searchSpace.FindIsolatedGenome(GP_DensitySearchMethod.NearestNeighbour);
            }
            
            if (!current.FitnessDefined)
            {
                FitnessDelegate(current);
                Settings.RemapFitness(current);

                if (GenomeSolved != null)
                {
                    GenomeSolved(this, new GP_GenomeSolvedEventArgs(this, current));
                }
            }

            m_energy = Settings.SA_InitialEnergyInternal;

            double[] per_generation_range = new double[2];
            per_generation_range[0] = current.FitnessInternal;
            per_generation_range[1] = current.FitnessInternal;
            int index = 0;

            m_history.StartLineage(current, m_energy);

            while (m_energy >= 1e-32)
            {
                if (AbortDelegate != null)
                {
                    if (AbortDelegate())
                    {
                        return GP_SolverInstruction.abort;
                    }
                }

                GP_Genome neighbour = CreateAnnealingNeighbour(current, m_energy);
                FitnessDelegate(neighbour);
                Settings.RemapFitness(neighbour);

                per_generation_range[0] = Math.Min(per_generation_range[0], neighbour.FitnessInternal);
                per_generation_range[1] = Math.Max(per_generation_range[1], neighbour.FitnessInternal);
                
                if (neighbour.FitnessInternal > current.FitnessInternal)
                {
                    // We've found a better genome:
                    index = m_history.ContinueLineage(neighbour, index, m_energy);

                    current = neighbour;
                    neighbour = null;

                    if (GenomeSolved != null)
                    {
                        GenomeSolved(this, new GP_GenomeSolvedEventArgs(this, current));
                    }
                }
                else
                {
                    double dif = current.FitnessInternal - neighbour.FitnessInternal;
                    
                    if (per_generation_range[1] - per_generation_range[0] < 1e-64)
                    {
                        dif = 0.5;
                    }else{
                        dif /= per_generation_range[1] - per_generation_range[0];
                    }
                    
                    double probability = Math.Exp(-dif / m_energy);

                    if (GP_Galapagos.RandomValue() < probability)
                    {
                        // We go for a drift:
                        index = m_history.ContinueLineage(neighbour, index, m_energy);

                        current = neighbour;
                        neighbour = null;

                        if (GenomeSolved != null)
                        {
                            GenomeSolved(this, new GP_GenomeSolvedEventArgs(this, current));
                        }
                    }
                    else
                    {
                        // We reject the new hypothesis and continue the history track:
                        m_history.ContinueLineage(neighbour, index, m_energy);

                        if (GenomeSolved != null)
                        {
                            GenomeSolved(this, new GP_GenomeSolvedEventArgs(this, neighbour));
                        }
                        neighbour = null;
                    }
                }

                if (Settings.IsFitnessGoodEnough(current.Fitness))
                {
                    // We've found a sufficiently perfect solution:
                    return GP_SolverInstruction.complete;
                }

                // Do an energy decay:
                m_energy = m_energy * Settings.SA_EnergyDecay;
            }

            return GP_SolverInstruction.@continue;
        }
        #endregion

        #region private methods

        GP_Genome CreateAnnealingNeighbour(GP_Genome from, double energy)
        {
            GP_Genome neighbour = new GP_Genome(from);
            int[] indexes = new int[neighbour.Count];

            for (int i = 0; i < neighbour.Count; i++)
            {
                indexes[i] = i;
            }
            double[] keys = new double[neighbour.Count];
            for (int i = 0; i < neighbour.Count; i++)
            {
                keys[i] = GP_Galapagos.RandomValue();
            }
            Array.Sort<double, int>(keys, indexes);

            energy = Math.Min(energy, 1.0);
            energy = Math.Max(energy, 1e-32);
            double emod = -Math.Log10(energy);
            double emodn = 1.0 / (1.0 + emod);
            int eclassmax = (int)(Math.Max(1.0, Math.Min(emod * 0.5, 10.0)));

            foreach (int i in indexes)
            {
                double value = neighbour[i].NormalisedValue;
                double offset = GP_Galapagos.RandomValue(-emodn, emodn, eclassmax);

                value = value + offset;
                value = Math.Max(value, 0.0);
                value = Math.Min(value, 1.0);
                neighbour[i].NormalisedValue = value;

                if (GP_Galapagos.RandomValue(0, 100) > Settings.SA_DriftRate)
                {
                    break;
                }
            }

            CreateUniqueGenome(neighbour);

            return neighbour;
        }

        bool CreateUniqueGenome(GP_Genome genome)
        {
            bool firstattempt = true;

            for (int attempt = 0; attempt < 1000; attempt++)
            {
                if (!m_history.ContainsGenome(genome))
                {
                    return  true;
                }

                if (firstattempt)
                {
                    genome.AddHistoryRecord("Genome was mutated to avoid collision");
                    firstattempt = false;
                }
                int parameter = GP_Galapagos.RandomValue(0, genome.Count);

                if (GP_Galapagos.RandomBool())
                {
                    genome[parameter].Set(genome[parameter].Value + 1  );
                }
                else
                {
                    genome[parameter].Set(genome[parameter].Value - 1);
                }

            }


            return false;
        }
        #endregion

    }
}
