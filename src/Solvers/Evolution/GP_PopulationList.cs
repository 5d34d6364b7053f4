using System.Collections.Generic;

namespace Galapagos.Solvers.Evolution
{
  /// <summary>
  /// Represents the historical record of all generations.
  /// </summary>
  public class GP_PopulationList : List<GP_Population>
  {
    public GP_PopulationList() { }
    public GP_PopulationList(int initial_capacity) : base(initial_capacity) { }

    /// <summary>
    /// Gets the most recent(!) generation.
    /// </summary>
    public GP_Population MostRecent
    {
      get { return (Count == 0) ? null : this[Count - 1]; }
    }
  }
}
