/*
 * Exercises the annealing solver and the density search. Each test fixes the random seed first, so
 * runs repeat exactly. The tests check the structure and cooling of a full anneal's track, the
 * three ways a run ends, and that density search finds points far from the ones it already holds.
 */
using System.Collections.Generic;
using Galapagos.Solvers;
using Galapagos.Solvers.Annealing;
using Xunit;

namespace Galapagos.Tests
{
    public class AnnealingTests
    {
        static GP_Solver Solver(GP_SolverSettings settings = null)
        {
            var solver = new GP_Solver();
            // Passing no settings leaves Settings null; the first test shows that annealing still
            // runs this way.
            solver.Settings = settings;
            solver.FitnessDelegate = Problem.Fitness;
            return solver;
        }

        [Fact]
        public void AnnealImprovesOnItsHintLogsItsTrackAndCools()
        {
            GP_Galapagos.SetSeed(3);
            GP_Solver solver = Solver();
            var solved = new List<GP_Genome>();
            // Every solved point raises the event with this solver as its sender, so the list ends
            // with one entry per track point.
            solver.GenomeSolved += (sender, e) => { Assert.Same(solver, e.Solver); solved.Add(e.Genome); };
            GP_Genome hint = Problem.Bauplan();

            Assert.Equal(GP_SolverInstruction.@continue, solver.Anneal(hint));

            Assert.Equal(1, solver.History.TrackCount);
            GP_Track track = solver.History[0];
            // The hint itself, not a copy, is the track's first point, with no parent and full
            // energy 1.0.
            Assert.Same(hint, track[0]);
            Assert.Equal(-1, track.Parent(0));
            Assert.Equal(1.0, track.Energy(0));
            Assert.True(track.Count > 1000);
            // Each later point descends from an earlier one, and energy never rises along the
            // track.
            for (int i = 1; i < track.Count; i++)
            {
                Assert.InRange(track.Parent(i), 0, i - 1);
                Assert.True(track.Energy(i) <= track.Energy(i - 1));
            }
            Assert.True(solver.History.FittestGenome().Fitness > hint.Fitness + 500);
            Assert.Same(solver.History.FittestGenome(), track[track.BestGenome]);
            // With no threshold, the run goes on until the temperature drops below 1e-29.
            Assert.True(solver.CurrentTemperature < 1e-29);
            Assert.Equal(track.Count, solved.Count);

            // A new track starts far from the first hint.
            Assert.Equal(GP_SolverInstruction.@continue, solver.Anneal(null));
            Assert.Equal(2, solver.History.TrackCount);
            // With a null hint the solver picks its own start, here more than 0.5 in normalised
            // distance from the first hint.
            Assert.True(solver.History[1][0].Distance(hint) > 0.5);

            solver.Clear();
            Assert.Equal(0, solver.History.TrackCount);
            // After Clear there is no history left to start from, so a null hint throws.
            Assert.Throws<GP_Exception>(() => solver.Anneal(null));
        }

        [Fact]
        public void AnnealAnswersCompleteAndAbort()
        {
            GP_Galapagos.SetSeed(7);
            var settings = GP_SolverSettings.Default;
            // A reachable threshold ends the run with complete before it has cooled fully.
            settings.FitnessThreshold = 1500;
            GP_Solver solver = Solver(settings);
            Assert.Equal(GP_SolverInstruction.complete, solver.Anneal(Problem.Bauplan()));
            Assert.True(solver.History.FittestGenome().Fitness >= 1500);
            Assert.True(solver.CurrentTemperature > 1e-29);

            solver = Solver();
            int calls = 0;
            // The delegate returns true on its eleventh call, so the track stops at eleven points.
            solver.AbortDelegate = () => ++calls > 10;
            Assert.Equal(GP_SolverInstruction.abort, solver.Anneal(Problem.Bauplan()));
            Assert.Equal(11, solver.History[0].Count);

            solver.FitnessDelegate = null;
            Assert.Throws<GP_Exception>(() => solver.Anneal(Problem.Bauplan()));
        }

        [Fact]
        public void DensitySearchFindsAPointFarFromThePointsInTheSpace()
        {
            GP_Galapagos.SetSeed(5);
            var space = new GP_DensitySearch(2);
            space.AddCoordinate(new[] { 0.5, 0.5 });
            // With a single point at the centre, both methods must land more than 0.3 away from
            // it.
            foreach (GP_DensitySearchMethod method in new[] { GP_DensitySearchMethod.NearestNeighbour, GP_DensitySearchMethod.AllCoordinates })
            {
                double[] found = space.FindIsolatedCoordinate(method);
                double dx = found[0] - 0.5, dy = found[1] - 0.5;
                Assert.True(dx * dx + dy * dy > 0.3 * 0.3, method + " found a point next to the centre");
            }

            // Genomes are measured by value, or by normalised value within the space's limits.
            var genomes = new GP_DensitySearch(2);
            genomes.SetMinMaxFromGenome(Problem.Bauplan());
            genomes.AddGenome(new GP_Genome(new GP_Gene(100, 0, 1000), new GP_Gene(100, 0, 1000)));
            genomes.AddNormalisedGenome(new GP_Genome(new GP_Gene(1, 0, 10), new GP_Gene(9, 0, 10)));
            Assert.Equal(2, genomes.Count);
            GP_Genome isolated = genomes.FindIsolatedGenome(GP_DensitySearchMethod.NearestNeighbour);
            Assert.Equal(2, isolated.Count);
            Assert.True(isolated[0].Value > 500);
            Assert.Equal(1000, isolated[1].UpperLimit);

            // The space was built with two dimensions, so a one-value coordinate is refused.
            Assert.Throws<System.InvalidOperationException>(() => space.AddCoordinate(new[] { 1.0 }));
        }
    }
}
