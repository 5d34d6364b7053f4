/*
 * Runs the example: a 50-genome founder population is evolved on a two-gene problem until the
 * evolutionary solver stops returning continue, then a separate annealing solver runs once from a
 * copy of the same starting genome. Progress and results are printed to the console as they come.
 * CreateWindow reads only the finished species and annealer, so it must run after both solvers are
 * done. It collects one fitness statistic per generation, hands the latest population to the list,
 * graph and map, and gives the annealer's history and temperature to the other two controls.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Galapagos.GUI;
using Galapagos.Solvers;
using Galapagos.Solvers.Evolution;

namespace Galapagos.Example
{
    /// <summary>
    /// A host's part: solve a two-gene problem with both solvers, then show the results in the controls.
    /// </summary>
    static class Program
    {
        // The optimum is at (700, 300), with fitness 2000.
        static void Fitness(GP_Genome genome)
        {
            // Each unit away from the optimum on either gene costs one point, so the bauplan's
            // starting values (100, 900) score 2000 − 600 − 600 = 800.
            genome.Fitness = 2000 - Math.Abs(genome[0].Value - 700) - Math.Abs(genome[1].Value - 300);
        }

        /// <summary>
        /// Windows Forms controls need a single-threaded apartment on the thread that runs
        /// Application.Run.
        /// </summary>
        [STAThread]
        static void Main()
        {
            GP_GUI.UseBogusDataInGUI = false;
            // Both genes range over 0 to 1000; the first starts at 100 and the second at 900.
            GP_Genome bauplan = new GP_Genome(new GP_Gene(100, 0, 1000), new GP_Gene(900, 0, 1000));

            GP_Species species = new GP_Species();
            species.CreateFounderPopulation(bauplan, 50, 0.2);
            Solvers.Evolution.GP_Solver evolution = new Solvers.Evolution.GP_Solver();
            evolution.Species = species;
            evolution.FitnessDelegate = Fitness;

            GP_SolverInstruction instruction;
            do
            {
                // Each call adds one generation, and the line below reads the newest population
                // afterwards, so Populations.Count − 1 is its zero-based generation index.
                instruction = evolution.Evolve();
                Console.WriteLine("Generation {0}: best fitness {1:0.00}", species.Populations.Count - 1, species.Populations.MostRecent.MaximumFitness);
            }
            while (instruction == GP_SolverInstruction.@continue);
            Console.WriteLine("Evolution: {0}, fittest genome {1}, {2}", instruction, species.FittestGenome[0].Value, species.FittestGenome[1].Value);

            Solvers.Annealing.GP_Solver annealing = new Solvers.Annealing.GP_Solver();
            annealing.FitnessDelegate = Fitness;
            // The annealer gets a deep copy with new gene objects, so whatever it does to its
            // starting genome leaves the bauplan's genes unchanged.
            instruction = annealing.Anneal(new GP_Genome(bauplan));
            Console.WriteLine("Annealing: {0}, best fitness {1:0.00}, temperature {2:0.00e0}", instruction, annealing.History.FittestGenome().Fitness, annealing.CurrentTemperature);

            Application.Run(CreateWindow(species, annealing));
        }

        static Form CreateWindow(GP_Species species, Solvers.Annealing.GP_Solver annealing)
        {
            GP_Population last = species.Populations.MostRecent;
            List<IGP_FitnessStatistics> statistics = new List<IGP_FitnessStatistics>();
            // One entry per population, oldest first.
            foreach (GP_Population population in species.Populations)
                statistics.Add(population.FitnessStatistics);

            GP_SpeciesStatistics statisticsControl = new GP_SpeciesStatistics();
            statisticsControl.SetStatistics(statistics);
            GP_GenomeList list = new GP_GenomeList();
            list.AddGenome(last);
            // The list grows taller with every genome it holds, so it sits in an auto-scrolling
            // panel rather than straight in a table cell, and the panel scrolls the overflow.
            Panel listPanel = new Panel();
            listPanel.AutoScroll = true;
            listPanel.Controls.Add(list);
            GP_GenomeGraph graph = new GP_GenomeGraph();
            graph.AddGenome(last);
            GP_GenomeMap map = new GP_GenomeMap();
            GP_AnnealingTrackDisplay tracks = new GP_AnnealingTrackDisplay();
            tracks.History = annealing.History;
            GP_TemperatureStatistics temperature = new GP_TemperatureStatistics();
            temperature.Temperature = annealing.CurrentTemperature;

            TableLayoutPanel table = new TableLayoutPanel();
            table.Dock = DockStyle.Fill;
            table.ColumnCount = 3;
            table.RowCount = 2;
            for (int i = 0; i < 3; i++) table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.3f));
            for (int i = 0; i < 2; i++) table.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
            // The table fills row by row, so the first three controls form the top row and the
            // map, tracks and temperature display the bottom one.
            foreach (Control control in new Control[] { statisticsControl, listPanel, graph, map, tracks, temperature })
            {
                control.Dock = DockStyle.Fill;
                table.Controls.Add(control);
            }
            // Only the panel is docked by the loop above; the list inside it keeps its own size,
            // so its width is set by hand.
            list.Width = 280;

            Form form = new Form();
            form.Text = "Galapagos example";
            form.ClientSize = new System.Drawing.Size(900, 520);
            form.Controls.Add(table);
            // The map lays out its genomes in the background once it has a window to hand them to.
            form.Shown += delegate { map.SetGenomes(last); };
            return form;
        }
    }
}
