using System;
using System.Collections.Generic;

namespace Galapagos.Solvers.Evolution
{
    /// <summary>
    /// Implements an evolutionary solver.
    /// </summary>
    public class GP_Solver
    {
        #region private members.
        GP_Species m_species = null;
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
        /// Gets or sets species for this solver.
        /// </summary>
        public GP_Species Species
        {
            get { return m_species; }
            set { m_species = value; }
        }

        /// <summary>
        /// Gets or sets solver settings for this solver.
        /// </summary>
        public GP_SolverSettings Settings
        {
            get { return m_settings; }
            set { m_settings = value; }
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
        /// You can register to this event in order to keep track of when in is called when a Genome has been solved.
        /// </summary>
        /// <remarks><para>
        /// Warning! The event handler may be called from different APARTMENTS (i.e. different main threads) - if and only if the event handler is defined to call a method in the main thread (e.g. winforms and WPF), then you should ALWAYS call Invoke() or BeginInvoke() in the main thread.        
        /// </para></remarks>
        public event GenomeSolvedEventHandler GenomeSolved;
        void PopulationGenomeSolved(object sender, GP_GenomeSolvedEventArgs e)
        {
            if (GenomeSolved == null) { return; }

            e.AssignSolver(this);

            GenomeSolved(this, e);
        }

        /// <summary>
        /// Perfomr an evolution step.
        /// </summary>
        /// <returns></returns>
        public GP_SolverInstruction Evolve()
        {
            return Evolve(0.0);
        }

        /// <summary>
        /// Perfomr an evolution step.
        /// </summary>
        /// <param name="noise">stochastic noise factor range from 0 to 1. The higher this value, the more noise you get.</param>
        /// <returns></returns>
        public GP_SolverInstruction Evolve(double noise)
        {
            if (Species == null) { throw new GP_Exception("GP_EvolutionarySolver.Species is a null reference"); }
            if (Settings == null) { throw new GP_Exception("GP_EvolutionarySolver.Settings is a null reference"); }
            if (FitnessDelegate == null){ throw new GP_Exception("GP_EvolutionarySolver.Evolve() cannot be called without a defined Fitness Delegate."); }
            if (Settings.GA_Coupling.Count == 0) { throw new GP_Exception("GP_EvolutionarySolver.Evolve() cannot be called without any defined coupling types."); }
            if(Settings.GA_Coalescence.Count == 0) { throw new GP_Exception("GP_EvolutionarySolver.Evolve() cannot be called without any defined coalescence types."); }

            // Get the last generation and compute the fitness for that generation if not already done:
            GP_Population founder_population = Species.Populations.MostRecent;
            if (founder_population == null) { throw new GP_Exception("GP_EvolutionarySolver.Evolve() cannot be called without a founder population."); }
            if (founder_population.Count == 0) { throw new GP_Exception("GP_EvolutionarySolver.Evolve() cannot be called with an empty founder population."); }

            founder_population.GenomeSolved += PopulationGenomeSolved;
            GP_ComputationResult result = founder_population.ComputeFitness(FitnessDelegate, AbortDelegate, Settings);
            founder_population.GenomeSolved -= PopulationGenomeSolved;
            if (result == GP_ComputationResult.abort) { return GP_SolverInstruction.abort; }

            GP_Population new_generation = CreateNextGeneration(founder_population, Settings.GA_InitialSize);

            // If a noise factor is present - we should use it:
            // The noise factor is a percentage of the full possible range of the genome values.
            GP_Genome g;
            if (noise > 0.0)
            {
                noise = Math.Min(noise, 1.0);

                for (int i = 0; i < new_generation.Count; i++)
                {
                    g = new_generation[i];

                    g.Fitness = double.NaN;
                    g.FitnessInternal = double.NaN;

                    // Randomly mutate the genome - we ignore the mutation settings here:
                    for (int j = 0; j < g.Count; j++)
                    {
                        g[j].NormalisedValue = g[j].NormalisedValue + GP_Galapagos.RandomValue(-0.5 * noise, 0.5 * noise);
                    }
                }
            }


            if (new_generation.BioDiversity < 0.02)
            {
                // Mutate every second genome on the off-chance that we will get a jump:
                int parameter = 0;
                double value = 0.0;
                for (int i = 1; i < new_generation.Count; i += 2)
                {
                    parameter = GP_Galapagos.RandomValue(0, new_generation[i].Count);
                    value = GP_Galapagos.RandomValue(0.0, 0.05);

                    new_generation[i][parameter].NormalisedValue += value;
                    new_generation[i].AddHistoryRecord("Genome mutated in response to low bio-diversity");
                }
            }

            new_generation.GenomeSolved += PopulationGenomeSolved;
            result = new_generation.ComputeFitness(FitnessDelegate, AbortDelegate, Settings);
            new_generation.GenomeSolved -= PopulationGenomeSolved;
            if (result == GP_ComputationResult.abort) { return GP_SolverInstruction.abort; }

            new_generation.HarvestFittest(founder_population, Settings.GA_MaintainPercentage);

            m_species.Populations.Add(new_generation);

            if (m_species.Populations.Count >= Settings.GA_FruitlessLimit)
            {
                int i_this = m_species.Populations.Count - 1;
                int i_before = i_this - Settings.GA_FruitlessLimit;

                if (i_before >= 0)
                {
                    double fitness_before = m_species.Populations[i_before].MaximumFitness;
                    double fitness_this = m_species.Populations[i_this].MaximumFitness;

                    if (fitness_this == fitness_before) { return GP_SolverInstruction.terminate; }
                }
            }

            g = new_generation.FittestGenome;
            if(g != null && Settings.IsFitnessGoodEnough(g.Fitness))
            {
                return GP_SolverInstruction.complete;
            }

            return GP_SolverInstruction.@continue;
        }
        #endregion

        #region private members

        GP_Population CreateNextGeneration(GP_Population founder_population)
        {
            return CreateNextGeneration(founder_population, founder_population.Count);
        }

        GP_Population CreateNextGeneration(GP_Population founder_population, int size)
        {
            // Create couples using the coupling strategies:
            List<GP_Couple> couples = CreateCouples(founder_population, size);

            // Create offspring from couples using the coalescence strategies:
            List<GP_Genome> offspring = CreateOffspring(couples, founder_population);

            // Create next generation from offspring using the mutation strategies:
            GP_Population offspring_population = new GP_Population(founder_population.Species);
            offspring_population.AddRange(offspring);
            offspring_population.Mutate(Settings.GA_Mutations);

            for (int i = 0; i < offspring_population.Count; i++)
            {
                if (!CreateUniqueGenome(offspring_population[i]))
                {
                    offspring_population[i].AddHistoryRecord("Genome could not be made unique.");
                }
            }
            
            return offspring_population;
        }

        bool CreateUniqueGenome(GP_Genome genome)
        {
            for (int attempt = 0; attempt < 1000; attempt++)
            {
                if (!m_species.GenomeTable.Contains(genome, true))
                {
                    return true;
                }
                
                genome.AddHistoryRecord("Genome was mutated to avoid collision");
                int parameter = GP_Galapagos.RandomValue(0, genome.Count);

                // Also compute a normalised range for the current parameter:
                int range = genome[parameter].UpperLimit - genome[parameter].LowerLimit;
                range = (int)(range * 0.01);
                range = Math.Max(range, 1);
                range = GP_Galapagos.RandomValue(1, range);

                if (GP_Galapagos.RandomValue() < 0.5)
                {
                    genome[parameter].Set(genome[parameter].Value + range);
                }
                else
                {
                    genome[parameter].Set(genome[parameter].Value - range);
                }

            }
            
            return false;
        }

        List<GP_Couple> CreateCouples(GP_Population founder_population, int size)
        {
            List<GP_Couple> couple = new List<GP_Couple>();

            // Distribute this sub-size to all coupling types:
            int size_cell = size / Settings.GA_Coupling.Count;

            for (int i = 0; i < Settings.GA_Coupling.Count; i++)
            {
                int size_type = 0;
                if (i == Settings.GA_Coupling.Count - 1)
                {
                    // The last type recieves any remaining couples:
                    size_type = size - couple.Count;
                }
                else
                {
                    size_type = Math.Min(size_cell, size - couple.Count);
                }

                List<GP_Couple> intermediate_couple = Settings.GA_Coupling[i].CreateCouples(
                    founder_population, 
                    Settings.GA_InbreedingFactor, 
                    size_type);

                if (intermediate_couple != null)
                {
                    couple.AddRange(intermediate_couple);
                }
            }

            return couple;
        }

        List<GP_Genome> CreateOffspring(IList<GP_Couple> couples, GP_Population population)
        {
            List<GP_Genome> offspring = new List<GP_Genome>(couples.Count);

            int coalesce_index = -1;
            for (int i = 0; i < couples.Count; i++)
            {
                coalesce_index++;
                coalesce_index %= Settings.GA_Coalescence.Count;

                // Loop over all coalescence strategies in turn, trying to solve it

                GP_Genome mother, father, child;
                int mother_index, father_index;

                mother_index = population.IndexOf(couples[i].Mother);
                father_index = population.IndexOf(couples[i].Father);

                if (mother_index >= 0 && father_index >= 0)
                {
                    mother = population[mother_index];
                    father = population[father_index];

                    child = Settings.GA_Coalescence[coalesce_index].Coalesce(mother, father);

                    if (child != null)
                    {
                        mother.Offspring++;
                        father.Offspring++;
                        offspring.Add(child);
                    }
                }
            }

            return offspring;
        }

        #endregion
    }
}
