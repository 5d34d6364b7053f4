using System;
using System.Collections.Generic;
using System.Text;

namespace Galapagos.Solvers.Evolution
{
  /// <summary>
  /// Container class for all generations of genomes. The database 
  /// of all genomes known so far is stored in this class.
  /// </summary>
  public class GP_Species
  {
    #region [Constructors]
    /// <summary>
    /// Initializes a new instance of this class.
    /// </summary>
    public GP_Species() { }
    #endregion

    #region [Properties]

    /// <summary>
    /// Gets the internal <see cref="GP_GenomeTable"/>.
    /// This will be empty until the first successful inbreeding
    /// or outbreeding run.
    /// </summary>
    internal GP_GenomeTable GenomeTable
    {
      get { return m_table; }
    }

    /// <summary>
    /// Gets the species' populations.
    /// </summary>
    public GP_PopulationList Populations
    {
      get { return m_populations; }
    }

    /// <summary>
    /// Gets the populations's current fittest genome.
    /// </summary>
    public GP_Genome FittestGenome
    {
      get
      {
        double fit = double.MinValue;
        GP_Genome winner = null;

        foreach (GP_Population pop in m_populations)
          foreach (GP_Genome genome in pop)
            if (genome.FitnessDefined && genome.FitnessInternal > fit)
            {
              fit = genome.FitnessInternal;
              winner = genome;
            }

        return winner;
      }
    }
    #endregion

    #region [Methods]
    /// <summary>
    /// Finds a genome in the database.
    /// </summary>
    /// <param name="genome">The unique instance of the genome to look for.</param>
    /// <param name="generation">Index of the population to which this genome belongs.</param>
    /// <param name="index">Inde of the genome within the population.</param>
    /// <returns>True upon success, fals otherwise.</returns>
    public bool Find(GP_Genome genome, out int generation, out int index)
    {
      return Find(genome.GenomeId, out generation, out index);
    }

    /// <summary>
    /// Finds a genome in the database.
    /// </summary>
    /// <param name="id">The <see cref="Guid"/> of the genome to look for.</param>
    /// <param name="generation">Index of the population to which this genome belongs.</param>
    /// <param name="index">Inde of the genome within the population.</param>
    /// <returns>True upon success, fals otherwise.</returns>
    public bool Find(Guid id, out int generation, out int index)
    {
      generation = -1;
      index = -1;
      for (int i = 0; i < m_populations.Count; i++)
        for (int j = 0; j < m_populations[i].Count; j++)
          if (m_populations[i][j].GenomeId.Equals(id))
          {
            generation = i;
            index = j;
            return true;
          }
      return false;
    }

    /// <summary>
    /// Creates a founder population with random genomes.
    /// This population is added to the <see cref="GP_Species.Populations"/>.
    /// </summary>
    public void CreateFounderPopulation()
    {
      m_populations.Clear();
      m_populations.Add(new GP_Population(this));
    }

    /// <summary>
    /// Creates a founder population with genomes based on a blueprint.
    /// This population is added to the <see cref="GP_Species.Populations"/>.
    /// </summary>
    /// <param name="bauplan">Blueprint to base the population on.</param>
    /// <param name="size">Amount of genomes to create.</param>
    public void CreateFounderPopulation(GP_Genome bauplan, int size) { CreateFounderPopulation(bauplan, size, 1.0); }

    /// <summary>
    /// Creates a founder population with genomes based on a blueprint.
    /// This population is added to the <see cref="GP_Species.Populations"/>.
    /// </summary>
    /// <param name="bauplan">Blueprint to base the population on.</param>
    /// <param name="size">Amount of genomes to create.</param>
    /// <param name="deviation">Allowed deviation of any one gene from the
    /// corresponding blueprint gene. Should be in the range [0, 1].
    /// For example, if the normalized blueprint gene has a value of
    /// 0.75 and the deviation is set to 0.25, the actual value of the
    /// resulting gene will range from 0.5 to 1.0.</param>
    public void CreateFounderPopulation(GP_Genome bauplan, int size, double deviation)
    {
      deviation = Math.Min(deviation, 1.0);
      deviation = Math.Max(deviation, 0.0);

      m_populations.Clear();
      GP_Population pop = new GP_Population(this);
      for (int i = 0; i < size; i++)
      {
        GP_Genome genome = new GP_Genome(bauplan);

        if (i > 0)
        {
          for (int j = 0; j < genome.Count; j++)
          {
            double min = genome[j].NormalisedValue - deviation;
            double max = genome[j].NormalisedValue + deviation;
            min = Math.Max(min, 0.0);
            max = Math.Min(max, 1.0);
            genome[j].NormalisedValue = GP_Galapagos.RandomValue(min, max);
          }
        }

        pop.Add(genome);
        m_table.Contains(genome, true); // Store fingerprint
      }
      m_populations.Add(pop);
    }

    /// <summary>
    /// Creates a string description of the entire species history.
    /// </summary>
    public string CreateDescription()
    {
      StringBuilder sb = new StringBuilder();

      sb.AppendLine("Galapagos Species Record");
      sb.AppendLine("------------------------");
      sb.AppendLine(string.Format("Created on: {0}  ({1})", DateTime.Now.ToLongDateString(), DateTime.Now.ToLongTimeString()));
      sb.AppendLine();
      sb.AppendLine();

      for (int i = 0; i < this.m_populations.Count; i++)
      {
        // Sort the genomes of this generation, fittest first.
        List<GP_Genome> sorted = new List<GP_Genome>(m_populations[i]);
        sorted.Sort();
        sorted.Reverse();

        sb.AppendLine(string.Format("Generation {0}", i + 1));
        sb.AppendLine("{");
        sb.AppendLine(string.Format("  Bio-Diversity: {0:0.000}", m_populations[i].BioDiversity));

        for (int j = 0; j < sorted.Count; j++)
        {
          sb.AppendLine(string.Format("  Genome[{0}], Fitness={1:0.00}, {2}", j, sorted[j].Fitness , sorted[j].GenomeDescription));

          if (sorted[j].History != null)
          {
            sb.AppendLine("  {");
            foreach (String s in sorted[j].History)
              sb.AppendLine(string.Format("    Record: {0}", s));
            sb.AppendLine("  }");
          }
        }

        sb.AppendLine("}");
        sb.AppendLine();
      }
      return sb.ToString();
    }
    #endregion

    #region [Members]
    GP_GenomeTable m_table = new GP_GenomeTable();
    GP_PopulationList m_populations = new GP_PopulationList();
    #endregion
  }
}
