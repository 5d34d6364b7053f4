using Galapagos.Solvers.Evolution;

namespace Galapagos.Solvers
{
	/// <summary> Fitness function delegate </summary>
	/// <param name="genome"> Trial to evaluate, must write fitness </param>
	public delegate void GP_FitnessDelegate( GP_Genome genome );
}
