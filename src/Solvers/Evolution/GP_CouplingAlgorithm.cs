namespace Galapagos.Solvers.Evolution
{
	/// <summary> Algorithm used to couple parents in co-evolution </summary>
	public enum GP_CouplingAlgorithm : int
	{
		/// <summary> Isotropic </summary>
		isotropic = 1,
		/// <summary> Exclusive </summary>
		exclusive = 2,
		/// <summary> Biased </summary>
		biased = 3
	}
}
