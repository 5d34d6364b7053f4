/*
 * Draws a population of genomes as dots on a 2D map, where each dot's place comes from a particle
 * layout driven by the distances between genomes. It also offers static helpers that paint a
 * single genome as a capsule of coloured bars. SetGenomes copies the incoming list and resets the
 * particle system. CreateGenomeMap then seeds one particle per genome from its normalised gene
 * values, fills the pairwise distance matrix and starts SolveDistribution with SolverCallback as
 * the receiver. Each callback stores the new particle positions and drops the cached pixel points,
 * and the next paint rebuilds them through MapParticles, which scales the particles' bounding box
 * into an aspect-preserving rectangle inside the padded client area. GP_GenomePainter clips to a
 * capsule outline, then paints the shading, the per-gene bars and the edges in that order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Galapagos.GUI.Particles;
using Galapagos.Solvers;

namespace Galapagos.GUI
{

  /// <summary>
  /// Genomes, particles and mapped points are matched by index, so entry i in each refers to the
  /// same genome; particles and points are nulled whenever their source changes and are rebuilt on
  /// demand.
  /// </summary>
  public class GP_GenomeMap : UserControl
  {

    #region Members ---------------------------------------------------------------------------

    private List<GP_Genome>     m_genomes   = new List<GP_Genome>();      // Solutions (result of the solve)
    private string              m_message;                            // Any message for the drawing surface.
    private GP_ParticleSystem   m_psystem   = new GP_ParticleSystem();    // Genome image system
    /// <summary>
    /// Null until the solver reports through SolverCallback; the genome map paints nothing while it
    /// is null.
    /// </summary>
    private GP_Vector[]         m_particles;                          // Solver results, positions of the genomes mapped to a 2d plane.
    /// <summary>
    /// Null means stale: PaintPopulation calls MapParticles to rebuild it before drawing.
    /// </summary>
    private Point[]             m_mapped_points;                      // Mapped points.
    private int                 m_rad_genome   = 3;                   // px radius of each genome.
    private int                 m_iterations   = 5000;                // Iterations
    /// <summary>
    /// Handed to NormaliseDistanceMatrix on each layout; setting DistanceWeight reruns the whole
    /// layout.
    /// </summary>
    private double              m_distance_weight = 0.005;
    private IContainer          components;

    #endregion

    #region Properties ------------------------------------------------------------------------

    public GP_GenomeMap()
    {
      InitializeComponent();

      // This should improve drawing performance somewhat.
      SetStyle(ControlStyles.UserPaint, true);
      // ResizeRedraw invalidates the whole surface on resize, which works with the Resize handler
      // that drops the cached pixel points.
      SetStyle(ControlStyles.ResizeRedraw, true);
      SetStyle(ControlStyles.AllPaintingInWmPaint, true);
      SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

      // Populate the control with some random data.
      if (GP_GUI.UseBogusDataInGUI) {PopulateControl();}
    }

    /// <summary>
    /// Returns the live list rather than a copy, so changes made by a caller neither restart the
    /// solver nor trigger a repaint.
    /// </summary>
    public IList<GP_Genome> Genomes()
    {
      return m_genomes;
    }

    /// <summary>
    /// Updates the control with genome information. This method will automatically trigger the 
    /// solver thread.
    /// </summary>
    public void SetGenomes(IEnumerable<GP_Genome> genomes)
    {
      // A null input is treated as an empty list, which clears the map.
      if (genomes == null)
      {
        genomes = new List<GP_Genome>(0);
      }

      m_message = null;

      if (m_psystem != null)
      {
        // any active solutions should be cancelled.
        m_psystem.ResetSystem();
      }

      // The copy is taken before clearing because the argument can be m_genomes itself
      // (DistanceWeight passes it back in); clearing first would empty the source.
      var copy = new List<GP_Genome>(genomes);
      m_genomes.Clear();
      m_genomes.AddRange(copy);

      // Do not attempt to visualise an extraordinary number of genomes.
      // This happens when genomes are disabled and imported from an external source.
      //
      if (m_genomes.Count > 1000)
      {
        // With 1001 genomes this message replaces the map, and the method returns before any
        // layout is started.
        m_message = "Too many genomes for a mapping display";
        m_genomes.Clear();
        Invalidate();
        return;
      }

      // Update the visual genomes
      m_particles     = null;
      m_mapped_points = null;

      // CreateGenomeMap returns at once for an empty list, leaving m_particles null so only the
      // grid is painted.
      CreateGenomeMap();
      Invalidate();
    }

    /// <summary>
    /// Get or sets the genome pixel radius.
    /// </summary>
    public int GenomeRadius
    {
      get { return m_rad_genome; }
      set
      {
        // Values below 1, including zero and negatives, are clamped to 1.
        m_rad_genome = value;
        if (m_rad_genome < 1)
          {m_rad_genome = 1;}

        Invalidate();
      }
    }

    /// <summary>
    /// Gets or sets the number of iterations to perform.
    /// </summary>
    public int Iterations
    {
      get { return m_iterations; }
      // Not validated, and only read the next time CreateGenomeMap runs.
      set { m_iterations = value; }
    }

    /// <summary>
    /// Gets or sets the distance weighting to apply.
    /// </summary>
    public double DistanceWeight
    {
      get { return m_distance_weight; }
      set
      {
        m_distance_weight = value;
        // Re-feeds the current list so the distance matrix is renormalised with the new weight.
        SetGenomes(m_genomes);
      }
    }

    /// <summary>
    /// Returns the client rectangle, accounting for Padding.
    /// This is the ideal place to draw.
    /// </summary>
    [Browsable(false)]
    private Rectangle GraphRegion
    {
      get
      {
        // For a 200x100 client area with a padding of 10 on every side, this yields the rectangle
        // (10, 10, 180, 80).
        var R = ClientRectangle;
        R.X     += Padding.Left;
        R.Y     += Padding.Top;
        R.Width  = R.Width  - Padding.Horizontal;
        R.Height = R.Height - Padding.Vertical;
        return R;
      }
    }

    #endregion

    #region Methods ---------------------------------------------------------------------------

    public void Clear()
    {
      m_genomes.Clear();
      m_particles     = null;
      m_mapped_points = null;
      Invalidate();
    }

    /// <summary>
    /// Builds two clusters of 50 two-gene genomes with genes in narrow bands of the 0..1000 range;
    /// the second cluster's fitness is offset by 100.
    /// </summary>
    private void PopulateControl()
    {
      var genomes = new List<GP_Genome>();
      var rnd = new Random();
      for (int i = 0; i < 50; i++)
      {
        var gene0 = new GP_Gene(rnd.Next(0, 50), 0, 1000);
        var gene1 = new GP_Gene(rnd.Next(200, 250), 0, 1000);

        var genome = new GP_Genome(new GP_Gene[] { gene0, gene1 });
        genome.Fitness = rnd.NextDouble();
        genome.FitnessInternal = genome.Fitness;
        genomes.Add(genome);
      }
      for (int i = 0; i < 50; i++)
      {
        var gene0 = new GP_Gene(rnd.Next(200, 300), 0, 1000);
        var gene1 = new GP_Gene(rnd.Next(500, 600), 0, 1000);

        var genome = new GP_Genome(new GP_Gene[] { gene0, gene1 });
        genome.Fitness = 100 + rnd.NextDouble();
        genome.FitnessInternal = genome.Fitness;
        genomes.Add(genome);
      }

      for (int i = 0; i < genomes.Count; i++)
      {
        // rnd.Next(2) yields 0 or 1, so both the dot style and the cross style appear.
        genomes[i].Offspring = rnd.Next(2);
      }

      SetGenomes(genomes);
    }
    
    /// <summary>
    /// Creates a new particle system based on the control mediums.
    /// </summary>
    private void CreateGenomeMap()
    {
      if (m_genomes == null)  {return;}
      if (m_genomes.Count == 0) {return;}
      // this particle system is used to position the genomes.
      m_particles = null;

      int count = m_genomes.Count;

      if (m_psystem == null)
        {m_psystem = new GP_ParticleSystem();}

      // Sizes the particle system to one particle per genome, in list order.
      m_psystem.PopulateSystem(count);

      // Particles start at points derived from the gene values.
      //
      for (int i = 0; i < m_genomes.Count; i++)
      {
        double x = 0;
        double y = 0;
        // Gene j feeds plane j mod 4: +x, +y, -x, -y. For normalised genes 0.2, 0.7, 0.5 the start
        // is x = 0.2 - 0.5 = -0.3 and y = 0.7.
        int plane = -1;
        for (int j = 0; j < m_genomes[i].Count; j++)
        {
          plane++;
          if (plane > 3)
            {plane = 0;}

          switch (plane)
          {
            case 0: x += m_genomes[i][j].NormalisedValue; break;
            case 1: y += m_genomes[i][j].NormalisedValue; break;
            case 2: x -= m_genomes[i][j].NormalisedValue; break;
            case 3: y -= m_genomes[i][j].NormalisedValue; break;
            default: break;
          }
        }

        m_psystem.SetParticle(i, x, y);
      }

      m_psystem.AddParticleNoise(0.005);

      // Create Distance Matrix
      for (int i = 0; i < count - 1; i++)
      {
        // Only pairs with i < j are set, each once: 100 genomes give 4950 calls.
        for (int j = i + 1; j < count; j++)
        {
          double d = m_genomes[i].Distance(m_genomes[j]);
          // Identical genomes have distance 0, so the value is floored at 1e-6 to keep every entry
          // positive.
          m_psystem.SetDistance(i, j, Math.Max(d, 1e-6));
        }
      }

      // Adjust distance ends
      m_psystem.NormaliseDistanceMatrix(m_distance_weight);

      // Spin up the thread for evaluation
      m_psystem.SolveDistribution(m_iterations, 25, this, SolverCallback);
    }

    /// <summary>
    /// Drops the pixel cache because a new set of particles has a new bounding box and must be
    /// remapped.
    /// </summary>
    private void SolverCallback(GP_Vector[] particles)
    {
      m_mapped_points = null;
      m_particles = particles;
      Invalidate();
    }

    /// <summary>
    /// Mapped points depend on GraphRegion, which includes Padding, so they must be recomputed.
    /// </summary>
    private void GP_GenomeMap_PaddingChanged(object sender, EventArgs e)
    {
      m_mapped_points = null;
      Invalidate();
    }

    private void GP_GenomeMap_Resize(object sender, EventArgs e)
    {
      m_mapped_points = null;
      Invalidate();
    }

    private void GP_GenomeMap_Paint(object sender, PaintEventArgs e)
    {
      e.Graphics.Clear(SystemColors.Control);

      // A non-empty message replaces the grid and the population entirely.
      if ((m_message != null)&&(m_message.Length > 0))
      {
        PaintMessage(e.Graphics);
        return;
      }

      PaintGrid(e.Graphics);
      PaintPopulation(e.Graphics);
    }

    private void PaintMessage(Graphics G)
    {
      if (m_message == null) {return;}
      if (m_message.Length == 0) {return;}

      // The text margin is a fixed 10 pixels on every side and ignores Padding.
      var R = ClientRectangle;
      R.Inflate(-10, -10);

      var sf = new StringFormat();
      sf.Alignment = StringAlignment.Near;
      sf.LineAlignment = StringAlignment.Center;
      sf.Trimming = StringTrimming.EllipsisCharacter;

      Brush brush = new SolidBrush(SystemColors.ControlText);
      G.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
      G.DrawString(m_message, Font, brush, R, sf);
      brush.Dispose();
      sf.Dispose();
    }

    private void PaintGrid(Graphics G)
    {
      G.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
      var R = GraphRegion;

      // Alpha 20 makes the grid lines faint against the background.
      var pen = new Pen(Color.FromArgb(20, SystemColors.ControlText));

      // Draws 11 lines in each direction at tenths, including both edges; for a width of 180, i =
      // 3 gives R.X + 54.
      for (int i = 0; i <= 10; i++)
      {
        int x = R.X + (int)((i / 10.0) * R.Width);
        int y = R.Y + (int)((i / 10.0) * R.Height);
        G.DrawLine(pen, R.X, y, R.Right, y);
        G.DrawLine(pen, x, R.Y, x, R.Bottom);
      }

      pen.Dispose();
    }

    private void PaintPopulation(Graphics G)
    {
      // Perform Fast checks.
      if (m_genomes == null) { return; }
      if (m_particles == null) { return; }
      // Lazily rebuilds the points after a callback, resize or padding change.
      if (m_mapped_points == null) { MapParticles(); }

      var genomes = m_genomes.ToArray();
      var points  = m_mapped_points;


      if (points == null) {return;}
      // Points and genomes are paired by index, so drawing stops if their counts differ.
      if (points.Length != genomes.Length) {return;}

      G.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

      var fill       = new SolidBrush(SystemColors.ControlText);
      // Red is used when the background is dark (brightness below 0.5) and DarkRed otherwise.
      var fill_solve = (BackColor.GetBrightness() < 0.5) ? new Pen(Color.Red, 2) : new Pen(Color.DarkRed, 2);


      // Paint Regular Genomes
      for (int i = 0; i < points.Length; i++)
      {
        // Genomes with a non-zero Offspring count become filled dots; those with zero are drawn as
        // crosses in the next loop, on top of the dots.
        if (genomes[i].Offspring == 0) { continue; }
        int X = points[i].X;
        int Y = points[i].Y;
        G.FillEllipse(fill, X - GenomeRadius, Y - GenomeRadius, 2 * GenomeRadius, 2 * GenomeRadius);
      }

      // Paint Solved Genomes
      for (int i = 0; i < points.Length; i++)
      {
        if (genomes[i].Offspring > 0) { continue; }
        int X = points[i].X;
        int Y = points[i].Y;
        G.DrawLine(fill_solve, X - GenomeRadius, Y - GenomeRadius, X + GenomeRadius, Y + GenomeRadius);
        G.DrawLine(fill_solve, X - GenomeRadius, Y + GenomeRadius, X + GenomeRadius, Y - GenomeRadius);
      }

      fill_solve.Dispose();
      fill.Dispose();
    }

    /// <summary>
    /// Attempts to map particles to points.
    /// </summary>
    private void MapParticles()
    {
      m_mapped_points = null;
      if (m_particles == null) { return; }
      if (m_particles.Length == 0) { return; }

      double xmin = double.MaxValue;
      double xmax = double.MinValue;
      double ymin = double.MaxValue;
      double ymax = double.MinValue;

      for (int i = 0; i < m_particles.Length; i++)
      {
        xmin = Math.Min(xmin, m_particles[i].X);
        xmax = Math.Max(xmax, m_particles[i].X);
        ymin = Math.Min(ymin, m_particles[i].Y);
        ymax = Math.Max(ymax, m_particles[i].Y);
      }

      double xden = xmax - xmin;
      double yden = ymax - ymin;
      // On NaN the cache stays null, so every later paint tries the mapping again.
      if (double.IsNaN(xden) || double.IsNaN(yden)) {return;}
      // The 0.1 floor avoids dividing by zero when all particles share a coordinate; then every
      // xrel is 0 and the dots sit on the left edge.
      if(xden < 0.1) {xden = 0.1;}
      if(yden < 0.1) {yden = 0.1;}

      // Expand the largest dimension so the genomes can fit inside the drawing area.
      var R = GraphRegion;

      // Fits the largest rectangle with the particles' width/height ratio inside the region, so
      // the map is not stretched.
      R = MapRectangleToRatio(R, xden / yden);

      // Map the particles into the R region.
      m_mapped_points = new Point[m_particles.Length];

      for (int i = 0; i < m_particles.Length; i++)
      {
        double x    = m_particles[i].X;
        double y    = m_particles[i].Y;
        double xrel = (x - xmin) / xden;
        double yrel = (y - ymin) / yden;
        

        // Floor truncates toward the top-left; screen y grows downward, so larger particle Y
        // values appear lower.
        int xpixel = (int)Math.Floor(R.X + (xrel * R.Width));
        int ypixel = (int)Math.Floor(R.Y + (yrel * R.Height));

        m_mapped_points[i] = new Point(xpixel, ypixel);
      }
    }

    /// <summary>
    /// Maps a region to a certain ratio in width/height.
    /// </summary>
    private Rectangle MapRectangleToRatio(Rectangle rec, double ratio)
    {
      // A minimum of 2 pixels keeps the fractions below from collapsing to zero.
      if (rec.Width < 2) {rec.Width = 2;}
      if (rec.Height < 2) {rec.Height = 2;}

      var center = new PointF(0.5f * (rec.Left + rec.Right), 0.5f * (rec.Top + rec.Bottom));

      float rf = (float)ratio;
      // Scales a 100*ratio by 100 box by the smaller fill fraction. For a 180x80 rectangle with
      // ratio 2: w = 200, h = 100, multi = 0.5 * min(0.9, 0.8) = 0.4, half sizes 80 and 40, giving
      // a centred 160x80 rectangle.
      float w = 100 * rf;
      float h = 100 * 1.0f;
      float wfrac = rec.Width / w;
      float hfrac = rec.Height / h;
      float multi = 0.5f * Math.Min(wfrac, hfrac);

      float xtol = w * multi;
      float ytol = h * multi;

      return Rectangle.FromLTRB(
        (int)(center.X - xtol),
        (int)(center.Y - ytol),
        (int)(center.X + xtol),
        (int)(center.Y + ytol));
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Wires up the Paint, PaddingChanged and Resize handlers that drive painting and cache
    /// invalidation.
    /// </summary>
    private void InitializeComponent()
    {
      SuspendLayout();
      // 
      // GP_GenomeMap
      // 
      AutoScaleDimensions = new SizeF(6F, 13F);
      AutoScaleMode = AutoScaleMode.Font;
      Name = "GP_GenomeMap";
      Paint += GP_GenomeMap_Paint;
      PaddingChanged += GP_GenomeMap_PaddingChanged;
      Resize += GP_GenomeMap_Resize;
      ResumeLayout(false);
    }

    #endregion
  }

  /// <summary>
  /// Provides static methods to paint a genome in a square area.
  /// </summary>
  internal class GP_GenomePainter
  {
    /// <summary>
    /// color0 is the colour at t = 0 and color1 the colour at t = 1; both are public mutable
    /// statics, so changing them alters every later Blend.
    /// </summary>
    public static Color color0 = Color.FromArgb(220, 255, 160);
    public static Color color1 = Color.FromArgb(100, 150, 40);

    private GP_GenomePainter()
    {
      // This class cannot be instantiated.
    }

    /// <summary>
    /// Paint the genome in a square surface.
    /// </summary>
    public static Bitmap Paint(GP_Genome genome, Size target)
    {
      if (genome == null) { throw new ArgumentNullException("genome"); }

      // In some cases we have genomes with no actual genes.
      // Do not paint those.
      if (genome.Count == 0) { return null; }
      
      // The caller owns and must dispose the returned bitmap.
      var image = new Bitmap(target.Width, target.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
      var G = Graphics.FromImage(image);
      Paint(genome, new Rectangle(new Point(), target), G);
      G.Dispose();
      return image;
    }

    /// <summary>
    /// Paint the genome in a square surface.
    /// </summary>
    public static void Paint(GP_Genome genome, Rectangle target, Graphics G)
    {
      if (genome == null) { throw new ArgumentNullException("genome"); }
      if (G == null) { throw new ArgumentNullException("G"); }

      // Stop painting if possible
      if (target.Height < 7) { return; }
      // Targets smaller than 7 pixels in either dimension are skipped; after the 2 pixel inset
      // that would leave under 3 pixels.
      if (target.Width < 7) { return; }

      try
      {
        target.Inflate(-2, -2);
        // Quickly define the capsule region in here
        var capsule = CapsuleRegion(target, 0);
        // The clip confines the shading and the segments to the capsule; the finally block
        // restores it even if painting throws.
        G.SetClip(capsule);

        PaintCapsuleShading(G, target);
        PaintSegments(G, genome, target);
        PaintCapsuleEdges(G, capsule);

        capsule.Dispose();
      }
      finally
      {
        G.ResetClip();
      }
    }

    /// <summary>
    /// Paints the base capsule.
    /// </summary>
    private static void PaintCapsuleShading(Graphics G, Rectangle target)
    {
      // Base
      var linb = new System.Drawing.Drawing2D.LinearGradientBrush(target,
        Color.FromArgb(255, 255, 230),
        Color.FromArgb(240, 235, 200),
        System.Drawing.Drawing2D.LinearGradientMode.Vertical);
      linb.WrapMode = System.Drawing.Drawing2D.WrapMode.TileFlipXY;
      G.FillRectangle(linb, target);
      linb.Dispose();
    }

    /// <summary>
    /// The wide translucent pens are drawn while the capsule clip is active, so only their inner
    /// halves show, as a soft inner shadow; the clip is then reset so the 3 px and 1 px outlines
    /// draw at full width.
    /// </summary>
    private static void PaintCapsuleEdges(Graphics G, System.Drawing.Drawing2D.GraphicsPath outline)
    {
      // SmoothingMode.AntiAlias does a lovely job here.
      // Dark edge on the path
      G.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
      
      using (
          Pen large = new Pen(Color.FromArgb(10, Color.Black), 8.0f)
        , med1 = new Pen(Color.FromArgb(15, Color.Black), 6.0f)
        , med2 = new Pen(Color.FromArgb(20, Color.Black), 5.0f)
        , small = new Pen(Color.FromArgb(25, Color.Black), 4.0f)
        )
      {
          G.DrawPath(large, outline);
          G.DrawPath(med1, outline);
          G.DrawPath(med2, outline);
          G.DrawPath(small, outline);
      }
        

      G.ResetClip();

      // Thick edge
      using (
        Pen kinda_thick   = new Pen(Color.FromArgb(30, Color.Black), 3.0f)
      , really_thin     = new Pen(Color.FromArgb(200, Color.Black), 1.0f))
      {
      
        G.DrawPath(kinda_thick, outline);
        G.DrawPath(really_thin, outline);
      }
    }

    private static void PaintSegments(Graphics G, GP_Genome genome, Rectangle target)
    {
      G.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
      #region Inflate to keep the segments clear of the rounded ends

      // Shrinks each side by half the height, the radius of the end caps; a 100x20 target becomes
      // 80 wide, starting 10 pixels in.
      target.Inflate(-target.Height / 2, 0);

      #endregion

      #region Colour
      var colours = new Color[genome.Count];
      for (int i = 0; i < genome.Count; i++)
      {
        colours[i] = Blend(genome[i].NormalisedValue);
      }

      #endregion

      #region Grouping

      var rects = new Rectangle[genome.Count];
      // Each gene gets an equal horizontal slot.
      double width_frac = target.Width / (double)genome.Count;

      for (int i = 0; i < genome.Count; i++)
      {
        double x0 = target.X + (i * width_frac);
        double x1 = x0 + width_frac;

        // Each side of a bar is inset by 10% to 40% of the slot, growing with the gene value. With
        // a slot of 20 and a value of 0.5, delta = 0.25 * 20 = 5, so the bar is 10 wide; a value
        // of 1 leaves only 4.
        double delta = (0.1 + genome[i].NormalisedValue * 0.3) * width_frac;

        int x0_t = (int)(x0 + delta);
        int x1_t = (int)(x1 - delta);

        var rect = Rectangle.FromLTRB(x0_t, target.Y, x1_t, target.Bottom);
        rects[i] = rect;
      }

      #endregion

      var brush = new SolidBrush(Color.Black);

      for (int i = 0; i < rects.Length; i++)
      { 
        brush.Color = colours[i];
        G.FillRectangle(brush, rects[i]);
      }

      brush.Dispose();
    }

    /// <summary>
    /// Builds end squares with a side equal to the height at both ends: the left arc sweeps from 90
    /// to 270 degrees and the right from 270 to 90, and closing the figure joins them with straight
    /// top and bottom edges.
    /// </summary>
    private static System.Drawing.Drawing2D.GraphicsPath CapsuleRegion(Rectangle target, int shrink)
    {
      var path = new System.Drawing.Drawing2D.GraphicsPath();

      var left = target;
      var right = target;

      left.Width = target.Height;

      right.Width = target.Height;
      right.X = target.Right - right.Width;

      left.Inflate(-shrink, -shrink);
      right.Inflate(-shrink, -shrink);

      path.AddArc(left, 90, 180);
      path.AddArc(right, 270, 180);
      path.CloseAllFigures();
      return path;
    }



    /// <summary>
    /// Returns a blend color for the requested blending value.
    /// </summary>
    /// <param name="t">A value between 0 and 1 to blend colours.</param>
    private static Color Blend(double t)
    {
      
      // Linear interpolation between the two colours; t = 0.5 gives (160, 202, 100). The clamps
      // below handle t outside 0..1.
      int r = (int)(color0.R + t * (color1.R - color0.R));
      int g = (int)(color0.G + t * (color1.G - color0.G));
      int b = (int)(color0.B + t * (color1.B - color0.B));

      if (r < 0) { r = 0; } else if (r > 255) { r = 255; }
      if (g < 0) { g = 0; } else if (g > 255) { g = 255; }
      if (b < 0) { b = 0; } else if (b > 255) { b = 255; }

      return Color.FromArgb(r, g, b);
    }
  }
}
