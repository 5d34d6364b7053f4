/*
 * Provides a user control that draws a fitness chart with one fixed-width column, a stage, per
 * statistics entry and a generation number beneath each. Each stage shows the population range, a
 * deviation band around the average and the average line. Every paint reruns LayoutStages to
 * rebuild m_stages from the statistics, the width and the pan offset, then gets each stage's y
 * positions from GP_GUI.SolveStatisticsUI against the overall min and max. The selection is a pair
 * of stage indices changed by clicks, drags, arrow keys and Ctrl shortcuts, and each change raises
 * SelectedIndexChanged. Dragging with the right button pans sideways and changes the log-scale
 * exponent.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Runtime.Versioning;
using Galapagos.Solvers;
using Galapagos.Solvers.Evolution;

using Galapagos.Properties;

namespace Galapagos.GUI
{
  public class GP_SpeciesStatistics: UserControl
  {
    public delegate void SelectedIndexChangedEventHandler(object sender, GP_SelectedIndexEventArgs e);
    public event SelectedIndexChangedEventHandler SelectedIndexChanged;
    void OnSelectedIndexChanged()
    {
      // The event args carry both selection ends in stored order, which may be descending.
      GP_SelectedIndexEventArgs e = new GP_SelectedIndexEventArgs(m_sel0, m_sel1);

      // Invoking a local copy means a handler that unsubscribes between the null check and the
      // call cannot cause a null reference.
      SelectedIndexChangedEventHandler copy = SelectedIndexChanged;
      if (copy != null)
        copy(this, e);
    }

    public int SelectedIndex0
    {
      get
      {
        return m_sel0;
      }
      // Values below -1 become -1, meaning no selection. Setting the current value does nothing,
      // so the event fires only on a real change. No upper bound against the statistics count is
      // applied here, unlike SetSelection.
      set
      {
        int v = Math.Max(value, -1);
        if (m_sel0 == v) return;

        m_sel0 = v;
        Invalidate();
        OnSelectedIndexChanged();
      }
    }
    public int SelectedIndex1
    {
      get
      {
        return m_sel1;
      }
      // Same rules as SelectedIndex0, applied to the other end of the selection.
      set
      {
        int v = Math.Max(value, -1);
        if (m_sel1 == v) return;

        m_sel1 = v;
        Invalidate();
        OnSelectedIndexChanged();
      }
    }
    /// <summary>
    /// The first stage is labelled with this number, and each later stage with this number plus its
    /// index.
    /// </summary>
    public int FirstGeneration
    {
      get
      {
        return m_first_generation;
      }
      set
      {
        m_first_generation = value;
        Invalidate();
      }
    }
    public double LogScale
    {
      get
      {
        return m_log_scale;
      }
      // Kept within 1 to 10. A value of 1 means linear scaling in SolveStatisticsUI; larger values
      // are the exponent applied to the normalised fitness.
      set
      {
        m_log_scale = value;
        m_log_scale = Math.Max(m_log_scale, 1.0);
        m_log_scale = Math.Min(m_log_scale, 10.0);
        Invalidate();
      }
    }
    public int PanOffset
    {
      get
      {
        return m_pan_offset;
      }
      // The offset is only ever zero or negative and shifts the stages left. If all stages fit in
      // the client width it resets to 0; otherwise the last stage can move at most 4 pixels inside
      // the right edge. For example, stages 800 pixels wide in a client whose Right is 500 give tw
      // = -300, so the offset cannot go below -304.
      set
      {
        m_pan_offset = value;
        m_pan_offset = Math.Min(m_pan_offset, 0);
        if ((m_stages == null) || (m_stages.Count == 0))
        {
          m_pan_offset = 0;
        }
        else
        {
          // LayoutStages adds the old offset, but only the span between the first and last stage
          // is used here, and the offset does not change that.
          LayoutStages();
          int tw_stages = m_stages[m_stages.Count - 1].Right - m_stages[0].Left;
          int tw = this.ClientRectangle.Right - tw_stages;
          if (tw >= 0)
          {
            m_pan_offset = 0;
          }
          else
          {
            m_pan_offset = Math.Max(m_pan_offset, tw - 4);
          }
        }
        Invalidate();
      }
    }

    /// <summary>
    /// Moves both selection ends by i while keeping their distance apart. If either end would leave
    /// 0..Count-1, the pair slides back inside; for example, 2..4 shifted by -5 becomes -3..-1 and
    /// then 0..2. With no selection, either direction ends at 0..0. Returns true only if the
    /// selection changed.
    /// </summary>
    public bool ShiftSelection(int i)
    {
      if (i == 0)
        return false;
      if (m_statistics == null)
        return false;

      int idx0 = SelectedIndex0;
      int idx1 = SelectedIndex1;

      idx0 += i;
      idx1 += i;

      int lo = Math.Min(idx0, idx1);
      if (lo < 0)
      {
        idx0 -= lo;
        idx1 -= lo;
      }

      int last = m_statistics.Count - 1;
      int hi = Math.Max(idx0, idx1);
      if (hi > last)
      {
        idx0 -= (hi - last);
        idx1 -= (hi - last);
      }

      if ((m_sel0 == idx0) && (m_sel1 == idx1))
        return false;

      m_sel0 = idx0;
      m_sel1 = idx1;

      Invalidate();
      OnSelectedIndexChanged();

      return true;
    }
    /// <summary>
    /// Colour of the population outlines and the thicker average line. Like every colour property
    /// here, setting it repaints the control.
    /// </summary>
    [Description("Gets or sets the Graph edge colour."), Category("Colours")]
    public Color GraphEdge
    {
      get
      {
        return col_edge;
      }
      set
      {
        col_edge = value;
        Invalidate();
      }
    }
    [Description("Gets or sets the Graph deviation colour."), Category("Colours")]
    public Color GraphDeviation
    {
      get
      {
        return col_dev;
      }
      set
      {
        col_dev = value;
        Invalidate();
      }
    }
    [Description("Gets or sets the Graph population colour."), Category("Colours")]
    public Color GraphPopulation
    {
      get
      {
        return col_pop;
      }
      set
      {
        col_pop = value;
        Invalidate();
      }
    }
    /// <summary>
    /// Outline colour of the selection bar.
    /// </summary>
    [Description("Gets or sets the selected Graph edge colour."), Category("Colours")]
    public Color GraphEdgeSelected
    {
      get
      {
        return col_edge_selected;
      }
      set
      {
        col_edge_selected = value;
        Invalidate();
      }
    }
    [Description("Gets or sets the selected Graph deviation colour."), Category("Colours")]
    public Color GraphDeviationSelected
    {
      get
      {
        return col_dev_selected;
      }
      set
      {
        col_dev_selected = value;
        Invalidate();
      }
    }
    /// <summary>
    /// Fill colour of the selection bar, drawn at alpha 80.
    /// </summary>
    [Description("Gets or sets the selected Graph population colour."), Category("Colours")]
    public Color GraphPopulationSelected
    {
      get
      {
        return col_pop_selected;
      }
      set
      {
        col_pop_selected = value;
        Invalidate();
      }
    }
    // -------------------------------------------------------------------------------
    // Set a new GP_FitnessStatistics collection.
    //
    // These are the statistics to be displayed.
    public void SetStatistics(List<IGP_FitnessStatistics> statistics)
    {
      // The list is stored by reference, and Refresh repaints at once rather than queueing a
      // paint. The selection is not re-clamped to the new count; PaintSelectionBar clamps it when
      // drawing.
      m_statistics = statistics;
      Refresh();
    }
    [Browsable(false)]
    public List<IGP_FitnessStatistics> GetStatistics()
    {
      return m_statistics;
    }

    /// <summary>
    /// Builds 50 random generations whose values drift upward with i: minimum i to 29+i, average
    /// 35+i to 44+i, maximum 50+i to 79+i. This keeps min, average and max in order.
    /// </summary>
    void CreateBogusStatistics()
    {
      Random rnd = new Random();

      List<IGP_FitnessStatistics> statistics = new List<IGP_FitnessStatistics>();
      for (int i = 0; i < 50; i++)
      {
        GP_FitnessStatistics S = new GP_FitnessStatistics();
        int min = rnd.Next(i, 30 + i);
        int max = rnd.Next(50 + i, 80 + i);
        int avg = rnd.Next(35 + i, 45 + i);
        int dev = rnd.Next(5, 10);

        S.MinimumFitness = min;
        S.MaximumFitness = max;
        S.AverageFitness = avg;
        S.FitnessDeviation = dev;
        statistics.Add(S);
      }
      SetStatistics(statistics);
    }
    /// <summary>
    /// Drops the statistics and the selection. SetSelection raises SelectedIndexChanged only if
    /// something was selected.
    /// </summary>
    public void Clear()
    {
      m_statistics = null;
      SetSelection(-1);
      Invalidate();
    }
    public void SetSelection(int index)
    {
      SetSelection(index, index);
    }
    public void SetSelection(int index0, int index1)
    {
      // Clamps both ends to -1..Count-1, or to -1 when there are no statistics, so callers may
      // pass int.MaxValue to mean the last index. index0 may exceed index1, and painting puts them
      // in order. The event fires only when the pair changes.
      index0 = Math.Max(index0, -1);
      index1 = Math.Max(index1, -1);
      if (m_statistics == null)
      {
        index0 = -1;
        index1 = -1;
      }
      else
      {
        index0 = Math.Min(index0, m_statistics.Count - 1);
        index1 = Math.Min(index1, m_statistics.Count - 1);
      }
      if ((m_sel0 == index0) && (m_sel1 == index1)) return;

      m_sel0 = index0;
      m_sel1 = index1;
      OnSelectedIndexChanged();
      Invalidate();
    }

    /// <summary>
    /// Horizontal shift of every stage in pixels; it stays zero or negative through PanOffset.
    /// </summary>
    int m_pan_offset = 0;
    // -----------------------------------------------------------------------------
    // private atributes:
    int m_sel0 = -1;
    /// <summary>
    /// m_sel0 is the anchor and m_sel1 the moving end of the selection; -1 means none, and the two
    /// may be in either order.
    /// </summary>
    int m_sel1 = -1;
    int m_first_generation = 1;
    /// <summary>
    /// The default exponent of 3 lies within the 1 to 10 range that LogScale enforces.
    /// </summary>
    double m_log_scale = 3.0;
    List<IGP_FitnessStatistics> m_statistics;
    /// <summary>
    /// The message of each exception caught while painting is appended here.
    /// </summary>
    List<string> m_exceptions = new List<string>();
    /// <summary>
    /// One pixel rectangle per statistics entry, rebuilt by LayoutStages on every paint and every
    /// PanOffset change.
    /// </summary>
    List<Rectangle> m_stages = new List<Rectangle>();
    Color col_edge = Color.FromArgb(150, 0, 0);
    Color col_dev = Color.FromArgb(255, 155, 0);
    Color col_pop = Color.FromArgb(255, 220, 60);
    Color col_edge_selected = Color.FromArgb(0, 0, 100);
    Color col_dev_selected = Color.FromArgb(60, 65, 205);
    Color col_pop_selected = Color.FromArgb(125, 130, 230);

    public GP_SpeciesStatistics()
    {
      InitializeComponent();
      // Selectable lets the control take focus for keyboard selection. The double-buffering and
      // ResizeRedraw styles repaint the whole chart on resize without flicker.
      SetStyle(ControlStyles.Selectable, true);
      SetStyle(ControlStyles.UserPaint, true);
      SetStyle(ControlStyles.ResizeRedraw, true);
      SetStyle(ControlStyles.AllPaintingInWmPaint, true);
      SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
      SetStyle(ControlStyles.ContainerControl, false);

      // While the global flag is set, random statistics are shown until SetStatistics or Clear
      // replaces them.
      if (GP_GUI.UseBogusDataInGUI)
      {
        // Create bogus data: FOR TESTING PURPOSES.
        CreateBogusStatistics();
      }
    }

    /// <summary>
    /// Lays out the stages, then draws clipped to the graph area: the selection bar, the chart, and
    /// the bar again on top of the fills. The axes and labels are drawn unclipped so the labels
    /// under the graph area appear. If anything throws, its message is stored and another paint is
    /// queued.
    /// </summary>
    private void GP_SpeciesStatistics_Paint(object sender, PaintEventArgs e)
    {
      e.Graphics.Clear(SystemColors.Control);
      try
      {
        LayoutStages();

        e.Graphics.SetClip(GraphArea);

        PaintSelectionBar(e.Graphics);
        PaintGraphPolygon(e.Graphics);
        PaintSelectionBar(e.Graphics);

        e.Graphics.ResetClip();
        PaintGraphAxes(e.Graphics);
        return;
      }
      catch (Exception E)
      {
        m_exceptions.Add(E.Message);
        Invalidate();
      }
      finally
      {
        e.Graphics.ResetClip();
      }
    }

    Rectangle ContentArea
    {
      get
      {
        // The client rectangle shrunk by Padding, plus one more pixel on the right and bottom so
        // lines drawn on the Right and Bottom edges stay visible.
        Rectangle rec = ClientRectangle;
        rec.X += Padding.Left;
        rec.Y += Padding.Top;
        rec.Width -= Padding.Horizontal + 1;
        rec.Height -= Padding.Vertical + 1;
        return rec;
      }
    }
    Rectangle GraphArea
    {
      get
      {
        Rectangle rec = ContentArea;
        // Keeps a 17-pixel strip below the graph for generation labels.
        rec.Height -= 17;
        return rec;
      }
    }
    /// <summary>
    /// Gives each stage an equal share of the graph width, limited to 16..24 pixels. With many
    /// generations the stages run past the right edge and are reached by panning. For example, a
    /// width of 300 with 10 entries gives 30, which is cut to 24.
    /// </summary>
    void LayoutStages()
    {
      m_stages.Clear();

      if (m_statistics == null)
        return;
      if (m_statistics.Count == 0)
        return;

      Rectangle rec = GraphArea;
      int stage_width = (int)Math.Floor(rec.Width / (double)m_statistics.Count);
      stage_width = Math.Min(stage_width, 24);
      stage_width = Math.Max(stage_width, 16);
      for (int i = 0; i < m_statistics.Count; i++)
      {
        Rectangle stage = new Rectangle(rec.X + i * stage_width, rec.Y, stage_width, rec.Height);
        m_stages.Add(stage);
      }

      for (int i = 0; i < m_stages.Count; i++)
      {
        Rectangle stage = m_stages[i];
        // This uses the PanOffset getter; only the setter calls LayoutStages, so there is no
        // recursion.
        stage.X += PanOffset;
        m_stages[i] = stage;
      }
    }

    /// <summary>
    /// Places horizontal lines at tenths of the range, passed through the same exponent as the
    /// data. With LogScale 3 the 0.5 line sits at 0.125 of the height. The baseline is opaque, and
    /// the middle and top lines are stronger than the rest.
    /// </summary>
    void PaintGraphAxes(Graphics G)
    {
      G.SmoothingMode = SmoothingMode.None;
      Rectangle rec = GraphArea;

      PaintGraphLineHorizontal(G, rec, Math.Pow(0.0, LogScale), 255);
      PaintGraphLineHorizontal(G, rec, Math.Pow(0.1, LogScale), 10);
      PaintGraphLineHorizontal(G, rec, Math.Pow(0.2, LogScale), 10);
      PaintGraphLineHorizontal(G, rec, Math.Pow(0.3, LogScale), 10);
      PaintGraphLineHorizontal(G, rec, Math.Pow(0.4, LogScale), 10);
      PaintGraphLineHorizontal(G, rec, Math.Pow(0.5, LogScale), 50);
      PaintGraphLineHorizontal(G, rec, Math.Pow(0.6, LogScale), 10);
      PaintGraphLineHorizontal(G, rec, Math.Pow(0.7, LogScale), 10);
      PaintGraphLineHorizontal(G, rec, Math.Pow(0.8, LogScale), 10);
      PaintGraphLineHorizontal(G, rec, Math.Pow(0.9, LogScale), 10);
      PaintGraphLineHorizontal(G, rec, Math.Pow(1.0, LogScale), 100);

      PaintGraphLineVertical(G, rec, 0.0, 255);

      Brush str_brush = new SolidBrush(SystemColors.ControlText);
      if (m_stages.Count > 0)
      {
        // prev_w is the right edge of the last drawn label. A label is drawn only if it starts
        // more than a pixel past prev_w and inside the graph's horizontal range, so crowded labels
        // are skipped rather than overlapped. Every stage still gets its dotted guide line.
        int prev_w = Int32.MinValue;
        G.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
        for (int i = 0; i < m_stages.Count; i++)
        {
          int x = (int)Math.Floor(m_stages[i].X + 0.5 * m_stages[i].Width);
          PaintGraphLineDottedVertical(G, rec, x, 35);
          string label = (FirstGeneration + i).ToString();
          SizeF M = G.MeasureString(label, Font);
          int label_width = (int)Math.Ceiling(M.Width);
          int x_offset = (int)(label_width * 0.5);
          x = (x - x_offset);
          if ((x > (prev_w + 1)) && (x >= rec.X) && (x <= rec.Right))
          {
            prev_w = x + label_width;
            G.DrawString(label, Font, str_brush, x, rec.Bottom + 2);
          }
        }
      }

      str_brush.Dispose();
    }
    // -----------------------------------------------------------------------------
    // Paint controlled graph component
    // -----------------------------------------------------------------------------
    void PaintGraphPolygon(Graphics G)
    {
      if (m_stages == null) return;

      if (m_statistics == null)
        return;
      if (m_stages.Count == 0)
        return;
      // At least two entries are needed to join stage centres with lines.
      if (m_statistics.Count < 2)
        return;

      // The shared vertical scale runs from the lowest minimum to the highest maximum across all
      // generations.
      double min = Double.MaxValue;
      double max = Double.MinValue;
      for (int i = 0; i < m_statistics.Count; i++)
      {
        min = Math.Min(min, m_statistics[i].MinimumFitness);
        max = Math.Max(max, m_statistics[i].MaximumFitness);
      }

      // Holds the five polylines through the stage centres: left1 for the minimum, left2 for the
      // maximum, right1 and right2 for the lower and upper deviation, plus the average.
      GraphicsPath path_left1 = new GraphicsPath();
      GraphicsPath path_left2 = new GraphicsPath();
      GraphicsPath path_right1 = new GraphicsPath();
      GraphicsPath path_right2 = new GraphicsPath();
      GraphicsPath path_average = new GraphicsPath();
      {
        double prev_max = m_statistics[0].MaximumFitness;
        List<Point> bumps = new List<Point>();

        Point left1_prev = Point.Empty;
        Point left2_prev = Point.Empty;
        Point right1_prev = Point.Empty;
        Point right2_prev = Point.Empty;
        Point average_prev = Point.Empty;
        for (int i = 0; i < m_statistics.Count; i++)
        {
          Rectangle stage = m_stages[i];

          int y_pop0, y_pop1, y_dev0, y_dev1, y_avrg;
          GP_GUI.SolveStatisticsUI(min, max, m_statistics[i], stage.Top, stage.Bottom, LogScale, out y_pop0, out y_pop1, out y_dev0, out y_dev1, out y_avrg);

          int x1 = stage.X + (stage.Width / 2);

          // Each segment joins the previous stage's centre to this one. Whenever the maximum
          // fitness rises above the previous generation's, a bump marker is recorded at this
          // maximum point.
          if (i > 0)
          {
            path_left1.AddLine(left1_prev, new Point(x1, y_pop0));
            path_left2.AddLine(left2_prev, new Point(x1, y_pop1));
            path_right1.AddLine(right1_prev, new Point(x1, y_dev0));
            path_right2.AddLine(right2_prev, new Point(x1, y_dev1));
            path_average.AddLine(average_prev, new Point(x1, y_avrg));

            double z = m_statistics[i].MaximumFitness;
            if (z > prev_max)
            {
              bumps.Add(new Point(x1, y_pop1));
            }
            prev_max = z;
          }
          left1_prev = new Point(x1, y_pop0);
          left2_prev = new Point(x1, y_pop1);
          right1_prev = new Point(x1, y_dev0);
          right2_prev = new Point(x1, y_dev1);
          average_prev = new Point(x1, y_avrg);
        }

        // Reversing the lower edges lets each pair join into one outline, running back along the
        // lower edge and then forward along the upper edge, which fills as a closed band.
        path_left1.Reverse();
        path_right1.Reverse();

        GraphicsPath path_poly = new GraphicsPath();
        GraphicsPath path_dev = new GraphicsPath();
        GraphicsPath path_rest = new GraphicsPath();
        path_poly.AddPath(path_left1, true);
        path_poly.AddPath(path_left2, true);
        path_dev.AddPath(path_right1, true);
        path_dev.AddPath(path_right2, true);
        // Joins the average line to the reversed minimum edge, so the hatch covers the area
        // between the average and the minimum.
        path_rest.AddPath(path_average, true);
        path_rest.AddPath(path_left1, true);

        Pen pen0 = new Pen(GraphEdge);
        Pen pen1 = new Pen(GraphEdge, 2);
        Brush brushPopulation = new SolidBrush(GraphPopulation);
        Brush brushDeviation = new SolidBrush(GraphDeviation);
        Brush brushHatch = new HatchBrush(HatchStyle.DarkDownwardDiagonal, Color.FromArgb(40, SystemColors.ControlText), Color.Transparent);

        // Fill order matters: deviation paints over population and the hatch over both. The
        // outlines and the 2-pixel average line come last.
        G.SmoothingMode = SmoothingMode.HighQuality;
        G.FillPath(brushPopulation, path_poly);
        G.FillPath(brushDeviation, path_dev);
        G.FillPath(brushHatch, path_rest);
        G.DrawPath(pen0, path_left1);
        G.DrawPath(pen0, path_left2);
        G.DrawPath(pen1, path_average);

        path_poly.Dispose();
        path_left1.Dispose();
        path_right1.Dispose();
        path_dev.Dispose();
        path_left2.Dispose();
        path_right2.Dispose();
        path_rest.Dispose();
        path_average.Dispose();
        pen0.Dispose();
        pen1.Dispose();
        brushPopulation.Dispose();
        brushDeviation.Dispose();
        brushHatch.Dispose();

        // Each bump image is 11 by 13 pixels, centred horizontally on the point with its top edge
        // at the maximum's y.
        if ((bumps != null) && (bumps.Count > 0))
        {
          Bitmap image = Properties.Resources.StatisticsBump;
          for (int i = 0; i < bumps.Count; i++)
          {
            G.DrawImage(image, bumps[i].X - 5, bumps[i].Y, 11, 13);
          }
          image.Dispose();
        }
      }
    }

    void PaintSelectionBar(Graphics G)
    {
      if (m_stages == null) return;
      if (m_stages.Count == 0) return;

      // Puts the ends in order and skips drawing when either is -1 or both lie past the last
      // stage. It then clamps to the last stage and fills the union of the two end stages.
      int idx0 = Math.Min(m_sel0, m_sel1);
      int idx1 = Math.Max(m_sel0, m_sel1);
      if ((idx0 < 0) || (idx1 < 0))
        return;
      if ((idx0 >= m_stages.Count) && (idx1 >= m_stages.Count))
        return;
      idx0 = Math.Min(idx0, m_stages.Count - 1);
      idx1 = Math.Min(idx1, m_stages.Count - 1);

      Rectangle bar = Rectangle.Union(m_stages[idx0], m_stages[idx1]);
      // Insets the bar so its outline sits inside the stage borders.
      bar = Rectangle.FromLTRB(bar.X + 2, bar.Y + 2, bar.Right - 1, bar.Bottom - 2);

      Pen pen = new Pen(col_edge_selected);
      Brush brush = new SolidBrush(Color.FromArgb(80, col_pop_selected));

      G.FillRectangle(brush, bar);
      G.DrawRectangle(pen, bar);

      pen.Dispose();
      brush.Dispose();
    }
    void PaintGraphLineHorizontal(Graphics G, Rectangle rec, double t, byte alpha)
    {
      // t is a fraction of the height measured from the bottom; alpha sets how strong the line
      // looks.
      Pen pen = new Pen(Color.FromArgb(alpha, SystemColors.ControlText));
      int y = (int)(rec.Bottom - t * rec.Height);
      G.DrawLine(pen, rec.X, y, rec.Right, y);
      pen.Dispose();
    }
    void PaintGraphLineVertical(Graphics G, Rectangle rec, double t, byte alpha)
    {
      Pen pen = new Pen(Color.FromArgb(alpha, SystemColors.ControlText));
      int x = (int)(rec.Left + t * rec.Width);
      G.DrawLine(pen, x, rec.Y, x, rec.Bottom);
      pen.Dispose();
    }
    void PaintGraphLineDottedVertical(Graphics G, Rectangle rec, int x, byte alpha)
    {
      Pen pen = new Pen(Color.FromArgb(alpha, SystemColors.ControlText));
      pen.DashStyle = DashStyle.Dot;
      G.DrawLine(pen, x, rec.Y, x, rec.Bottom);
      pen.Dispose();
    }

    // -----------------------------------------------------------------------------
    // Events:
    // -----------------------------------------------------------------------------

    void GP_SpeciesStatistics_MouseDown(object sender, MouseEventArgs e)
    {
      // Taking focus here lets the arrow keys and Ctrl shortcuts reach KeyDown afterwards.
      Focus();
      Invalidate();

      // A left click on a stage selects only that stage. With Shift alone, it extends from the
      // existing anchor, or starts one if none exists. A click outside every stage clears the
      // selection.
      if (e.Button == MouseButtons.Left)
      {
        for (int i = 0; i < m_stages.Count; i++)
        {
          if (m_stages[i].Contains(e.Location))
          {
            int idx0 = SelectedIndex0;
            int idx1 = SelectedIndex1;

            // Because this tests for equality with Keys.Shift, Shift combined with Ctrl or Alt
            // takes the plain-click branch.
            if (ModifierKeys == Keys.Shift)
            {
              idx0 = (idx0 < 0) ? i : idx0;
              idx1 = i;
            }
            else
            {
              idx0 = i;
              idx1 = i;
            }

            SetSelection(idx0, idx1);
            return;
          }
        }
        SetSelection(-1);
      }
      if (e.Button == MouseButtons.Right)
      {
        // Records the start point, offset and scale, so MouseMove can apply changes relative to
        // the press rather than adding them up.
        m_mousemove = new MouseMoveData();
        m_mousemove.m_log_start = LogScale;
        m_mousemove.m_offset_start = PanOffset;
        m_mousemove.m_pan_start = e.Location;
      }
    }
    void GP_SpeciesStatistics_MouseMove(object sender, MouseEventArgs e)
    {
      // Dragging with the left button moves the selection's end to the stage under the cursor and
      // keeps the anchor.
      if (e.Button == MouseButtons.Left)
      {
        for (int i = 0; i < m_stages.Count; i++)
        {
          if (m_stages[i].Contains(e.Location))
          {
            int idx0 = SelectedIndex0;
            int idx1 = SelectedIndex1;
            idx0 = (idx0 < 0) ? i : idx0;
            idx1 = i;

            SetSelection(idx0, idx1);
            return;
          }
        }
        return;
      }
      if ((e.Button == MouseButtons.Right) && (m_mousemove != null))
      {
        int dx = e.X - m_mousemove.m_pan_start.X;
        int dy = e.Y - m_mousemove.m_pan_start.Y;
        // Horizontal drag maps pixel for pixel to the pan offset. A vertical drag across the full
        // control height changes LogScale by 10; for example, 50 pixels down in a 200-pixel-tall
        // control adds 2.5.
        PanOffset = m_mousemove.m_offset_start + dx;

        double mul = (10.0 * dy) / ClientSize.Height;
        double log = m_mousemove.m_log_start + mul;
        LogScale = log;
      }
    }
    void GP_SpeciesStatistics_MouseUp(object sender, MouseEventArgs e)
    {
      // Releasing the right button ends the drag, so later moves stop panning.
      if ((e.Button == MouseButtons.Right) && (m_mousemove != null))
      {
        m_mousemove = null;
      }
    }
    protected override bool IsInputKey(Keys keyData)
    {
      // Arrow keys would otherwise move focus to another control; claiming them sends them to
      // KeyDown.
      if (keyData == Keys.Left) return true;
      if (keyData == Keys.Right) return true;
      if (keyData == Keys.Up) return true;
      if (keyData == Keys.Down) return true;
      return base.IsInputKey(keyData);
    }
    /// <summary>
    /// Snapshot taken when the right button goes down; it is null while no right-drag is in
    /// progress.
    /// </summary>
    private class MouseMoveData
    {
      internal Point m_pan_start;
      internal int m_offset_start;
      internal double m_log_start;
    }
    MouseMoveData m_mousemove;
    /// <summary>
    /// Left and Right shift the selection by one stage. Ctrl+A selects everything, relying on
    /// SetSelection to cut int.MaxValue down to the last index, and Ctrl+D clears the selection. Up
    /// and Down are claimed in IsInputKey but do nothing here.
    /// </summary>
    void GP_SpeciesStatistics_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Left)
      {
        ShiftSelection(-1);
        e.Handled = true;
        return;
      }
      if (e.KeyCode == Keys.Right)
      {
        ShiftSelection(1);
        e.Handled = true;
        return;
      }
      if (e.KeyCode == Keys.A)
      {
        if (ModifierKeys == Keys.Control)
        {
          SetSelection(0, int.MaxValue);
          return;
        }
        return;

      }
      if (e.KeyCode == Keys.D)
      {
        if (ModifierKeys == Keys.Control)
        {
          SetSelection(-1, -1);
          return;
        }
        return;

      }
    }

    // -----------------------------------------------------------------------------
    // Windows Form Designer generated code:
    // -----------------------------------------------------------------------------

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }
    /// <summary>
    /// Sets the font and size and attaches the paint, mouse and key handlers; the constructor calls
    /// this before it sets the control styles.
    /// </summary>
    void InitializeComponent()
    {
      SuspendLayout();

      Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));

      Size = new Size(175, 166);
      Paint += new System.Windows.Forms.PaintEventHandler(this.GP_SpeciesStatistics_Paint);
      MouseMove += new MouseEventHandler(this.GP_SpeciesStatistics_MouseMove);
      MouseDown += new MouseEventHandler(this.GP_SpeciesStatistics_MouseDown);
      MouseUp += new MouseEventHandler(this.GP_SpeciesStatistics_MouseUp);
      KeyDown += new KeyEventHandler(this.GP_SpeciesStatistics_KeyDown);
      ResumeLayout(false);
    }

    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private IContainer components;
  }
}
