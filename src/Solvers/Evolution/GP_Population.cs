using System;
using System.Collections.Generic;

namespace Galapagos.Solvers.Evolution
{
  /// <summary>
  /// Derived from <see cref="List{GP_Genome}"/>, this class represents
  /// a single generation of genomes.
  /// </summary>
  public class GP_Population : List<GP_Genome>
  {
    #region [Constructors]

    /// <summary>
    /// Initializes a new population.
    /// </summary>
    /// <param name="species">The owning species.</param>
    public GP_Population(GP_Species species) { if (species == null) throw new ArgumentNullException("species"); m_species = species; }

    /// <summary>
    /// Initializes a new population by copying another.
    /// </summary>
    /// <param name="other">The original.</param>
    public GP_Population(GP_Population other)
    {
      if (other == null) throw new ArgumentNullException("other");
      m_species = other.m_species;
      foreach (GP_Genome g in other) Add(new GP_Genome(g));
    }

    #endregion
    #region [Properties]

    /// <summary>
    /// Gets the owning <see cref="GP_Species"/>.
    /// </summary>
    public GP_Species Species { get { return m_species; } }

    /// <summary>
    /// Gets the total fitness in this population.
    /// </summary>
    public double TotalFitness
    {
      get
      {
        double tot = 0.0;
        foreach (GP_Genome individual in this)
        {
          if (individual.FitnessDefined)
            tot += individual.FitnessInternal;
        }
        return tot;
      }
    }

    /// <summary>
    /// Gets the maximum fitness in this population;
    /// </summary>
    public double MaximumFitness
    {
      get
      {
        double max = double.MinValue;
        foreach (GP_Genome individual in this)
          if (individual.FitnessDefined)
            max = Math.Max(max, individual.FitnessInternal);
        return max;
      }
    }

    /// <summary>
    /// Gets the fittest <see cref="GP_Genome"/> in this 
    /// population, or null if no such genome exists.
    /// </summary>
    public GP_Genome FittestGenome
    {
      get
      {
        double val = double.MinValue;
        GP_Genome genome = null;
        foreach (GP_Genome current in this)
        {
          if (!current.FitnessDefined) continue;
          if (current.FitnessInternal <= val) continue;

          val = current.FitnessInternal;
          genome = current;
        }
        return genome;
      }
    }

    /// <summary>
    /// Gets statistics on the population's fitness.
    /// </summary>
    public IGP_FitnessStatistics FitnessStatistics
    {
      get
      {
        GP_FitnessStatistics stats = new GP_FitnessStatistics();
        stats.Population = this;

        for (int i = 0; i < Count; i++)
        {
          if (this[i].FitnessDefined)
          {
            double fit = this[i].FitnessInternal;
            if (stats.GenomesIncluded == 0)
            {
              stats.TotalFitness = fit;
              stats.MaximumFitness = fit;
              stats.MinimumFitness = fit;
            }
            else
            {
              stats.TotalFitness += fit;
              stats.MaximumFitness = Math.Max(stats.MaximumFitness, fit);
              stats.MinimumFitness = Math.Min(stats.MinimumFitness, fit);
            }

            stats.GenomesIncluded++;
          }
          else { stats.GenomesIgnored++; }
        }

        if (stats.GenomesIncluded > 0) stats.AverageFitness = stats.TotalFitness / stats.GenomesIncluded;
        else stats.AverageFitness = double.NaN;

        if (stats.GenomesIncluded > 1)
        {
          double temp = 0.0;
          for (int i = 0; i < Count; i++)
            if (this[i].FitnessDefined)
            {
              double delta = stats.AverageFitness - this[i].FitnessInternal;
              temp += delta * delta;
            }
          stats.FitnessDeviation = Math.Sqrt(temp / stats.GenomesIncluded);
        }

        return stats;
      }
    }

    /// <summary>
    /// Gets the bio-diversity index of the population. 
    /// This method considers solutions computed so far.
    /// </summary>
    public double BioDiversity
    {
      get
      {
        if (this.Count < 2) return 0.0; // Mono-clone... :)

        double diversity = 0.0;
        int counter = 0;

        for (int j = 0; j < this[0].Count; j++)
        {
          double min, max;
          if (!GeneDiversity(j, out min, out max)) continue;
          diversity += (max - min);
          counter++;
        }

        if (counter == 0) return 0.0;
        else return diversity / counter;
      }
    }
    #endregion

    #region [Events]
    public delegate void GenomeSolvedEventHandler(object sender, GP_GenomeSolvedEventArgs e);
    public event GenomeSolvedEventHandler GenomeSolved;
    #endregion

    #region [Methods]
    private bool GeneDiversity(int index, out double min, out double max)
    {
      min = double.MaxValue;
      max = double.MinValue;

      bool found = false;

      for (int i = 0; i < this.Count; i++)
      {
        if (index >= this[i].Count) continue;
        double val = this[i][index].NormalisedValue;
        if (double.IsNaN(val)) continue;

        min = Math.Min(min, val);
        max = Math.Max(max, val);
        found = true;
      }

      return found;
    }

    /// <summary>
    /// Finds a genome by id.
    /// </summary>
    /// <param name="id">The genome's id.</param>
    /// <returns>Index of the genome or -1 if no genome can be found.</returns>
    public int IndexOf(Guid id)
    {
      for (int i = 0; i < this.Count; i++)
        if (this[i].GenomeId.Equals(id))
          return i;
      return -1;
    }

    /// <summary>
    /// Attempts to compute fitness of all elements in the population that
    /// do not yet have a fitness value.
    /// </summary>
    /// <param name="fitnessFunction">The objective function.</param>
    /// <param name="abortDelegate">Optional abortion delegate.</param>
    /// <param name="settings">Solver settings for remapping fitness.</param>
    public GP_ComputationResult ComputeFitness(GP_FitnessDelegate fitnessFunction, GP_AbortDelegate abortDelegate, GP_SolverSettings settings)
    {
      if (fitnessFunction == null) throw new ArgumentNullException("func_fitness");
      if (settings == null) throw new ArgumentNullException("settings");

      foreach (GP_Genome individual in this)
      {
        if (individual.FitnessDefined) continue;

        fitnessFunction(individual);
        settings.RemapFitness(individual);

        if (GenomeSolved != null)
          GenomeSolved(this, new GP_GenomeSolvedEventArgs(individual));

        if (abortDelegate != null && abortDelegate())
          return GP_ComputationResult.abort;
      }
      return GP_ComputationResult.success;
    }

    /// <summary>
    /// Mutates all genomes in the population using the
    /// specified mutation algorithms.
    /// </summary>
    /// <param name="mutations">List of mutations.</param>
    internal void Mutate(IEnumerable<GP_Mutation> mutations)
    {
      if (mutations == null)
        throw new ArgumentNullException("mutations");

      foreach (GP_Mutation mutation in mutations)
        if (mutation != null)
          Mutate(mutation);
    }

    /// <summary>
    /// Mutates all genomes in the population using the
    /// specified mutation algorithm.
    /// </summary>
    /// <param name="mutation">A mutation.</param>
    internal void Mutate(GP_Mutation mutation)
    {
      if (mutation == null)
        throw new ArgumentNullException("mutation");

      foreach (GP_Genome genome in this)
        mutation.MutateGenome(genome);
    }

    /// <summary>
    /// Affects the percentage of fittest guys from a given collection genes
    /// that are harvested and stored in the current population. This has only
    /// an effect in outbreeding, since the inbreeding population is formed
    /// out of its own population.
    /// There needs to be at least one genome in the current population.
    /// </summary>
    /// <param name="collection">Collection of genomes that the fit ones should be harvested from.</param>
    /// <param name="percentage">What fraction of the new population should be replaced by better genomes. This is in percent.</param>
    /// <returns>Number of genomes that were imported into the current population.</returns>
    internal int HarvestFittest(IEnumerable<GP_Genome> collection, int percentage)
    {
      // Validate range
      if (collection == null) return 0;
      if (percentage <= 0) return 0;
      if (percentage > 100) percentage = 100;

      int genes_requested = (int)(0.01 * percentage * this.Count);
      genes_requested = Math.Max(genes_requested, 1);

      List<GP_Genome> my_pop = new List<GP_Genome>(); // My genomes
      List<GP_Genome> or_pop = new List<GP_Genome>(); // Genes from original pop

      my_pop.AddRange(this);
      or_pop.AddRange(collection);
      or_pop.RemoveAll(GP_Genome.IsUndefinedPredicate);

      if (or_pop.Count == 0) return 0;

      my_pop.Sort();
      or_pop.Sort();
      or_pop.Reverse();

      int count = 0;
      int mine = 0;
      int other = 0;

      while (mine < my_pop.Count && mine < genes_requested && other < or_pop.Count)
      {
        if (or_pop[other].FitnessInternal > my_pop[mine].FitnessInternal)
        {
          my_pop[mine] = new GP_Genome(or_pop[other]);
          my_pop[mine].Offspring = 0;
          my_pop[mine].AddHistoryRecord("Genome carried over from previous generation.");
          mine++;
          other++;
          count++;
        }
        else break;
      }

      this.Clear();
      this.AddRange(my_pop);
      this.Sort();

      return count;
    }

    /// <summary>
    /// Retains only the top genomes sorted by their fitness.
    /// </summary>
    /// <param name="amount">Number of genomes to retain.</param>
    public void RetainFittest(int amount)
    {
      if (amount <= 0) { this.Clear(); return; }
      if (amount >= Count) return;

      List<GP_Genome> elite = new List<GP_Genome>(this);
      elite.Sort(); elite.Reverse();
      this.Clear();
      this.AddRange(elite.GetRange(0, amount));
    }

    #endregion

    #region [Members]
    GP_Species m_species;
    #endregion
  }
}
