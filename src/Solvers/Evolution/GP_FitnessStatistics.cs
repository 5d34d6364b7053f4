/*
 * Holds one snapshot of a population's fitness, filled by GP_Population.FitnessStatistics, which
 * counts genomes with and without fitness, tracks total, minimum and maximum, then derives mean
 * and deviation; FormatStatistics renders it as text.
 */
using System.Text;

namespace Galapagos.Solvers.Evolution
{
  /// <summary>
  /// Container class for fitness statistics.
  /// </summary>
  public class GP_FitnessStatistics : IGP_FitnessStatistics
  {
    #region [Implementation of IGP_FitnessStatistics]
    GP_Population m_pop;
    int m_inc;
    int m_ign;
    double m_tot_fitness;
    /// <summary>
    /// Min and max start at opposite extremes, so a snapshot with no included genome shows MaxValue
    /// as minimum and MinValue as maximum; the population overwrites both with the first defined
    /// fitness.
    /// </summary>
    double m_min_fitness = double.MaxValue;
    double m_max_fitness = double.MinValue;
    /// <summary>
    /// The population sets this to NaN when no genome has fitness; deviation stays zero unless at
    /// least two do.
    /// </summary>
    double m_avg_fitness;
    double m_deviation;
    #endregion

    #region [Properties]
    public GP_Population Population
    {
      get { return m_pop; }
      set { m_pop = value; }
    }
    public int GenomesIncluded
    {
      get { return m_inc; }
      set { m_inc = value; }
    }
    public int GenomesIgnored
    {
      get { return m_ign; }
      set { m_ign = value; }
    }
    public double TotalFitness
    {
      get { return m_tot_fitness; }
      set { m_tot_fitness = value; }
    }
    public double MinimumFitness
    {
      get { return m_min_fitness; }
      set { m_min_fitness = value; }
    }
    public double MaximumFitness
    {
      get { return m_max_fitness; }
      set { m_max_fitness = value; }
    }
    public double AverageFitness
    {
      get { return m_avg_fitness; }
      set { m_avg_fitness = value; }
    }
    public double FitnessDeviation
    {
      get { return m_deviation; }
      set { m_deviation = value; }
    }
    #endregion

    /// <summary>
    /// Figures print to two decimals; the ignored count and total are left out.
    /// </summary>
    public string FormatStatistics()
    {
      StringBuilder builder = new StringBuilder();

      builder.AppendLine("+--------------------------------+");
      builder.AppendLine(string.Format("Genomes included: {0}", GenomesIncluded));
      builder.AppendLine(string.Format("   Maximum fitness: {0:0.00}", MaximumFitness));
      builder.AppendLine(string.Format("   Average fitness: {0:0.00}", AverageFitness));
      builder.AppendLine(string.Format("   Minimum fitness: {0:0.00}", MinimumFitness));
      builder.AppendLine(string.Format("   Fitness deviation: {0:0.00}", FitnessDeviation));

      return builder.ToString();
    }
  }
}
