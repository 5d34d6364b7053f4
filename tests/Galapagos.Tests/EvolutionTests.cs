/*
 * Exercises the evolutionary solver end to end and then its parts. The solver tests run
 * Problem.Solver through several Evolve calls and check the populations it records, the
 * instruction each call returns and how it rejects bad input. The other tests drive coupling,
 * coalescence, population statistics and XML settings directly on genomes built by hand. Most
 * tests call GP_Galapagos.SetSeed first so that their statistical bounds are checked against fixed
 * random draws, and the last test checks that one seed reproduces a whole run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Galapagos.Solvers;
using Galapagos.Solvers.Evolution;
using Xunit;

namespace Galapagos.Tests
{
    public class EvolutionTests
    {
        [Fact]
        public void EvolveGivesEveryGenerationItsFitnessAndTheBestFitnessRises()
        {
            GP_Galapagos.SetSeed(1);
            var solver = Problem.Solver();
            var solved = new List<GP_GenomeSolvedEventArgs>();
            // The handler checks that the sender is this solver and collects every event, so the
            // count below shows how many genomes were scored.
            solver.GenomeSolved += (sender, e) => { Assert.Same(solver, sender); solved.Add(e); };

            for (int g = 0; g < 10; g++)
                Assert.Equal(GP_SolverInstruction.@continue, (g % 2 == 0) ? solver.Evolve() : solver.Evolve(0.1));

            GP_PopulationList pops = solver.Species.Populations;
            // Expects the founder population plus one population for each of the 10 Evolve calls.
            Assert.Equal(11, pops.Count);
            // Expects one event for each of the 30 founders and one for each of the 50 genomes in
            // every later generation: 30 + 500 = 530.
            Assert.Equal(30 + 10 * 50, solved.Count);
            Assert.All(solved, e => { Assert.Same(solver, e.Solver); Assert.True(e.Genome.FitnessDefined); });
            Assert.All(pops, pop => Assert.All(pop, genome => Assert.True(genome.FitnessDefined)));
            for (int i = 1; i < pops.Count; i++)
            {
                // The fittest are carried over, the others are unique children of the generation before.
                Assert.True(pops[i].MaximumFitness >= pops[i - 1].MaximumFitness);
                // The two gene values are joined into a string key, so the distinct count equals
                // the population size only if no two genomes share both values.
                Assert.Equal(pops[i].Count, pops[i].Select(genome => genome[0].Value + "," + genome[1].Value).Distinct().Count());
                // A genome with a non-empty MotherId was bred, not carried over; First throws if a
                // generation holds no such child.
                GP_Genome child = pops[i].First(genome => genome.MotherId != Guid.Empty);
                Assert.True(pops[i - 1].IndexOf(child.MotherId) >= 0);
                Assert.True(pops[i - 1].IndexOf(child.FatherId) >= 0);
            }
            // Over ten generations the best fitness must climb by more than 50 from the founders'
            // best.
            Assert.True(pops[10].MaximumFitness > pops[0].MaximumFitness + 50);
        }

        [Fact]
        public void EvolveWithEveryCouplingAndCoalescenceImproves()
        {
            GP_Galapagos.SetSeed(2);
            var settings = new GP_SolverSettings();
            // Adds one coupling for each algorithm, each with bias 2 and inclusion factor 25, so
            // every algorithm takes part in the run.
            foreach (GP_CouplingAlgorithm algorithm in Enum.GetValues(typeof(GP_CouplingAlgorithm)))
                settings.GA_Coupling.Add(new GP_Coupling(algorithm, 2, 25));
            foreach (GP_CoalescenceAlgorithm algorithm in Enum.GetValues(typeof(GP_CoalescenceAlgorithm)))
                settings.GA_Coalescence.Add(new GP_Coalescence(algorithm));
            // A settings object built with new starts without these entries, and the input checks
            // below expect such an empty one to make Evolve throw.
            settings.GA_Mutations.Add(new GP_Mutation());
            var solver = Problem.Solver(settings);

            for (int g = 0; g < 10; g++) solver.Evolve();

            GP_PopulationList pops = solver.Species.Populations;
            // The founders number 30, but the bred generations are expected to hold 50 genomes.
            Assert.Equal(50, pops.MostRecent.Count);
            Assert.True(pops.MostRecent.MaximumFitness > pops[0].MaximumFitness + 50);
        }

        [Fact]
        public void EvolveAnswersCompleteTerminateAbortAndChecksItsInput()
        {
            var settings = GP_SolverSettings.Default;
            settings.FitnessThreshold = 1000;
            // Expects the threshold of 1000 to be reached on the first call, so Evolve answers
            // complete.
            Assert.Equal(GP_SolverInstruction.complete, Problem.Solver(settings).Evolve());

            settings = GP_SolverSettings.Default;
            settings.GA_FruitlessLimit = 3;
            var solver = Problem.Solver(settings);
            // Every genome scores 1.0, so the best fitness never rises; with a fruitless limit of
            // 3 the third call answers terminate.
            solver.FitnessDelegate = genome => genome.Fitness = 1.0;
            Assert.Equal(GP_SolverInstruction.@continue, solver.Evolve());
            Assert.Equal(GP_SolverInstruction.@continue, solver.Evolve());
            Assert.Equal(GP_SolverInstruction.terminate, solver.Evolve());

            int calls = 0;
            solver = Problem.Solver();
            solver.FitnessDelegate = genome => { calls++; Problem.Fitness(genome); };
            // The abort check sees the count of fitness calls; the test expects scoring to stop at
            // call 36, after the 30 founders and 6 children.
            solver.AbortDelegate = () => calls > 35;
            Assert.Equal(GP_SolverInstruction.abort, solver.Evolve());
            Assert.Equal(36, calls);
            // An aborted call leaves only the founder population in the record.
            Assert.Single(solver.Species.Populations);

            solver = Problem.Solver();
            // The three cases that must throw GP_Exception are a null fitness delegate, settings
            // with no coupling, coalescence or mutation entries, and a species with no
            // populations.
            solver.FitnessDelegate = null;
            Assert.Throws<GP_Exception>(() => solver.Evolve());
            solver = Problem.Solver(new GP_SolverSettings());
            Assert.Throws<GP_Exception>(() => solver.Evolve());
            solver = Problem.Solver();
            solver.Species = new GP_Species();
            Assert.Throws<GP_Exception>(() => solver.Evolve());
        }

        [Fact]
        public void SpeciesAndPopulationsKeepTheRecord()
        {
            var solver = Problem.Solver();
            for (int g = 0; g < 3; g++) solver.Evolve();
            GP_Species species = solver.Species;
            GP_Population last = species.Populations.MostRecent;

            // The species' fittest genome must equal the maximum over all four recorded
            // populations.
            GP_Genome fittest = species.FittestGenome;
            Assert.Equal(species.Populations.Max(pop => pop.MaximumFitness), fittest.Fitness);
            Assert.Same(last.FittestGenome, last[last.IndexOf(last.FittestGenome.GenomeId)]);
            // Find returns the generation and index of the genome, which must address the same
            // object; an unknown Guid returns false.
            Assert.True(species.Find(fittest, out int generation, out int index));
            Assert.Same(fittest, species.Populations[generation][index]);
            Assert.False(species.Find(Guid.NewGuid(), out generation, out index));
            // Three Evolve calls leave four populations, and the description is expected to name
            // the fourth as "Generation 4".
            Assert.Contains("Generation 4", species.CreateDescription());

            IGP_FitnessStatistics stats = last.FitnessStatistics;
            Assert.Equal(50, stats.GenomesIncluded);
            Assert.Equal(last.MaximumFitness, stats.MaximumFitness);
            Assert.True(stats.MinimumFitness <= stats.AverageFitness && stats.AverageFitness <= stats.MaximumFitness);
            Assert.True(stats.FitnessDeviation > 0);
            Assert.Contains("Genomes included: 50", stats.FormatStatistics());
            // With 50 bred genomes the diversity must be above zero and at most 1.
            Assert.InRange(last.BioDiversity, 0.001, 1.0);
            // A deletion may leave a later genome shorter than the first.
            var mixed = new GP_Population(species) { Problem.Bauplan(), new GP_Genome(new GP_Gene(500, 0, 1000)) };
            // A two-gene and a one-gene genome still yield 0.2, whereas Genome.Distance throws for
            // genomes of different length.
            Assert.Equal(0.2, mixed.BioDiversity, 6);

            double best = last.MaximumFitness;
            // Trimming to the five fittest must keep the best fitness.
            last.RetainFittest(5);
            Assert.Equal(5, last.Count);
            Assert.Equal(best, last.MaximumFitness);
        }

        /// <summary>
        /// Builds a population of count genomes, each with one gene ranging over 0..count.
        /// </summary>
        static GP_Population Ramp(int count)
        {
            // Genome i has gene value i and fitness i.
            var pop = new GP_Population(new GP_Species());
            var settings = new GP_SolverSettings();
            for (int i = 0; i < count; i++)
            {
                var genome = new GP_Genome(new GP_Gene(i, 0, count));
                genome.Fitness = i;
                // Each fitness is remapped after it is set, as the other tests do before fitness
                // is compared or used for coupling.
                settings.RemapFitness(genome);
                pop.Add(genome);
            }
            return pop;
        }

        [Fact]
        public void CouplingPairsGenomesOfThePopulationByItsAlgorithm()
        {
            GP_Galapagos.SetSeed(7);
            GP_Population pop = Ramp(100);
            // Isotropic with bias 1 should pick regardless of fitness, biased with bias 5 should
            // favour the top, and exclusive with inclusion 20 should draw only from about the best
            // fifth of the ramp.
            List<GP_Couple> isotropic = new GP_Coupling(GP_CouplingAlgorithm.isotropic, 1, 100).CreateCouples(pop, 0, 200);
            List<GP_Couple> biased = new GP_Coupling(GP_CouplingAlgorithm.biased, 5, 100).CreateCouples(pop, 0, 200);
            List<GP_Couple> exclusive = new GP_Coupling(GP_CouplingAlgorithm.exclusive, 1, 20).CreateCouples(pop, 0, 200);

            foreach (var couples in new[] { isotropic, biased, exclusive })
            {
                Assert.Equal(200, couples.Count);
                Assert.All(couples, c => { Assert.True(c.IsValid); Assert.Contains(c.Mother, pop); Assert.Contains(c.Father, pop); });
            }
            // Fitnesses run from 0 to 99, so an unbiased pick averages about 49.5; the test allows
            // 35..65.
            Assert.InRange(isotropic.Average(c => c.Mother.Fitness), 35, 65);
            Assert.True(biased.Average(c => c.Mother.Fitness) > 70);
            // The best fifth of 0..99 starts at 80; the bound of 79 leaves room for one extra
            // genome.
            Assert.All(exclusive, c => Assert.True(c.Mother.Fitness >= 79 && c.Father.Fitness >= 79));
            // Exclusive coupling must still spread across more than ten different mothers.
            Assert.True(exclusive.Select(c => c.Mother).Distinct().Count() > 10);
            // A default coupling asked for couples from an empty population returns null.
            Assert.Null(new GP_Coupling().CreateCouples(new GP_Population(new GP_Species()), 0, 5));
        }

        [Fact]
        public void CouplingNeverPairsWithAnUndefinedGenomeWhenADefinedOneIsThere()
        {
            GP_Galapagos.SetSeed(7);
            GP_Population pop = Ramp(20);
            // Adds 20 genomes that have no fitness, alongside the 20 scored ones.
            for (int i = 0; i < 20; i++) pop.Add(new GP_Genome(new GP_Gene(i, 0, 20)));

            // Whatever the inbreeding factor, negative, zero or positive, no father may be one of
            // the unscored genomes.
            foreach (int inbreeding in new[] { -100, 0, 100 })
                Assert.All(new GP_Coupling(GP_CouplingAlgorithm.isotropic, 1, 100).CreateCouples(pop, inbreeding, 100),
                    c => Assert.True(c.Father.FitnessDefined));
        }

        [Fact]
        public void CoalescenceMakesChildrenFromTheParentsGenes()
        {
            GP_Galapagos.SetSeed(7);
            var settings = new GP_SolverSettings();
            // The mother's genes sit at 200 and the father's at 800, so each algorithm leaves a
            // clear trace in the children's values.
            var mother = new GP_Genome(new GP_Gene(200, 0, 1000), new GP_Gene(200, 0, 1000));
            var father = new GP_Genome(new GP_Gene(800, 0, 1000), new GP_Gene(800, 0, 1000));
            // The mother is the fitter parent, 10 against 5, which the preference check depends
            // on.
            mother.Fitness = 10; father.Fitness = 5;
            settings.RemapFitness(mother); settings.RemapFitness(father);

            var children = new Dictionary<GP_CoalescenceAlgorithm, List<int>>();
            foreach (GP_CoalescenceAlgorithm algorithm in Enum.GetValues(typeof(GP_CoalescenceAlgorithm)))
            {
                children[algorithm] = new List<int>();
                for (int i = 0; i < 200; i++)
                {
                    // A child gets both parents' ids, no fitness yet, and exactly as many genes as
                    // its parents.
                    GP_Genome child = new GP_Coalescence(algorithm).Coalesce(mother, father);
                    Assert.Equal(2, child.Count);
                    Assert.Equal(mother.GenomeId, child.MotherId);
                    Assert.Equal(father.GenomeId, child.FatherId);
                    Assert.False(child.FitnessDefined);
                    Assert.All(child, gene => Assert.InRange(gene.Value, 0, 1000));
                    // Collects 400 values per algorithm, 2 genes from each of 200 children.
                    children[algorithm].AddRange(child.Select(gene => gene.Value));
                }
            }

            // Crossover spreads children around both parents, also beyond them.
            List<int> crossover = children[GP_CoalescenceAlgorithm.crossover];
            // The parents' midpoint is 500; the average must fall within 420..580.
            Assert.InRange(crossover.Average(), 420, 580);
            Assert.Contains(crossover, v => v > 200 && v < 800);
            Assert.Contains(crossover, v => v < 200 || v > 800);
            // Interpolation must stay between the two parents' values.
            Assert.All(children[GP_CoalescenceAlgorithm.interpolate], v => Assert.InRange(v, 200, 800));
            List<int> preference = children[GP_CoalescenceAlgorithm.preference];
            // Preference copies a parent's value unchanged, and the fitter mother's 200 must
            // appear more than twice as often as 800.
            Assert.All(preference, v => Assert.True(v == 200 || v == 800));
            Assert.True(preference.Count(v => v == 200) > 2 * preference.Count(v => v == 800));
        }

        [Fact]
        public void CouplingAndMutationSettingsRoundTripThroughXml()
        {
            var text = new StringBuilder();
            // Writes both objects and a non-numeric element into one settings element, so each
            // Deserialize below must pick out its own values from a shared parent.
            using (XmlWriter writer = XmlWriter.Create(text))
            {
                writer.WriteStartElement("settings");
                new GP_Coupling(GP_CouplingAlgorithm.exclusive, 7, 40).Serialize(writer);
                new GP_Mutation(GP_MutationAlgorithm.reversal, 12, 33).Serialize(writer);
                writer.WriteElementString("broken", "x");
                writer.WriteEndElement();
            }
            var document = new XmlDocument();
            document.LoadXml(text.ToString());

            var coupling = new GP_Coupling();
            coupling.Deserialize(document.DocumentElement);
            Assert.Equal(GP_CouplingAlgorithm.exclusive, coupling.Algorithm);
            Assert.Equal(7, coupling.Bias);
            Assert.Equal(40, coupling.InclusionFactor);

            var mutation = new GP_Mutation();
            mutation.Deserialize(document.DocumentElement);
            Assert.Equal(GP_MutationAlgorithm.reversal, mutation.Algorithm);
            Assert.Equal(12, mutation.Frequency);
            Assert.Equal(33, mutation.PointRange);

            int value = 5;
            // Neither an element whose text is not an integer nor a missing element may change the
            // value, which stays 5.
            GP_SolverSettings.ParseXmlInteger(document.DocumentElement, "broken", ref value);
            GP_SolverSettings.ParseXmlInteger(document.DocumentElement, "missing", ref value);
            Assert.Equal(5, value);
        }

        [Fact]
        public void TheSameSeedGivesTheSameRun()
        {
            var runs = new List<string>();
            for (int run = 0; run < 2; run++)
            {
                // Reseeding before each run must give the same gene values in every population of
                // both runs.
                GP_Galapagos.SetSeed(42);
                var solver = Problem.Solver();
                for (int g = 0; g < 5; g++) solver.Evolve();
                runs.Add(string.Join(";", solver.Species.Populations.SelectMany(pop => pop).Select(genome => genome[0].Value + "," + genome[1].Value)));
            }
            Assert.Equal(runs[0], runs[1]);
        }
    }
}
