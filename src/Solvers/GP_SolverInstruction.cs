using Galapagos.Solvers.Evolution;

namespace Galapagos.Solvers
{
	/// <summary> Possible results during generation/iteration </summary>
	public enum GP_SolverInstruction
	{
		/// <summary> Abort current generation, working in overwrite mode </summary>
		abort = 0,
		/// <summary> Continue generation, no matter what </summary>
		@continue = 1,
		/// <summary> Complete generation, then interrupt </summary>
		complete = 2,
		/// <summary> Abort generation and stop solver </summary>
		terminate = 3
	}
}
