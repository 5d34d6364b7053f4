using System;
using Galapagos.Solvers.Evolution;

namespace Galapagos.GUI
{
	/// <summary> Number of generations to be considered in a statistic </summary>
	public enum GP_SpeciesStatisticsFocus
	{
		/// <summary> Consider all generations </summary>
		all = Int32.MaxValue,

		/// <summary> Consider 10 generations </summary>
		last_10 = 10,

		/// <summary> Consider 20 generations </summary>
		last_20 = 20,

		/// <summary> Consider 50 generations </summary>
		last_50 = 50,

		/// <summary> Consider 100 generations </summary>
		last_100 = 100
	}
}
