/*
 * UI tests that show each Galapagos control in a real form at the screen's top-left corner, drive
 * it with synthetic mouse and keyboard input through XInput, and check the results by counting
 * pixels in a rendered bitmap. Solver data comes from a fixed-seed evolution of the shared test
 * problem, so pixel counts and selections repeat from run to run. Each test gets its own form,
 * which Dispose closes afterwards. Besides the controls, the tests cover the banner's three ways
 * of closing, the particle system and a statistics layout helper.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Galapagos.GUI;
using Galapagos.GUI.Particles;
using Galapagos.Solvers;
using Galapagos.Solvers.Evolution;
using Xunit;

namespace Galapagos.Tests
{
    public class ControlTests : IDisposable
    {
        /// <summary>
        /// Manual placement at 0,0 keeps the screen coordinates of shown controls predictable for
        /// the synthetic pointer.
        /// </summary>
        readonly Form form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(0, 0), ClientSize = new Size(400, 300) };

        public ControlTests()
        {
            GP_GUI.UseBogusDataInGUI = false;
        }

        public void Dispose()
        {
            form.Close();
            form.Dispose();
        }

        /// <summary>Shows the control in a form with the pointer over it.</summary>
        T Show<T>(T control, int width, int height) where T : Control
        {
            control.SetBounds(0, 0, width, height);
            form.Controls.Add(control);
            form.Show();
            // The pointer rests on the control's bottom-right pixel, inside its bounds.
            XInput.Move(control.PointToScreen(new Point(width - 1, height - 1)));
            return control;
        }

        static Bitmap Paint(Control control)
        {
            var bitmap = new Bitmap(control.Width, control.Height);
            // DrawToBitmap renders the control into the bitmap, so the check does not depend on
            // what covers the window on screen.
            control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, control.Size));
            return bitmap;
        }

        static int Count(Bitmap bitmap, Func<Color, bool> match)
        {
            int count = 0;
            for (int x = 0; x < bitmap.Width; x++)
                for (int y = 0; y < bitmap.Height; y++)
                    if (match(bitmap.GetPixel(x, y))) count++;
            return count;
        }

        static GP_Species Evolved(int generations)
        {
            // Seed 11 gives every test the same evolution; generations is the number of Evolve
            // calls.
            GP_Galapagos.SetSeed(11);
            var solver = Problem.Solver();
            for (int g = 0; g < generations; g++) solver.Evolve();
            return solver.Species;
        }

        [Fact]
        public void GenomeListSortsFittestFirstAndSelectsByClickAndKeys()
        {
            GP_Population population = Evolved(3).Populations.MostRecent;
            var list = Show(new GP_GenomeList(), 300, 200);
            list.AddGenome(population);
            var selected = new List<int>();
            list.SelectionChanged += (sender, e) => selected.Add(e.SelectedIndex);
            XInput.Pump();

            // Each genome takes a 22-pixel row, so the list's height follows its count.
            Assert.Equal(population.Count * 22, list.Height);
            for (int i = 1; i < list.Genomes.Count; i++) Assert.True(list.Genomes[i - 1].Fitness >= list.Genomes[i].Fitness);
            Bitmap bitmap = Paint(list);
            // Counts pale yellow pixels.
            Assert.True(Count(bitmap, c => c.R > 200 && c.G > 200 && c.B < 235 && c.B > 150) > 100, "no capsules");

            // y = 2·22 + 11 is the middle of the third row, index 2; Down then moves to 3 and two
            // Ups go back to 1, giving the sequence 2, 3, 2, 1.
            XInput.Click(list.PointToScreen(new Point(150, 2 * 22 + 11)));
            XInput.Keys(XInput.Down);
            XInput.Keys(XInput.Up);
            XInput.Keys(XInput.Up);
            Assert.Equal(new[] { 2, 3, 2, 1 }, selected);
            Assert.Same(list.Genomes[1], list.SelectedGenome);

            GP_Genome fittest = list.Genomes[0];
            // Trimming to five keeps the fittest genome, still first.
            list.MaxCount = 5;
            Assert.Equal(5, list.Genomes.Count);
            Assert.Same(fittest, list.Genomes[0]);
        }

        [Fact]
        public void GenomeGraphDrawsEveryGenomeAndSelectsByClick()
        {
            GP_Population population = Evolved(2).Populations.MostRecent;
            var graph = Show(new GP_GenomeGraph(), 300, 200);
            graph.AddGenome(population);
            var selected = new List<int>();
            graph.SelectionChanged += (sender, e) => selected.Add(e.SelectedIndex);
            XInput.Pump();

            Bitmap bitmap = Paint(graph);
            Assert.True(Count(bitmap, c => c.B > c.R + 40 && c.B > c.G + 40) > 50, "no population band");

            // Genome 0 runs from its first to its second gene value across the graph.
            GP_Genome genome = graph.Genomes[0];
            // At x = 150, halfway across the 300-pixel width, the line sits at the average of the
            // two normalised genes, flipped so that 0 is the bottom row 199; e.g. 0.2 and 0.6 give
            // 199 − 0.4·199 ≈ 119.
            int y = (int)(199 - 0.5 * (genome[0].NormalisedValue + genome[1].NormalisedValue) * 199);
            XInput.Click(graph.PointToScreen(new Point(150, y)));
            Assert.Single(selected);
            GP_Genome hit = graph.SelectedGenome;
            // Another genome may lie under the same point, so only the hit's height within 3
            // pixels is checked.
            Assert.InRange(199 - 0.5 * (hit[0].NormalisedValue + hit[1].NormalisedValue) * 199, y - 3, y + 3);
        }

        [Fact]
        public void GenomeMapLaysOutTheGenomesOnABackgroundThread()
        {
            List<GP_Genome> genomes = Evolved(2).Populations.SelectMany(pop => pop).ToList();
            var map = Show(new GP_GenomeMap(), 300, 300);
            map.Iterations = 200;
            Bitmap empty = Paint(map);
            map.SetGenomes(genomes);
            Assert.Equal(genomes.Count, map.Genomes().Count);
            // Layout runs in the background, so the test pumps messages in 50 ms steps, at most
            // 100 times, until red pixels appear.
            for (int i = 0; i < 100 && Count(Paint(map), c => c.R > 100 && c.G < 50) == 0; i++) XInput.Pump(50);
            Assert.True(Count(Paint(map), c => c.R > 100 && c.G < 50) > 20, "no genomes laid out");
            // Changing a weight keeps the genome set.
            map.DistanceWeight = 0.01;
            Assert.Equal(genomes.Count, map.Genomes().Count);

            // A set of 1001 genomes is refused: the map then holds none and paints a dark message
            // instead.
            map.SetGenomes(Enumerable.Range(0, 1001).Select(i => Problem.Bauplan()));
            Assert.Empty(map.Genomes());
            Assert.True(Count(Paint(map), c => c.R < 100 && c.G < 100 && c.B < 100) > 50, "no message");
        }

        [Fact]
        public void SpeciesStatisticsDrawBumpsAndSelectByMouseAndKeys()
        {
            GP_Species species = Evolved(6);
            var statistics = Show(new GP_SpeciesStatistics(), 300, 200);
            statistics.SetStatistics(species.Populations.Select(pop => pop.FitnessStatistics).ToList());
            var selections = new List<string>();
            statistics.SelectedIndexChanged += (sender, e) => selections.Add(e.SelectedIndex0 + "-" + e.SelectedIndex1);
            XInput.Pump();

            // The placeholder bump is plain green, on every generation whose maximum fitness rises.
            List<double> maxima = species.Populations.Select(pop => pop.FitnessStatistics.MaximumFitness).ToList();
            Assert.Equal(Enumerable.Range(1, maxima.Count - 1).Where(i => maxima[i] > maxima[i - 1]), Bumps(statistics));
            // For 10, 10, 10, 12, 12, 15, 15 the maximum rises at 3 (10 → 12) and at 5 (12 → 15);
            // negatives work the same way, with −10 → −5 at 1 and −5 → −2 at 3.
            Assert.Equal(new[] { 3, 5 }, Bumps(statistics, 10, 10, 10, 12, 12, 15, 15));
            Assert.Equal(new[] { 1, 3 }, Bumps(statistics, -10, -5, -5, -2));
            // Restores the evolved statistics that the Bumps calls replaced, before selection is
            // tested.
            statistics.SetStatistics(species.Populations.Select(pop => pop.FitnessStatistics).ToList());

            // Generations are 24 pixels wide, so x = 36 is generation 1 and the shifted click at x
            // = 84 extends the range to 3. Right then shifts 1–3 to 2–4, Ctrl+D clears the range
            // to −1, and Ctrl+A spans 0–6.
            XInput.Click(statistics.PointToScreen(new Point(24 + 12, 50)));
            XInput.Click(statistics.PointToScreen(new Point(72 + 12, 50)), 1, XInput.Shift);
            XInput.Keys(XInput.Right);
            XInput.Keys(XInput.Control, 'd');
            XInput.Keys(XInput.Control, 'a');
            Assert.Equal(new[] { "1-1", "1-3", "2-4", "-1--1", "0-6" }, selections);

            // A vertical drag from y 20 to y 120 sets the log scale to 8.
            XInput.Drag(statistics.PointToScreen(new Point(150, 20)), statistics.PointToScreen(new Point(150, 120)), 3);
            Assert.Equal(8.0, statistics.LogScale);
        }

        /// <summary>Sets one statistics per maximum and returns the generations that carry a bump.</summary>
        static IEnumerable<int> Bumps(GP_SpeciesStatistics statistics, params double[] maxima)
        {
            // Without maxima the control keeps its current statistics and is only painted.
            if (maxima.Length > 0)
                statistics.SetStatistics(maxima.Select(max => (IGP_FitnessStatistics)new GP_FitnessStatistics { MaximumFitness = max, MinimumFitness = max - 4, AverageFitness = max - 2, FitnessDeviation = 1 }).ToList());
            Bitmap bitmap = Paint(statistics);
            // A pixel column counts if any of its pixels is exactly RGB (0, 128, 0); x / 24 turns
            // the column into a generation index, and Distinct drops repeats from the same
            // generation's 24 columns.
            return Enumerable.Range(0, bitmap.Width).Where(x => Enumerable.Range(0, bitmap.Height).Any(y => bitmap.GetPixel(x, y).ToArgb() == Color.FromArgb(0, 128, 0).ToArgb())).Select(x => x / 24).Distinct().ToList();
        }

        [Fact]
        public void AnnealingTracksAreDrawnAndScaledByARightDrag()
        {
            GP_Galapagos.SetSeed(13);
            var solver = new Solvers.Annealing.GP_Solver { FitnessDelegate = Problem.Fitness };
            // Two tracks: one starts from the bauplan and one from a start the solver picks.
            solver.Anneal(Problem.Bauplan());
            solver.Anneal(null);

            var tracks = Show(new GP_AnnealingTrackDisplay(), 300, 200);
            // With no history yet, no strongly green pixel may appear.
            Assert.True(Count(Paint(tracks), c => c.G > c.R + 60 && c.G > c.B + 60) == 0);
            tracks.History = solver.History;
            Assert.True(Count(Paint(tracks), c => c.G > c.R + 60 && c.G > c.B + 60) > 500, "no tracks");

            // The same drag as on the statistics control sets this control's log scale to 6.
            XInput.Drag(tracks.PointToScreen(new Point(150, 20)), tracks.PointToScreen(new Point(150, 120)), 3);
            Assert.Equal(6.0, tracks.LogScale);
        }

        [Fact]
        public void TemperatureShowsTheFrameOfItsTemperatureAndTheCurves()
        {
            var temperature = Show(new GP_TemperatureStatistics(), 211, 210);

            // The placeholder frames run from light grey (100) to dark grey (35).
            temperature.Temperature = 90;
            Bitmap hot = Paint(temperature);
            // Pixel (29, 29) lies inside the frame: a hot 90 paints it light and 1e-30 paints it
            // dark.
            Assert.Equal(Color.FromArgb(245, 245, 245).ToArgb(), hot.GetPixel(29, 29).ToArgb());
            temperature.Temperature = 1e-30;
            Bitmap cold = Paint(temperature);
            Assert.Equal(Color.FromArgb(25, 25, 25).ToArgb(), cold.GetPixel(29, 29).ToArgb());

            Func<Color, bool> green = c => c.G > c.R + 60 && c.G > c.B + 30;
            // The cold display must draw more than ten times the green of the hot one, plus a
            // margin of 100 pixels.
            Assert.True(Count(cold, green) > 10 * Count(hot, green) + 100, "no curves");

            // Too small for the curves, the control still paints its frame.
            temperature.Height = 20;
            // Succeeds as long as painting at 20 pixels high does not throw.
            Paint(temperature);
        }

        [Fact]
        public void BannerShowsItsBuildAndClosesByClickEscapeAndTimer()
        {
            string text = null;
            Size image = Size.Empty;
            // DisplayBanner does not return while the banner is open, so the checks run from a
            // timer that fires after 300 ms.
            var timer = new System.Windows.Forms.Timer { Interval = 300 };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                GP_Banner shown = Application.OpenForms.OfType<GP_Banner>().Single();
                text = shown.Controls[0].Text;
                image = shown.BackgroundImage.Size;
                // The dialog's own message loop delivers the key.
                XInput.Move(shown.PointToScreen(new Point(250, 150)));
                XInput.Type(XInput.Escape);
            };
            bool stuck = false;
            // If Escape fails, this closes the banner after 5 s, so a failing test ends instead of
            // hanging.
            var fallback = new System.Windows.Forms.Timer { Interval = 5000 };
            fallback.Tick += (sender, e) => { fallback.Stop(); stuck = true; Application.OpenForms.OfType<GP_Banner>().Single().Close(); };
            timer.Start();
            fallback.Start();
            GP_Galapagos.DisplayBanner();
            fallback.Stop();
            Assert.False(stuck, "Escape did not close the banner");
            Assert.Equal("Build 0.2.0448 (August 21st, 2011)", text);
            Assert.Equal(new Size(500, 200), image);

            // ShowBanner returns at once and leaves the banner open for the mouse checks.
            GP_Banner.ShowBanner();
            GP_Banner banner = Application.OpenForms.OfType<GP_Banner>().Single();
            XInput.Move(banner.PointToScreen(new Point(250, 150)));
            // Hovering alone leaves the banner open; a click disposes it.
            Assert.False(banner.IsDisposed);
            XInput.Click(banner.PointToScreen(new Point(250, 150)));
            Assert.True(banner.IsDisposed);

            // With 100 the banner closes itself; 500 ms of pumping is enough for that.
            GP_Banner.ShowBanner(100);
            XInput.Pump(500);
            Assert.Empty(Application.OpenForms.OfType<GP_Banner>());
        }

        [Fact]
        public void ParticleSystemPullsNearGenomesTogether()
        {
            var system = new GP_ParticleSystem();
            // Three particles, with 0 and 1 a tenth as far apart as either is from 2.
            system.PopulateSystem(3);
            system.SetDistance(0, 1, 0.1);
            system.SetDistance(0, 2, 1.0);
            system.SetDistance(1, 2, 1.0);
            system.NormaliseDistanceMatrix(1.0);
            for (int i = 0; i < 200; i++) system.SolveDistribution(0.1, 0.01);
            GP_Vector[] p = system.Particles;
            // After 200 steps, the 0–1 gap must be under a third of the 0–2 gap.
            Assert.True((p[0] - p[1]).Length * 3 < (p[0] - p[2]).Length);
            // Placing 2 exactly on 0 leaves a zero-length gap, which one more step must handle
            // without producing NaN.
            system.SetParticle(2, p[0].X, p[0].Y);
            system.SolveDistribution(0.1, 0.01);
            Assert.All(system.Particles, v => Assert.False(double.IsNaN(v.X) || double.IsNaN(v.Y)));

            // In the background the result comes back on the control's thread.
            Show(new Panel(), 10, 10);
            int thread = -1;
            GP_Vector[] result = null;
            // The callback must run on the test's thread and receive its own array, not the
            // system's Particles.
            system.SolveDistribution(50, 10, form, particles => { thread = Thread.CurrentThread.ManagedThreadId; result = particles; });
            for (int i = 0; i < 100 && result == null; i++) XInput.Pump(20);
            Assert.Equal(Thread.CurrentThread.ManagedThreadId, thread);
            Assert.Equal(3, result.Length);
            Assert.NotSame(system.Particles, result);

            // Each expected output equals 100 minus one of 20, 80, 40 (50 − 10), 60 (50 + 10) and
            // 50.
            GP_GUI.SolveStatisticsUI(0, 100, 20, 80, 10, 50, 0, 100, 1.0, out int pop0, out int pop1, out int dev0, out int dev1, out int avg);
            Assert.Equal(new[] { 80, 20, 60, 40, 50 }, new[] { pop0, pop1, dev0, dev1, avg });
        }
    }
}
