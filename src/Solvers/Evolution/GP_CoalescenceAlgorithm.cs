namespace Galapagos.Solvers.Evolution
{
	/// <summary> Algorithm to merge genomes in co-evolutions </summary>
	public enum GP_CoalescenceAlgorithm : int
	{
		/// <summary> Crossover (1D SBX) </summary>
		crossover = 1,
		/// <summary> Interpolate </summary>
		interpolate = 2,
		/// <summary> Preference </summary>
		preference = 3
	}
}
