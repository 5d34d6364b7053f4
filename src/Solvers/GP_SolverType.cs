using System;

namespace Galapagos.Solvers
{
	/// <summary> Type of the solver </summary>
	public enum GP_SolverType : int
	{
		/// <summary> Undefined solver </summary>
		None = 0,
		/// <summary> Genetic algorithm </summary>
		GA = 1,
		/// <summary> Simulated annealing </summary>
		SA = 2,
		/// <summary> Local search </summary>
		LS = 3
	}
}
