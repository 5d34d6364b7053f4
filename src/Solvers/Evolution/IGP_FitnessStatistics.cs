namespace Galapagos.Solvers.Evolution
{
	/// <summary> Display of statistics </summary>
	public interface IGP_FitnessStatistics
	{
		/// <summary> Population the statistics where computed from </summary>
		GP_Population Population { get; }

		/// <summary> Number of genomes the statistics hold </summary>
		int GenomesIncluded { get; }

		/// <summary> Number of ignored genomes </summary>
		int GenomesIgnored { get; }

		/// <summary> Total fitness </summary>
		double TotalFitness { get; }

		/// <summary> Lowest fitness in the population </summary>
		double MinimumFitness { get; }

		/// <summary> Highest fitness in the population </summary>
		double MaximumFitness { get; }

		/// <summary> Average population fitness </summary>
		double AverageFitness { get; }

		/// <summary> Standard deviation of fitness distribution </summary>
		double FitnessDeviation { get; }

		/// <summary> Format the statistics object in a string buffer </summary>
		/// <returns> Formatted string </returns>
		string FormatStatistics();
	}
}
