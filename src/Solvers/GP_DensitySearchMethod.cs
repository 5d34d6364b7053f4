//  GP_DensitySearchMethod.cs

namespace Galapagos.Solvers
{
	/// <summary> Method to analyse fitness distribution </summary>
	public enum GP_DensitySearchMethod : int
	{
		/// <summary> None </summary>
		None = 0,

		/// <summary> Nearest Neighbour </summary>
		NearestNeighbour = 1,

		/// <summary> All Coordinates </summary>
		AllCoordinates = 2
	}
}
