namespace Galapagos.Solvers.Evolution
{
	/// <summary> Enumeration for mutation algorithms </summary>
	public enum GP_MutationAlgorithm : int
	{
		/// <summary> Point mutation </summary>
		point = 1,
		/// <summary> Deletion </summary>
		deletion = 2,
		/// <summary> Amplification </summary>
		amplification = 3,
		/// <summary> Reversal </summary>
		reversal = 4
	}
}
