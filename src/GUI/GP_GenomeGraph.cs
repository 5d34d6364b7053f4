/*
 * Draws a population of genomes as overlaid polylines over a grid and lets the user pick one with
 * the mouse. The genomes sit in one list that Clear and AddGenome change, and each of those calls
 * invalidates the control. The Paint handler rebuilds every genome's vertices from GraphRegion
 * through GP_GUI on each paint. With at least two genomes it fills the band between the per-vertex
 * extremes, then draws all genomes faintly and the selected one on top with a glow. MouseDown
 * hit-tests the same region against paths from GP_GUI and writes SelectedIndex, whose setter
 * clamps the value, raises SelectionChanged and repaints.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Galapagos.Solvers;

namespace Galapagos.GUI
{
    public class GP_GenomeGraph : UserControl
    {
        private IContainer components;

        /// <summary>
        /// Index of the highlighted genome, -1 for none; Clear leaves it untouched, so every reader
        /// bound-checks it against the current count.
        /// </summary>
        private int m_sel_index = -1;
        /// <summary>
        /// Drawing order: later genomes are painted over earlier ones, which is why MouseDown scans
        /// this list from the end.
        /// </summary>
        private List<GP_Genome> m_genomes = new List<GP_Genome>();
        private Color col_limit_edge = Color.FromArgb(0, 0, 100);     // dark blue
        /// <summary>
        /// Envelope fill colour; Paint applies it at alpha 150 so the grid beneath stays visible.
        /// </summary>
        private Color col_limit_fill = Color.FromArgb(125, 130, 230); // light blue
        private Color col_selected_edge = Color.FromArgb(150, 0, 0);    // dark red
        /// <summary>
        /// Glow colour of the selected genome, layered at alpha 200, 100 and 25 with pen widths 6,
        /// 8 and 10.
        /// </summary>
        private Color col_selected_blur = Color.FromArgb(255, 220, 60); // yellow
        /// <summary>
        /// Creates a new instance of the GP_GenomeGraph class.
        /// </summary>
        public GP_GenomeGraph()
        {
            InitializeComponent();
            // Selectable lets the control take focus, ResizeRedraw repaints everything on resize
            // because the graph scales with the client area, and the last two styles paint through
            // a double buffer to avoid flicker.
            SetStyle(ControlStyles.Selectable, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            // With the GUI's sample-data switch on, the control starts with 50 random genomes and
            // the first one selected.
            if (GP_GUI.UseBogusDataInGUI)
                PopulateControl();
            return;
        }

        /// <summary>
        /// SelectionChanged event handler.
        /// </summary>
        public event GP_GenomeEventArgs.GenomeChangedEventHandler SelectionChanged;

        /// <summary>
        /// Raises SelectionChanged with the current index and genome; the SelectedIndex setter
        /// calls it only after the value has really changed.
        /// </summary>
        internal void OnSelectionChanged()
        {
            if (SelectionChanged != null)
            {
                GP_GenomeEventArgs e = new GP_GenomeEventArgs(SelectedIndex, SelectedGenome);
                SelectionChanged(this, e);
            }
            return;
        }

        /// <summary>
        /// Browsable(false) and Hidden keep these runtime-only properties out of the designer's
        /// property grid and its generated code.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList<GP_Genome> Genomes
        {
            // Returns the live list, so callers that add or remove through it skip the Invalidate
            // calls made by Clear and AddGenome.
            get { return m_genomes; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GP_Genome SelectedGenome
        {
            get
            {
                // Guards a stale index, for instance after Clear emptied the list while
                // m_sel_index kept its value.
                if (SelectedIndex < 0) return null;
                if (SelectedIndex >= Genomes.Count) return null;
                return Genomes[SelectedIndex];
            }
            set
            {
                // IndexOf gives -1 for a genome that is not in the list, which clears the
                // selection.
                SelectedIndex = Genomes.IndexOf(value);
                return;
            }
        }

        public int SelectedIndex
        {
            get { return m_sel_index; }
            set
            {
                // Clamps to -1..Count-1: with 6 genomes, 9 becomes 5 and -4 becomes -1; with an
                // empty list every value becomes -1.
                if (value < 0) value = -1;
                if (value >= Genomes.Count) value = Genomes.Count - 1;
                // Equal values return early, so the event fires and the control repaints only on a
                // real change.
                if (value == m_sel_index)
                    return;
                m_sel_index = value;
                OnSelectionChanged();
                this.Invalidate();
                return;
            }
        }

        [Description("Gets or sets the Population limit edge colour.")]
        [Category("Colours")]
        public Color PopulationLimitEdge
        {
            get { return col_limit_edge; }
            set { col_limit_edge = value; this.Invalidate(); }
        }

        [Description("Gets or sets the Population limit fill colour.")]
        [Category("Colours")]
        public Color PopulationLimitFill
        {
            get { return col_limit_fill; }
            set { col_limit_fill = value; this.Invalidate(); }
        }

        [Description("Gets or sets the Selected Graph colour.")]
        [Category("Colours")]
        public Color SelectedGraph
        {
            get { return col_selected_edge; }
            set { col_selected_edge = value; this.Invalidate(); }
        }

        [Description("Gets or sets the Selected Blur colour.")]
        [Category("Colours")]
        public Color SelectedBlur
        {
            get { return col_selected_blur; }
            set { col_selected_blur = value; this.Invalidate(); }
        }

        /// <summary>
        /// Client area inside Padding where the grid and polylines go; it is Rectangle.Empty below
        /// 20 pixels in either direction, which Paint and MouseDown treat as nothing to draw or
        /// hit.
        /// </summary>
        internal Rectangle GraphRegion
        {
            get
            {
                Rectangle R = this.ClientRectangle; // Inner offset of the control itself.
                if (R.Width < 20) return Rectangle.Empty;
                if (R.Height < 20) return Rectangle.Empty;
                // First adjust with padding ...
                R.X += Padding.Left;
                R.Y += Padding.Top;
                // The extra 1 keeps the right and bottom edges on pixels inside the client area: a
                // 200 by 100 control with Padding 5 gives X 5, Y 5, width 189, height 89.
                R.Width -= (Padding.Horizontal + 1);
                R.Height -= (Padding.Vertical + 1);
                return R;
            }
        }

        /// <summary>
        /// Clears this control.
        /// </summary>
        public void Clear()
        {
            Genomes.Clear();
            this.Invalidate();
            return;
        }

        /// <summary>
        /// Adds a Genome to this control.
        /// </summary>
        /// <param name="genome">Genome to add.</param>
        public void AddGenome(GP_Genome genome)
        {
            if (genome == null) throw new ArgumentNullException("genome");
            Genomes.Add(genome);
            this.Invalidate();
            return;
        }

        /// <summary>
        /// Adds a series of Genomes to this control.
        /// </summary>
        /// <param name="genomes">Genomes to add.</param>
        public void AddGenome(IEnumerable<GP_Genome> genomes)
        {
            if (genomes == null) throw new ArgumentNullException("genomes");
            m_genomes.AddRange(genomes);
            this.Invalidate();
            return;
        }

        /// <summary>
        /// A Padding change moves GraphRegion, so the whole graph must be redrawn.
        /// </summary>
        private void GP_PopulationGraph_PaddingChanged(Object sender, EventArgs e)
        {
            this.Invalidate();
            return;
        }

        private void GP_PopulationGraph_Paint(Object sender, PaintEventArgs e)
        {
            // Fill with control colour.
            e.Graphics.Clear(SystemColors.Control);

            // Return immediately if we didn't have anything to paint.
            if (Genomes.Count == 0)
            {
                // Empty state: a faint diagonal hatch (ControlText at alpha 30) over the whole
                // client area instead of a grid.
                HatchBrush HBR = new HatchBrush(HatchStyle.DarkUpwardDiagonal, Color.FromArgb(30, SystemColors.ControlText), Color.Transparent);
                e.Graphics.FillRectangle(HBR, this.ClientRectangle);
                HBR.Dispose(); HBR = null;
                return;
            }

            // Calculate the graph drawing region.
            Rectangle R = GraphRegion;
            if (R.IsEmpty)
                return;
            // Draw background grid.
            e.Graphics.SmoothingMode = SmoothingMode.None;
            // Grid divisions come from the first genome's gene count, so all genomes are expected
            // to have that many genes.
            GP_GUI.DrawGraphGrid(e.Graphics, R, Genomes[0].Count, SystemColors.ControlText);

            // Set drawing boundaries.
            e.Graphics.SetClip(R);

            // Vertices are computed once per paint and reused for the envelope, the faint lines
            // and the selection highlight, in list order.
            List<Point[]> lpPoints = new List<Point[]>();
            for (int i = 0; i < Genomes.Count; i++)
            {
                Point[] P = GP_GUI.MultiDimensionalPointGraphVertices(R, Genomes[i]);
                lpPoints.Add(P);
            }

            Point[] upper = null;
            Point[] lower = null;
            // Find upper and lower boundaries and fill with light blue.
            if (lpPoints.Count > 1)
            {
                // The envelope needs two or more genomes; its vertex count comes from the first
                // polyline, so every polyline must have at least that many points.
                int m = lpPoints[0].Length;
                upper = new Point[m];
                lower = new Point[m];
                for (int i = 0; i < m; i++) // vertex index.
                {
                    // Screen Y grows downward, so the smallest Y (u) is the top of the band and
                    // the largest (l) its bottom; X comes from the last polyline, which relies on
                    // all polylines sharing the same X at each vertex index.
                    int x = 0;
                    int u = Int32.MaxValue;
                    int l = Int32.MinValue;
                    for (int j = 0; j < lpPoints.Count; j++) // graph index.
                    {
                        x = lpPoints[j][i].X;
                        u = Math.Min(u, lpPoints[j][i].Y);
                        l = Math.Max(l, lpPoints[j][i].Y);
                    }

                    upper[i] = new Point(x, u);
                    lower[i] = new Point(x, l);
                } // loop i

                for (int i = 0; i < m; i++)
                {
                    // Widens the band by 2 pixels each way without leaving R: a top at R.Top + 1
                    // becomes R.Top, and a bottom at 40 becomes 42.
                    upper[i] = new Point(upper[i].X, Math.Max(upper[i].Y - 2, R.Top));
                    lower[i] = new Point(lower[i].X, Math.Min(lower[i].Y + 2, R.Bottom));
                }
                // Reversing the lower edge makes it run from the last vertex back to the first,
                // where the upper edge starts, so the two AddLines calls form one closed outline.
                Array.Reverse(lower);
                GraphicsPath GP = new GraphicsPath();
                GP.AddLines(lower);
                GP.AddLines(upper);
                GP.CloseAllFigures();
                Brush B = new SolidBrush(Color.FromArgb(150, col_limit_fill));
                e.Graphics.FillPath(B, GP);
                B.Dispose();
                GP.Dispose();
            } // filled population boundaries.

            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // Faint-line opacity drops as the population grows: 50 genomes give 15 - 1.5 = 13 and
            // 500 give 0; once alpha is 2 or less the 3-pixel halo is skipped and only the 1-pixel
            // lines remain.
            int alpha = (int)(15.0 - 0.03 * lpPoints.Count);
            if (alpha < 0) alpha = 0;
            if (alpha > 15) alpha = 15;

            Pen blackpen = new Pen(Color.FromArgb(50, SystemColors.ControlText), 1.0f);
            Pen fillpen = new Pen(Color.FromArgb(alpha, SystemColors.ControlText), 3.0f);
            blackpen.LineJoin = LineJoin.Round;
            fillpen.LineJoin = LineJoin.Round;
            blackpen.StartCap = LineCap.Round;
            fillpen.StartCap = LineCap.Round;
            blackpen.EndCap = LineCap.Round;
            fillpen.EndCap = LineCap.Round;
            for (int i = 0; i < lpPoints.Count; i++)
            {
                if (lpPoints[i] != null)
                {
                    if (alpha > 2)
                        e.Graphics.DrawLines(fillpen, lpPoints[i]);
                    e.Graphics.DrawLines(blackpen, lpPoints[i]);
                }
            }
            blackpen.Dispose(); blackpen = null;
            fillpen.Dispose(); fillpen = null;

            // Envelope edges are drawn after the faint lines so they stay on top.
            if (lower != null)
            {
                Pen edgepen = new Pen(col_limit_edge);
                e.Graphics.DrawLines(edgepen, lower);
                edgepen.Dispose(); edgepen = null;
            }
            if (upper != null)
            {
                Pen edgepen = new Pen(col_limit_edge);
                e.Graphics.DrawLines(edgepen, upper);
                edgepen.Dispose(); edgepen = null;
            }

            // Draw selected Genome.
            if (SelectedIndex >= 0 && SelectedIndex < lpPoints.Count)
            {
                Color bc = col_selected_blur; // blur colour.
                Pen centerpen = new Pen(col_selected_edge, 3.0f);
                Pen blurpen1 = new Pen(Color.FromArgb(200, bc), 6.0f);
                Pen blurpen2 = new Pen(Color.FromArgb(100, bc), 8.0f);
                Pen blurpen3 = new Pen(Color.FromArgb(25, bc), 10.0f);
                centerpen.LineJoin = LineJoin.Round;
                blurpen1.LineJoin = LineJoin.Round;
                blurpen2.LineJoin = LineJoin.Round;
                blurpen3.LineJoin = LineJoin.Round;
                centerpen.StartCap = LineCap.Round;
                blurpen1.StartCap = LineCap.Round;
                blurpen2.StartCap = LineCap.Round;
                blurpen3.StartCap = LineCap.Round;
                centerpen.EndCap = LineCap.Round;
                blurpen1.EndCap = LineCap.Round;
                blurpen2.EndCap = LineCap.Round;
                blurpen3.EndCap = LineCap.Round;

                // The three translucent strokes stack into a glow that fades outward, and the
                // centre line comes last so it stays solid.
                e.Graphics.DrawLines(blurpen1, lpPoints[SelectedIndex]);
                e.Graphics.DrawLines(blurpen2, lpPoints[SelectedIndex]);
                e.Graphics.DrawLines(blurpen3, lpPoints[SelectedIndex]);
                e.Graphics.DrawLines(centerpen, lpPoints[SelectedIndex]);

                centerpen.Dispose(); centerpen = null;
                blurpen1.Dispose(); blurpen1 = null;
                blurpen2.Dispose(); blurpen2 = null;
                blurpen3.Dispose(); blurpen3 = null;
            } // draw selected Genome.

            // Resets clipping so later drawing on this Graphics is no longer limited to R.
            e.Graphics.ResetClip();
            return;
        }

        private void PopulateControl()
        {
            // Set directly, because the list is still empty and the setter would clamp 0 to -1;
            // neither Clear nor AddGenome resets it, so genome 0 ends up selected.
            m_sel_index = 0;
            List<GP_Genome> pop = new List<GP_Genome>();
            for (int i = 0; i < 50; i++)
            {
                GP_Genome G = new GP_Genome();
                G.Add(new GP_Gene(GP_Galapagos.RandomValue(0, 80), 0, 100));
                G.Add(new GP_Gene(GP_Galapagos.RandomValue(40, 80), 0, 100));
                G.Add(new GP_Gene(GP_Galapagos.RandomValue(30, 35), 0, 100));
                G.Add(new GP_Gene(GP_Galapagos.RandomValue(25, 35), 0, 100));
                G.Add(new GP_Gene(GP_Galapagos.RandomValue(70, 100), 0, 100));
                G.Add(new GP_Gene(GP_Galapagos.RandomValue(60, 100), 0, 100));
                G.Fitness = i;
                G.FitnessInternal = i;
                pop.Add(G);
            }
            Clear();
            AddGenome(pop);
            return;
        }

        private void GP_PopulationGraph_MouseDown(Object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Calculate the graph drawing region.
                Rectangle R = GraphRegion;
                if (R.IsEmpty)
                    return;

                // A 3-pixel round pen gives the click tolerance and matches the width of the
                // selected line.
                Pen P = new Pen(Color.Black, 3.0f);
                P.LineJoin = LineJoin.Round;
                P.StartCap = LineCap.Round;
                P.EndCap = LineCap.Round;
                // Scans from the last genome, the one Paint draws on top, so a click on
                // overlapping lines picks the visible one.
                for (int i = Genomes.Count - 1; i >= 0; i--)
                {
                    GraphicsPath GP = GP_GUI.MultiDimensionalPointGraph(R, Genomes[i]);
                    if (GP == null) continue;
                    if (GP.IsOutlineVisible(e.Location, P))
                    {
                        GP.Dispose(); P.Dispose(); P = null;
                        SelectedIndex = i;
                        return;
                    }
                    GP.Dispose();
                }

                P.Dispose(); P = null;
                // A left click that touches no line clears the selection.
                SelectedIndex = -1;
            } // mouse left
            return;
        }

        protected override void Dispose(Boolean disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            return;
        }

        /// <summary>
        /// Hooks the Paint, PaddingChanged and MouseDown handlers; without them the control would
        /// neither draw the graph nor react to clicks.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // GP_PopulationGraph
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "GP_PopulationGraph";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.GP_PopulationGraph_Paint);
            this.PaddingChanged += new System.EventHandler(this.GP_PopulationGraph_PaddingChanged);
            this.MouseDown += new MouseEventHandler(this.GP_PopulationGraph_MouseDown);
            this.ResumeLayout(false);
        }
    }
}
