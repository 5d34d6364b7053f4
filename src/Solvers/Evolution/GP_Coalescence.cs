using System;
using System.ComponentModel;

namespace Galapagos.Solvers.Evolution
{
  /// <summary>
  /// Automates the making of a child genome out of two parent genomes.
  /// </summary>
  public class GP_Coalescence
  {
    #region [Members]

    GP_CoalescenceAlgorithm m_algorithm = GP_CoalescenceAlgorithm.crossover;
    const double m_sbx_index = 2.0;  // Distribution index of the simulated binary crossover.
    const double m_preference = 0.75; // Chance that a gene comes from the fitter parent.

    #endregion
    #region [Constructors]
    public GP_Coalescence() { }
    public GP_Coalescence(GP_CoalescenceAlgorithm alg)
    {
      m_algorithm = alg;
    }
    #endregion
    #region [Properties]
    /// <summary>
    /// Gets or sets the algorithm to use during coalescence.
    /// </summary>
    [Category("Coalescence"), DisplayName("Algorithm"), Description("Gets or sets the algorithm to use during coalescence.")]
    public GP_CoalescenceAlgorithm Algorithm
    {
      get { return m_algorithm; }
      set { m_algorithm = value; }
    }
    #endregion

    #region [Methods]
    /// <summary>
    /// Creates a child of two genomes. The child has no fitness yet.
    /// </summary>
    public GP_Genome Coalesce(GP_Genome mother, GP_Genome father)
    {
      if (mother == null) throw new ArgumentNullException("mother");
      if (father == null) throw new ArgumentNullException("father");

      GP_Genome child = new GP_Genome();
      GP_Genome fitter = (mother.CompareTo(father) >= 0) ? mother : father;
      double factor = GP_Galapagos.RandomValue();

      for (int i = 0; i < mother.Count; i++)
      {
        if (i >= father.Count)
        {
          child.Add(new GP_Gene(mother[i]));
          continue;
        }

        switch (m_algorithm)
        {
          case GP_CoalescenceAlgorithm.crossover:
            child.Add(Crossover(mother[i], father[i]));
            break;
          case GP_CoalescenceAlgorithm.interpolate:
            child.Add(GP_Gene.Interpolate(mother[i], father[i], factor));
            break;
          case GP_CoalescenceAlgorithm.preference:
            GP_Gene other = (fitter == mother) ? father[i] : mother[i];
            child.Add(new GP_Gene((GP_Galapagos.RandomValue() < m_preference) ? fitter[i] : other));
            break;
        }
      }

      child.MotherId = mother.GenomeId;
      child.FatherId = father.GenomeId;
      return child;
    }

    // Simulated binary crossover spreads the child around the parents' normalised values.
    private GP_Gene Crossover(GP_Gene mother, GP_Gene father)
    {
      double u = GP_Galapagos.RandomValue();
      double beta;
      if (u <= 0.5) beta = Math.Pow(2.0 * u, 1.0 / (m_sbx_index + 1.0));
      else beta = Math.Pow(1.0 / (2.0 * (1.0 - u)), 1.0 / (m_sbx_index + 1.0));

      double a = mother.NormalisedValue;
      double b = father.NormalisedValue;
      if (GP_Galapagos.RandomBool()) beta = -beta;

      GP_Gene child = new GP_Gene(mother);
      child.NormalisedValue = 0.5 * ((a + b) + beta * (a - b));
      return child;
    }
    #endregion
  }
}
