using System;
using System.Xml;
using System.ComponentModel;

namespace Galapagos.Solvers.Evolution
{
  /// <summary>
  /// Automates mutation on a genome.
  /// </summary>
  public class GP_Mutation
  {
    #region [Members]

    GP_MutationAlgorithm m_algorithm = GP_MutationAlgorithm.point;
    int m_frequency = 25;   // 25 means one in every four genes gets mutated
    int m_point_range = 10; // A range of 10 applies to 10% of the gene limits.

    #endregion
    #region [Constructors]
    public GP_Mutation() { }
    public GP_Mutation(GP_MutationAlgorithm alg, int freq, int point_range)
    {
      m_algorithm = alg;
      m_frequency = freq;
      m_point_range = point_range;
    }
    public GP_Mutation(GP_Mutation other)
    {
      m_algorithm = other.m_algorithm;
      m_frequency = other.m_frequency;
      m_point_range = other.m_point_range;
    }
    #endregion
    #region [Properties]
    /// <summary>
    /// Gets or sets the algorithm to use during mutation.
    /// </summary>
    [Category("Mutation"), DisplayName("Algorithm"), Description("Gets or sets the algorithm to use during mutation.")]
    public GP_MutationAlgorithm Algorithm
    {
      get { return m_algorithm; }
      set { m_algorithm = value; }
    }
    /// <summary>
    /// Determines the frequency at which this mutation occurs. 
    /// A frequency of one hundred means about one in every 
    /// hundred genes gets mutated.
    /// </summary>
    [Category("Mutation"), DisplayName("Frequency"), Description("Determines the frequency at which this mutation occurs. " +
      "A frequency of 100 means about one in every hundred genes gets mutated.")]
    public int Frequency
    {
      get { return m_frequency; }
      set { m_frequency = value; m_frequency = Math.Max(m_frequency, 1); }
    }
    /// <summary>
    /// Determines the range over which point mutations are allowed to act.
    /// A range of twenty-five means the genes can be changed to up to a 
    /// quarter of the total gene limits.
    /// This value is only used during point mutation.
    /// </summary>
    [Category("Mutation"), DisplayName("Point Range"), Description("Determines the range over which point mutations are allowed to act. " +
      "A range of 25 means the genes can be changed to up to a quarter of the gene limits.")]
    public int PointRange
    {
      get { return m_point_range; }
      set { m_point_range = value; m_point_range = Math.Max(m_point_range, 1); m_point_range = Math.Min(m_point_range, 100); }
    }
    #endregion

    #region [Methods]
    public int MutateGenome(GP_Genome genome)
    {
      if (m_frequency <= 0) return 0;
      if (genome.Count == 0) return 0;

      switch (m_algorithm)
      {
        case GP_MutationAlgorithm.point:
          return MutateGenome_Point(genome);
        case GP_MutationAlgorithm.reversal:
          return MutateGenome_Reversal(genome);
        case GP_MutationAlgorithm.deletion:
          return MutateGenome_Deletion(genome);
        case GP_MutationAlgorithm.amplification:
          return MutateGenome_Amplification(genome);
      }
      return 0;
    }
    private int MutateGenome_Point(GP_Genome genome)
    {
      if (GP_Galapagos.RandomValue() > 1.0 / Frequency) return 0;

      int index = GP_Galapagos.RandomValue(0, genome.Count);

      double range = 0.01 * PointRange;
      double value_old = genome[index].NormalisedValue;
      double value_diff = GP_Galapagos.RandomValue(-range, range, 4);
      double value_new = value_old;
      value_new += value_diff;

      if (value_new == value_old) return 0;
      genome[index].NormalisedValue = value_new;
      genome.AddHistoryRecord(string.Format("Point Mutation at index {0}: {1:0.0###} -> {2:0.0###}", index, value_old, value_new));
      return 1;
    }
    // Deletion removes random components of the genome
    private int MutateGenome_Deletion(GP_Genome genome)
    {
      int count = 0;
      for (int i = genome.Count - 1; i >= 0; i--)
      {
        if (GP_Galapagos.RandomValue() > 1.0 / Frequency) continue;

        genome.RemoveAt(i);
        count++;
        genome.AddHistoryRecord(string.Format("Deletion Mutation at index {0}", i));
      }

      return count;
    }

    // Reversal picks two adjacing genes and swaps them
    private int MutateGenome_Reversal(GP_Genome genome)
    {
      int count = 0;
      for (int i = 0; i < (genome.Count - 1); i++)
      {
        if (GP_Galapagos.RandomValue() > 1.0 / Frequency) continue;

        GP_Gene duplicate0 = genome[i];
        GP_Gene duplicate1 = genome[i + 1];

        genome[i] = duplicate1;
        genome[i + 1] = duplicate0;

        count += 2;
        genome.AddHistoryRecord(string.Format("Reversal Mutation at indices {0} & {1}", i, i + 1));
      }
      return count;
    }

    // Amplification duplicates a random number of genes
    private int MutateGenome_Amplification(GP_Genome genome)
    {
      int count = 0;
      for (int i = 0; i < genome.Count; i++)
      {
        if (GP_Galapagos.RandomValue() > 1.0 / Frequency) continue;

        GP_Gene duplicate = new GP_Gene(genome[i]);
        genome.Insert(i + 1, duplicate);
        i++;

        count++;
        genome.AddHistoryRecord(string.Format("Amplification Mutation at index {0}", i - 1));
      }
      return count;
    }
    #endregion

    #region [Serialisation]
    public void Serialize(XmlWriter writer)
    {
      writer.WriteElementString("mutation_algorithm", ((int)m_algorithm).ToString());
      writer.WriteElementString("mutation_pointrange", m_point_range.ToString());
      writer.WriteElementString("mutation_frequency", m_frequency.ToString());
    }
    public void Deserialize(XmlNode node)
    {
      int int_value = 1;
      GP_SolverSettings.ParseXmlInteger(node, "mutation_algorithm", ref int_value);
      m_algorithm = ((GP_MutationAlgorithm)int_value);
      GP_SolverSettings.ParseXmlInteger(node, "mutation_pointrange", ref m_point_range);
      GP_SolverSettings.ParseXmlInteger(node, "mutation_frequency", ref m_frequency);
    }
    #endregion
  }
}
