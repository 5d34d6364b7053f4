using System.Windows.Forms;

namespace Galapagos.Solvers
{
	/// <summary> Result of computing a fitness in a Galapagos generation </summary>
	public enum GP_ComputationResult : int
	{
		/// <summary> Computation/generation succeeded </summary>
		success = 0,
		/// <summary> Computation/generation failed </summary>
		failure = 1,
		/// <summary> Computation/generation aborted </summary>
		abort = 2
	}
}
