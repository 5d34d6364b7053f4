/*
 * Supplies the shared test problem. Fitness subtracts a genome's Manhattan distance from the
 * optimum. Solver wires a 30-genome founder population around Bauplan, the given settings (the
 * defaults when null) and that fitness into an evolution solver. Test parallelization is off
 * because the tests reseed the shared generator.
 */
using System;
using Galapagos.Solvers;
using Galapagos.Solvers.Evolution;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Galapagos.Tests
{
    /// <summary>
    /// A two-gene problem with its optimum at (700, 300), fitness 2000 there.
    /// </summary>
    static class Problem
    {
        public static void Fitness(GP_Genome genome)
        {
            genome.Fitness = 2000 - Math.Abs(genome[0].Value - 700) - Math.Abs(genome[1].Value - 300);
        }

        public static GP_Genome Bauplan()
        {
            // The Bauplan scores 2000 − 600 − 600 = 800, so the founders start far from the
            // optimum.
            return new GP_Genome(new GP_Gene(100, 0, 1000), new GP_Gene(900, 0, 1000));
        }

        public static Solvers.Evolution.GP_Solver Solver(GP_SolverSettings settings = null)
        {
            GP_Species species = new GP_Species();
            species.CreateFounderPopulation(Bauplan(), 30, 0.2);
            Solvers.Evolution.GP_Solver solver = new Solvers.Evolution.GP_Solver();
            solver.Species = species;
            solver.Settings = settings ?? GP_SolverSettings.Default;
            solver.FitnessDelegate = Fitness;
            return solver;
        }
    }
}
