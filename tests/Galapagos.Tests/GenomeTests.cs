/*
 * Checks the building blocks the solvers work on. It covers how genes clamp and normalise their
 * values, how genomes measure distance, order themselves by fitness, copy their history and are
 * recognised by GP_History, and what each mutation algorithm does to a genome under a fixed seed.
 */
using System;
using System.Linq;
using Galapagos.Solvers;
using Galapagos.Solvers.Annealing;
using Galapagos.Solvers.Evolution;
using Xunit;

namespace Galapagos.Tests
{
    public class GenomeTests
    {
        [Fact]
        public void GenesKeepTheirLimits()
        {
            // Limits given in reverse are swapped to 0..1000, and the value 1200 is clamped to
            // 1000.
            var gene = new GP_Gene(1200, 1000, 0);
            Assert.Equal(0, gene.LowerLimit);
            Assert.Equal(1000, gene.Value);
            gene.Set(250);
            Assert.Equal(0.25, gene.NormalisedValue);
            gene.NormalisedValue = 1.5;
            Assert.Equal(1000, gene.Value);
            // A gene whose range has zero width normalises to 0.0 rather than dividing by zero.
            Assert.Equal(0.0, new GP_Gene(5, 5, 5).NormalisedValue);

            // Halfway between values 0 and 100 gives 50, and between upper limits 100 and 200
            // gives 150.
            GP_Gene between = GP_Gene.Interpolate(new GP_Gene(0, 0, 100), new GP_Gene(100, 0, 200), 0.5);
            Assert.Equal(50, between.Value);
            Assert.Equal(150, between.UpperLimit);
        }

        [Fact]
        public void GenomesMeasureCompareAndRecord()
        {
            var a = new GP_Genome(new GP_Gene(0, 0, 10), new GP_Gene(5, 0, 10));
            var b = new GP_Genome(new GP_Gene(100, 0, 100), new GP_Gene(50, 0, 100));
            // Normalised, a is (0, 0.5) and b is (1.0, 0.5), so they differ by exactly 1 in one
            // gene.
            Assert.Equal(1.0, a.Distance(b), 9);
            Assert.Throws<InvalidOperationException>(() => a.Distance(new GP_Genome(new GP_Gene())));

            // A genome with no fitness is the least fit.
            Assert.Equal(0, a.CompareTo(b));
            var settings = new GP_SolverSettings();
            b.Fitness = -5;
            settings.RemapFitness(b);
            Assert.True(a.CompareTo(b) < 0 && b.CompareTo(a) > 0);
            a.Fitness = 3;
            settings.RemapFitness(a);
            Assert.True(a.CompareTo(b) > 0);

            a.AddHistoryRecord("first");
            // The copy takes the fitness and the existing history, but records added to it
            // afterwards do not reach the original.
            var copy = new GP_Genome(a);
            copy.AddHistoryRecord("second");
            Assert.Equal(new[] { "first" }, a.History);
            Assert.Equal(new[] { "first", "second" }, copy.History);
            Assert.Equal(3, copy.Fitness);

            // Genomes are known by the fingerprint of their values.
            var history = new GP_History();
            // StartLineage registers a; the copy is found while its values match a's and no longer
            // once one value changes.
            history.StartLineage(a, 1.0);
            Assert.True(history.ContainsGenome(copy));
            copy[1].Value = 6;
            Assert.False(history.ContainsGenome(copy));
        }

        static GP_Genome Genes(params int[] values)
        {
            return new GP_Genome(values.Select(v => new GP_Gene(v, 0, 1000)).ToArray());
        }

        [Fact]
        public void MutationsChangeTheGenomeByTheirAlgorithm()
        {
            GP_Galapagos.SetSeed(7);
            GP_Genome genome = Genes(500, 500, 500);
            // With seed 7, one point mutation changes exactly one gene, which stays within
            // 400..600.
            Assert.Equal(1, new GP_Mutation(GP_MutationAlgorithm.point, 1, 10).MutateGenome(genome));
            Assert.Single(genome, gene => gene.Value != 500);
            Assert.All(genome, gene => Assert.InRange(gene.Value, 400, 600));
            Assert.StartsWith("Point Mutation", genome.History.Single());

            genome = Genes(1, 2, 3);
            // The returned counts and the resulting orders are those drawn under seed 7.
            Assert.Equal(4, new GP_Mutation(GP_MutationAlgorithm.reversal, 1, 10).MutateGenome(genome));
            Assert.Equal(new[] { 2, 3, 1 }, genome.Select(gene => gene.Value));

            genome = Genes(1, 2);
            Assert.Equal(2, new GP_Mutation(GP_MutationAlgorithm.amplification, 1, 10).MutateGenome(genome));
            Assert.Equal(new[] { 1, 1, 2, 2 }, genome.Select(gene => gene.Value));

            Assert.Equal(4, new GP_Mutation(GP_MutationAlgorithm.deletion, 1, 10).MutateGenome(genome));
            Assert.Empty(genome);
            // A default mutation on an empty genome reports 0.
            Assert.Equal(0, new GP_Mutation().MutateGenome(genome));
        }
    }
}
