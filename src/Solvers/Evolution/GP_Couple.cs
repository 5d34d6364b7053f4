namespace Galapagos.Solvers.Evolution
{
  /// <summary>
  /// Two genomes that have been paired up to have a child.
  /// </summary>
  public class GP_Couple
  {
    #region [Members]
    GP_Genome m_mother;
    GP_Genome m_father;
    #endregion

    #region [Constructors]
    public GP_Couple(GP_Genome mother, GP_Genome father)
    {
      m_mother = mother;
      m_father = father;
    }
    #endregion

    #region [Properties]
    /// <summary>
    /// Gets the couple that has no parents.
    /// </summary>
    public static GP_Couple Invalid
    {
      get { return new GP_Couple(null, null); }
    }

    public GP_Genome Mother
    {
      get { return m_mother; }
    }
    public GP_Genome Father
    {
      get { return m_father; }
    }

    /// <summary>
    /// Gets whether both parents are present.
    /// </summary>
    public bool IsValid
    {
      get { return (m_mother != null) && (m_father != null); }
    }
    #endregion
  }
}
