using System;
using System.Collections.Generic;
using System.Xml;
using System.ComponentModel;


namespace Galapagos.Solvers.Evolution
{
  /// <summary>
  /// Automates coupling on a population.
  /// </summary>
  public class GP_Coupling
  {
    #region [Members]

    private GP_CouplingAlgorithm m_algorithm = GP_CouplingAlgorithm.biased;
    private int m_bias = 2;  // Bias is between 1 and 10.
    private int m_inclusion = 25;  // Inclusion factor is a percentage (between 5 and 100);

    #endregion


    #region [Constructors]
    public GP_Coupling() { }
    public GP_Coupling(GP_CouplingAlgorithm alg, int bias, int inclusion)
    {
      m_algorithm = alg;
      m_bias = bias;
      m_inclusion = inclusion;
    }
    public GP_Coupling(GP_Coupling other)
    {
      this.m_algorithm = other.m_algorithm;
      this.m_bias = other.m_bias;
      this.m_inclusion = other.m_inclusion;
    }
    #endregion

    #region [Properties]
    /// <summary>
    /// Gets or sets the algorithm to use during coupling.
    /// </summary>
    [Category("Coupling"), DisplayName("Algorithm"), Description("Gets or sets the algorithm to use during coupling.")]
    public GP_CouplingAlgorithm Algorithm
    {
      get { return m_algorithm; }
      set { m_algorithm = value; }
    }

    /// <summary>
    /// The bias factor determines to what extend a fitter individual has a higher chance
    /// of parenthood than a less fit individual. A factor of one indicates no bias, higher
    /// factors indicate stronger bias. Only valid when <see cref="GP_Coupling.Algorithm"/>
    /// is set to <b>biased</b>.
    /// </summary>
    [Category("Coupling"), DisplayName("Bias Factor"), Description("The bias factor determines to what extend a fitter individual has a higher chance " +
      "of parenthood than a less fit individual. A factor of one indicates no bias, higher factors indicate " +
      "stronger bias.")]
    public int Bias
    {
      get { return m_bias; }
      set { m_bias = value; m_bias = Math.Max(m_bias, 1); m_bias = Math.Min(m_bias, 10); }
    }

    /// <summary>
    /// The inclusion percentage determines the size the original population that makes the cut. Valid values
    /// range from 5% to 100%. Only applies to <b>exclusive</b> coupling and <b>inbreeding</b> mode.
    /// </summary>
    [Category("Coupling"), DisplayName("Inclusion"), Description("The inclusion percentage determines the size the original population that makes the cut. Valid values " +
     "range from 5% to 100%.")]
    public int InclusionFactor
    {
      get { return m_inclusion; }
      set { m_inclusion = value; m_inclusion = Math.Min(m_inclusion, 100); m_inclusion = Math.Max(m_inclusion, 5); }
    }
    #endregion

    #region [Methods]
    public List<GP_Couple> CreateCouples(IList<GP_Genome> population, int inbreeding, int amount)
    {
      switch (m_algorithm)
      {
        case GP_CouplingAlgorithm.isotropic:
          return CreateCouples_Isotropic(population, inbreeding, amount);
        case GP_CouplingAlgorithm.exclusive:
          return CreateCouples_Exclusive(population, inbreeding, amount);
        case GP_CouplingAlgorithm.biased:
          return CreateCouples_Biased(population, inbreeding, amount);
      }
      return null;
    }

    private List<GP_Couple> CreateCouples_Isotropic(IList<GP_Genome> population, int inbreeding, int amount)
    {
      if (population.Count == 0) return null;

      List<GP_Couple> couples = new List<GP_Couple>(amount);
      while (couples.Count < amount)
      {
        int male = GP_Galapagos.RandomValue(0, population.Count);
        GP_Couple couple = FindMate(population, male, inbreeding);
        if (couple.IsValid) couples.Add(couple);
      }

      return couples;
    }
    private List<GP_Couple> CreateCouples_Exclusive(IList<GP_Genome> population, int inbreeding, int amount)
    {
      if (population.Count == 0) return null;
      if (population.Count <= 2) return CreateCouples_Isotropic(population, inbreeding, amount);

      // Find the size of the
      // population that gets eliminated.
      int excluded = Convert.ToInt32(population.Count * 0.01 * (100 - InclusionFactor));
      excluded = Math.Min(excluded, population.Count - 2);
      excluded = Math.Max(excluded, 0);

      List<GP_Genome> pool = new List<GP_Genome>();
      pool.AddRange(population);
      pool.Sort();
      pool.RemoveRange(0, excluded);

      List<GP_Couple> couples = new List<GP_Couple>(amount);
      while (couples.Count < amount)
      {
        int male = GP_Galapagos.RandomValue(0, pool.Count);
        GP_Couple couple = FindMate(pool, male, inbreeding);
        if (couple.IsValid) couples.Add(couple);
      }

      return couples;
    }
    private List<GP_Couple> CreateCouples_Biased(IList<GP_Genome> population, int inbreeding, int amount)
    {
      if (population.Count == 0) return null;
      if (population.Count <= 2) return CreateCouples_Isotropic(population, inbreeding, amount);

      List<GP_Genome> pool = new List<GP_Genome>();
      pool.AddRange(population);
      pool.Sort();

      List<GP_Couple> couples = new List<GP_Couple>(amount);
      while (couples.Count < amount)
      {
        int male = (int)(Math.Pow(GP_Galapagos.RandomValue(0.0, 1.0), 1.0 / m_bias) * pool.Count);
        male = Math.Max(male, 0);
        male = Math.Min(male, pool.Count - 1);

        GP_Couple couple = FindMate(pool, male, inbreeding);
        if (couple.IsValid) couples.Add(couple);
      }

      return couples;
    }

    protected void RandomIndices(int max, out int index0, out int index1)
    {
      if (max <= 0)
      {
        index0 = 0;
        index1 = 0;
        return;
      }
      if (max == 1)
      {
        if (GP_Galapagos.Random.NextDouble() < 0.5)
        {
          index0 = 0;
          index1 = 1;
        }
        else
        {
          index0 = 1;
          index1 = 0;
        }
        return;
      }

      index0 = GP_Galapagos.Random.Next(0, max);
      index1 = GP_Galapagos.Random.Next(0, max);
      if (index0 == index1) RandomIndices(max, out index0, out index1);
    }

    protected GP_Couple FindMate(IList<GP_Genome> population, int mate_index, int inbreeding)
    {
      // Population must be sorted for all this to make sense

      // There's a 2% chance this will be an outcrossing system,
      // regardless of what inbreeding is set to.
      if (GP_Galapagos.RandomValue() < 0.02) inbreeding = -GP_Galapagos.RandomValue(85, 100);

      if (population.Count == 0) return GP_Couple.Invalid;
      if (population.Count == 1) return new GP_Couple(population[0], population[0]);
      if (population.Count == 2) return new GP_Couple(population[0], population[1]);

      // Compute the distance to all other individuals.
      double[] dist = new double[population.Count];
      int[] indices = new int[population.Count];

      // Create a list of all indices and corresponding distances.
      for (int i = 0; i < population.Count; i++)
      {
        double distance = double.MinValue;
        if (i != mate_index)
        {
          if (population[i].FitnessDefined) distance = population[mate_index].Distance(population[i]);
          else distance = double.MaxValue;
        }
        indices[i] = i;
        dist[i] = distance;
      }

      // Sort list by means of distance
      Array.Sort(dist, indices);

      // Constraint 0.0 < factor < 0.5 --> partner close to mate / far away from mate
      // Constraint 0.5 < factor < 1.0 --> partner far away from mate / close to mate
      double coupling_factor = 0.01 * (0.5 * -inbreeding + 50.0);

      int min = (int)((coupling_factor - 0.2) * dist.Length);
      int max = (int)((coupling_factor + 0.2) * dist.Length);

      min = Math.Max(min, 1);
      min = Math.Min(min, dist.Length - 1);
      max = Math.Max(max, 1);
      max = Math.Min(max, dist.Length);

      int random_index = GP_Galapagos.RandomValue(min, max);

      // Pick a label at random 
      // (starting from toi_mate and decreasing, so at most we degenerate into clonation)
      for (int i = random_index; i >= 0; i--)
      {
        random_index = i;
        if (population[indices[i]].FitnessDefined) break; // Do not mate with undefined fitness.
      }
      // Return a new couple variable
      return new GP_Couple(population[mate_index], population[indices[random_index]]);
    }
    #endregion


    #region [Serialisation]
    public void Serialize(XmlWriter writer)
    {
      writer.WriteElementString("coupling_algorithm", ((int)m_algorithm).ToString());
      writer.WriteElementString("coupling_bias", m_bias.ToString());
      writer.WriteElementString("coupling_inclusion", m_inclusion.ToString());
    }
    public void Deserialize(XmlNode node)
    {
      int int_value = 3;
      GP_SolverSettings.ParseXmlInteger(node, "coupling_algorithm", ref int_value);
      m_algorithm = ((GP_CouplingAlgorithm)int_value);
      GP_SolverSettings.ParseXmlInteger(node, "coupling_bias", ref m_bias);
      GP_SolverSettings.ParseXmlInteger(node, "coupling_inclusion", ref m_inclusion);
    }
    #endregion
  }
}
