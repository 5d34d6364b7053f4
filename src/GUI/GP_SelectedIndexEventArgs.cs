using System;

namespace Galapagos.GUI {

  public class GP_SelectedIndexEventArgs : EventArgs {

    int m_index0; // Current seleted genome.
    int m_index1; // The previously or dragged selected genome, or -1.

    /// <summary>
    /// Create a new event args object, where the selected index should not be -1.
    /// </summary>
    public GP_SelectedIndexEventArgs(int index0, int index1)
    {
      m_index0 = index0;
      m_index1 = index1;
    }

    /// <summary>
    /// Returns the selected index.
    /// </summary>
    public int SelectedIndex0
    {
      get { return m_index0; }
    }

    /// <summary>
    /// Returns the selected index.
    /// </summary>
    public int SelectedIndex1
    {
      get { return m_index1; }
    }

    /// <summary>
    /// Returns the number of items in a possible selection.
    /// </summary>
    public int SelectedCount
    {
      get { return 1 + Math.Max(m_index0, m_index1) - Math.Min(m_index0, m_index1); }
    }

    /// <summary>
    /// Returns True if both Index0 and Index1 are higher or equal to zero.
    /// </summary>
    public bool IsSelection
    {
      get { return ((m_index0 >= 0) && (m_index1 >= 0)); }
    }
  }
}
