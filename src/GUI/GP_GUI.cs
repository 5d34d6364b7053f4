/*
 * Maps one generation's fitness statistics onto vertical pixel positions inside a drawing area,
 * and draws faint grid lines and genome polylines with GDI+. The SolveStatisticsUI overloads all
 * lead into the one that takes plain doubles and integer top and bottom bounds. That overload
 * scales each value against a global min/max range, applies an optional power curve and clamps the
 * results so the population band is at least 6 pixels tall. The Rectangle overloads turn those y
 * values into full-width bands. The drawing helpers are stateless; the only shared state is the
 * UseBogusDataInGUI flag.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Galapagos.Properties;
using Galapagos.Solvers;
using Galapagos.Solvers.Evolution;

namespace Galapagos.GUI
{
  // -----------------------------------------------------------------------------
  // Global static class:
  // -----------------------------------------------------------------------------
  public sealed class GP_GUI
  {

    /// <summary>
    /// The constructor is private, so this all-static class cannot be created from outside.
    /// </summary>
    private GP_GUI()
    {
    }

    /// <summary>
    /// Read by the GP_SpeciesStatistics constructor: while this is true, every new control of that
    /// type fills itself with 50 generations of random statistics.
    /// </summary>
    public static bool UseBogusDataInGUI = true;

    /// <summary>
    /// Reads the minimum, maximum, deviation and average from stats. Returns the population,
    /// deviation and average bands as rectangles that span the full width of area.
    /// </summary>
    public static void SolveStatisticsUI(double global_min,
                                          double global_max,
                                          IGP_FitnessStatistics stats,
                                          Rectangle area,
                                          double log_scale,
                                          out Rectangle rec_pop,
                                          out Rectangle rec_dev,
                                          out Rectangle rec_avg)
    {
      SolveStatisticsUI(global_min,
                        global_max,
                        stats.MinimumFitness,
                        stats.MaximumFitness,
                        stats.FitnessDeviation,
                        stats.AverageFitness,
                        area,
                        log_scale,
                        out rec_pop,
                        out rec_dev,
                        out rec_avg);
    }
    /// <summary>
    /// Reads the same four values from stats but returns raw y coordinates; GP_SpeciesStatistics
    /// calls this once per stage.
    /// </summary>
    public static void SolveStatisticsUI(double global_min,
                                          double global_max,
                                          IGP_FitnessStatistics stats,
                                          int area_top,
                                          int area_bottom,
                                          double log_scale,
                                          out int y_pop0,
                                          out int y_pop1,
                                          out int y_dev0,
                                          out int y_dev1,
                                          out int y_avrg)
    {
      SolveStatisticsUI(global_min,
                        global_max,
                        stats.MinimumFitness,
                        stats.MaximumFitness,
                        stats.FitnessDeviation,
                        stats.AverageFitness,
                        area_top,
                        area_bottom,
                        log_scale,
                        out y_pop0,
                        out y_pop1,
                        out y_dev0,
                        out y_dev1,
                        out y_avrg);
    }
    public static void SolveStatisticsUI(double global_min,
                                          double global_max,
                                          double local_min,
                                          double local_max,
                                          double local_dev,
                                          double local_avg,
                                          Rectangle area,
                                          double log_scale,
                                          out Rectangle rec_pop,
                                          out Rectangle rec_dev,
                                          out Rectangle rec_avg)
    {
      int y_pop0, y_pop1, y_dev0, y_dev1, y_avrg;
      SolveStatisticsUI(global_min,
                        global_max,
                        local_min,
                        local_max,
                        local_dev,
                        local_avg,
                        area.Top,
                        area.Bottom,
                        log_scale,
                        out y_pop0,
                        out y_pop1,
                        out y_dev0,
                        out y_dev1,
                        out y_avrg);

      // The average becomes a 3-pixel strip centred on y_avrg, so even a single line shows as a
      // rectangle.
      int v0 = y_avrg - 1;
      int v1 = y_avrg + 1;

      // FromLTRB takes the top edge before the bottom, so the maximum's y (y_pop1) comes first.
      // For example, y_pop1 = 20 and y_pop0 = 80 give a band 60 pixels high.
      rec_pop = Rectangle.FromLTRB(area.X, y_pop1, area.Right, y_pop0);
      rec_dev = Rectangle.FromLTRB(area.X, y_dev1, area.Right, y_dev0);
      rec_avg = Rectangle.FromLTRB(area.X, v0, area.Right, v1);
    }
    public static void SolveStatisticsUI(double global_min,
                                          double global_max,
                                          double local_min,
                                          double local_max,
                                          double local_dev,
                                          double local_avg,
                                          int area_top,
                                          int area_bottom,
                                          double log_scale,
                                          out int y_pop0,
                                          out int y_pop1,
                                          out int y_dev0,
                                          out int y_dev1,
                                          out int y_avrg)
    {
      int height = area_bottom - area_top;

      // g_stp is the reciprocal of the global range, so global_min maps to 0 and global_max to 1.
      // A zero or inverted range gives 0, which puts every value on the bottom edge.
      double g_stp = (global_max > global_min) ? 1.0 / (global_max - global_min) : 0.0;
      double l_min = (local_min - global_min) * g_stp;
      double l_max = (local_max - global_min) * g_stp;
      double l_avg = (local_avg - global_min) * g_stp;
      // The deviation band is avg ± dev, centred on the average, and can reach beyond the local
      // min and max.
      double l_dv0 = ((local_avg - local_dev) - global_min) * g_stp;
      double l_dv1 = ((local_avg + local_dev) - global_min) * g_stp;

      // Negative fractions are raised to 0 so that Math.Pow never gets a negative base. Fractions
      // above 1 are not limited here.
      l_min = Math.Max(l_min, 0);
      l_max = Math.Max(l_max, 0);
      l_avg = Math.Max(l_avg, 0);
      l_dv0 = Math.Max(l_dv0, 0);
      l_dv1 = Math.Max(l_dv1, 0);

      // log_scale is used as an exponent. With 3, a fraction of 0.5 becomes 0.125, which squeezes
      // low values toward the bottom and spreads out the top of the range.
      if (log_scale != 1.0)
      {
        l_min = Math.Pow(l_min, log_scale);
        l_max = Math.Pow(l_max, log_scale);
        l_avg = Math.Pow(l_avg, log_scale);
        l_dv0 = Math.Pow(l_dv0, log_scale);
        l_dv1 = Math.Pow(l_dv1, log_scale);
      }

      // Screen y grows downward, so fraction 0 lands on area_bottom and 1 on area_top. For
      // example, bottom 100, height 80 and fraction 0.25 give y 80.
      y_pop0 = (int)(area_bottom - l_min * height);
      y_pop1 = (int)(area_bottom - l_max * height);
      y_dev0 = (int)(area_bottom - l_dv0 * height);
      y_dev1 = (int)(area_bottom - l_dv1 * height);
      y_avrg = (int)(area_bottom - l_avg * height);

      // Makes the population band at least 6 pixels tall without passing the area's edges. For
      // example, y_pop0 = y_pop1 = 50 becomes y_pop0 = 56 and y_pop1 = 50.
      y_pop0 = Math.Max(y_pop0, y_pop1 + 6);
      y_pop0 = Math.Min(y_pop0, area_bottom);
      y_pop1 = Math.Min(y_pop1, y_pop0 - 6);
      y_pop1 = Math.Max(y_pop1, area_top);

      // Keeps the average line inside the population band, at least 2 pixels above its bottom and
      // 3 below its top. When the band is too narrow for both, the second clamp wins.
      y_avrg = Math.Min(y_avrg, y_pop0 - 2);
      y_avrg = Math.Max(y_avrg, y_pop1 + 3);

      // Cuts the deviation band to the population band's edges.
      y_dev0 = Math.Min(y_dev0, y_pop0);
      y_dev1 = Math.Max(y_dev1, y_pop1);
    }

    /// <summary>
    /// Draws five horizontal lines at quarter heights, both side borders, and columns - 2 evenly
    /// spaced inner vertical lines. For example, columns = 5 adds inner lines at 0.25, 0.5 and 0.75
    /// of the width.
    /// </summary>
    internal static void DrawGraphGrid(Graphics G, Rectangle R, int columns, Color col)
    {
      DrawHorizontalLine(G, R, 0.00, col);
      DrawHorizontalLine(G, R, 0.25, col);
      DrawHorizontalLine(G, R, 0.50, col);
      DrawHorizontalLine(G, R, 0.75, col);
      DrawHorizontalLine(G, R, 1.00, col);

      DrawVerticalLine(G, R, 0.00, col);
      DrawVerticalLine(G, R, 1.00, col);

      if (columns > 2)
      {
        for (int i = 1; i < columns - 1; i++)
        {
          double c = i / (double)(columns - 1);
          DrawVerticalLine(G, R, c, col);
        }
      }
    }

    /// <summary>
    /// y is a fraction of the height measured upward from R.Bottom. Each call makes and disposes
    /// its own pen at alpha 30.
    /// </summary>
    internal static void DrawHorizontalLine(Graphics G, Rectangle R, double y, Color col)
    {
      int h = (int)(R.Bottom - y * R.Height);
      Pen pen = new Pen(Color.FromArgb(30, col));
      G.DrawLine(pen, R.Left, h, R.Right, h);
      pen.Dispose();
    }
    internal static void DrawVerticalLine(Graphics G, Rectangle R, double x, Color col)
    {
      int v = (int)(R.Left + x * R.Width);
      Pen pen = new Pen(Color.FromArgb(30, col));
      G.DrawLine(pen, v, R.Top, v, R.Bottom);
      pen.Dispose();
    }
    /// <summary>
    /// Spreads the genes evenly across rec's width, one vertex per gene, using each gene's
    /// NormalisedValue as height from the bottom. An empty genome returns null. A single gene gives
    /// a flat two-point line across the full width, since the spacing below would divide by zero.
    /// </summary>
    internal static Point[] MultiDimensionalPointGraphVertices(Rectangle rec, GP_Genome genome)
    {
      if (genome.Count == 0)
        return null;
      if (genome.Count == 1)
      {
        double v = genome[0].NormalisedValue;
        int h = (int)(rec.Bottom - v * rec.Height);
        return new Point[]{
          new Point(rec.Left, h),
          new Point(rec.Right, h)
        };
      }

      Point[] vertices = new Point[genome.Count];
      for (int i = 0; i < genome.Count; i++)
      {
        // t runs from 0 to 1 across the indices; for example, 5 genes give 0, 0.25, 0.5, 0.75 and
        // 1.
        double t = (i / (double)(genome.Count - 1));
        double v = genome[i].NormalisedValue;

        int x = (int)(rec.Left + t * rec.Width);
        int y = (int)(rec.Bottom - v * rec.Height);
        vertices[i] = new Point(x, y);
      }

      return vertices;
    }
    /// <summary>
    /// Wraps the vertices in a new GraphicsPath, or returns null for an empty genome. The caller
    /// owns the returned path and must dispose it.
    /// </summary>
    internal static GraphicsPath MultiDimensionalPointGraph(Rectangle rec, GP_Genome genome)
    {
      Point[] vertices = MultiDimensionalPointGraphVertices(rec, genome);
      if (vertices == null)
        return null;
      if (vertices.Length < 2)
        return null;

      GraphicsPath path = new GraphicsPath();
      path.AddLines(vertices);
      return path;
    }

  }
}
