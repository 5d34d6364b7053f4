/*
 * Shows genomes as a vertical list of 22-pixel rows, each with a fitness label and a drawn
 * capsule, and grows its own height to fit every row. AddGenome marks the list unsorted and trims
 * it to MaxCount. OnPaint sorts lazily (reversed Sort order), rebuilds the row rectangles in
 * m_boxes and paints only the rows inside the parent's visible area. m_boxes uses the same indices
 * as m_genomes, so mouse hit-tests, GenomeBox and SelectedIndex all refer to positions in the
 * sorted list. Clicks and arrow keys move SelectedIndex, whose setter clamps the value, raises
 * SelectionChanged and repaints.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Galapagos.Solvers;

namespace Galapagos.GUI
{
    /// <summary>
    /// Represents a list of Genomes.
    /// </summary>
    public class GP_GenomeList : UserControl
    {
        private IContainer components;

        /// <summary>
        /// True while m_genomes is already in display order; adding genomes clears it, and OnPaint
        /// or LimitGenomeCount sorts again.
        /// </summary>
        private Boolean m_sorted = false;
        /// <summary>
        /// Row rectangles indexed like m_genomes; emptied whenever the list changes and rebuilt by
        /// CreateGenomeRectangles.
        /// </summary>
        private List<Rectangle> m_boxes = new List<Rectangle>(0);
        private List<GP_Genome> m_genomes = new List<GP_Genome>();
        private int m_sel_index = -1;
        /// <summary>
        /// Largest number of genomes kept, -1 for no limit.
        /// </summary>
        private int m_maxcount = -1;
        /// <summary>
        /// Creates a new instance of the GP_GenomeList class.
        /// </summary>
        public GP_GenomeList()
        {
            InitializeComponent();
            SetStyle(ControlStyles.Selectable, true);
            // UserPaint with AllPaintingInWmPaint and double buffering lets OnPaint draw every
            // pixel without flicker; Selectable is needed for KeyDown to arrive.
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.ContainerControl, false);
            if (GP_GUI.UseBogusDataInGUI)
                PopulateControl();
        }

        /// <summary>
        /// SelectionChanged event handler.
        /// </summary>
        public event GP_GenomeEventArgs.GenomeChangedEventHandler SelectionChanged;

        internal void OnSelectionChanged()
        {
            if (SelectionChanged != null)
            {
                // Rows are rebuilt before the event, so handlers that call GenomeBox get
                // rectangles matching the new selection.
                CreateGenomeRectangles();
                GP_GenomeEventArgs e = new GP_GenomeEventArgs(SelectedIndex, SelectedGenome);
                SelectionChanged(this, e);
            }
            return;
        }

        /// <summary>
        /// Internal list of Genomes in this control.
        /// </summary>
        public IList<GP_Genome> Genomes
        {
            get { return m_genomes; }
        }

        /// <summary>
        /// Gets or sets the zero based index of the selected Genome.
        /// </summary>
        public int SelectedIndex
        {
            get { return m_sel_index; }
            set
            {
                // Clamps to -1..Count-1, so the arrow keys can push past either end without
                // leaving the list: with 50 genomes, 49 plus one stays 49.
                if (value < 0) value = -1;
                if (value >= Genomes.Count) value = Genomes.Count - 1;
                if (value == m_sel_index)
                    return;
                m_sel_index = value;
                OnSelectionChanged();
                this.Invalidate();
                return;
            }
        }

        /// <summary>
        /// Gets or sets the selected GP_Genome.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GP_Genome SelectedGenome
        {
            get
            {
                if (SelectedIndex < 0) return null;
                if (SelectedIndex >= Genomes.Count) return null;
                return Genomes[SelectedIndex];
            }
            set
            {
                SelectedIndex = Genomes.IndexOf(value);
                return;
            }
        }

        public int MaxCount
        {
            get { return m_maxcount; }
            set
            {
                // Zero or negative means no limit, stored as -1.
                if (value <= 0) value = -1;
                if (m_maxcount == value)
                    return;
                m_maxcount = value;
                // Lowering the limit trims the list at once; raising it cannot bring back genomes
                // already removed.
                LimitGenomeCount();
                return;
            }
        }

        private void LimitGenomeCount()
        {
            if (MaxCount <= 0) return;
            if (m_genomes.Count <= MaxCount) return;

            // Sort followed by Reverse orders genomes descending by GP_Genome's own comparison, so
            // the trim below keeps the top of that order.
            if (!m_sorted)
            {
                m_sorted = true;
                m_genomes.Sort();
                m_genomes.Reverse();
            }
            // Keeps the first MaxCount: with 50 genomes and MaxCount 10, this removes 40 starting
            // at index 10.
            m_genomes.RemoveRange(MaxCount, m_genomes.Count - MaxCount);
            this.Invalidate();
            return;
        }

        /// <summary>
        /// Clears this control.
        /// </summary>
        public void Clear()
        {
            m_boxes.Clear();
            m_genomes.Clear();
            // Goes through the setter so that SelectionChanged fires if a genome was selected; an
            // empty list then counts as sorted.
            SelectedIndex = -1;
            m_sorted = true;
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
            m_genomes.Add(genome);
            // Indices may shift once the list is sorted, so stale rectangles are dropped;
            // GenomeBox returns Rectangle.Empty until the next paint or selection change rebuilds
            // them.
            m_boxes.Clear();
            m_sorted = false;
            LimitGenomeCount();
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
            m_boxes.Clear();
            m_sorted = false;
            LimitGenomeCount();
            this.Invalidate();
            return;
        }

        /// <summary>
        /// Gets the Rectangle occupied by a specific Genome.
        /// </summary>
        /// <param name="index">Genome index.</param>
        /// <returns>Rectangle occupied by a specific Genome.</returns>
        public Rectangle GenomeBox(int index)
        {
            if (index < 0) return Rectangle.Empty;
            if (m_boxes == null) return Rectangle.Empty;
            if (index >= m_boxes.Count) return Rectangle.Empty;
            return m_boxes[index];
        }

        /// <summary>
        /// Sample data: 50 genomes of seven genes, each built from a random integer from 0 to 99,
        /// with a random fitness in [0, 1).
        /// </summary>
        private void PopulateControl()
        {
            List<GP_Genome> pop = new List<GP_Genome>();
            Random rnd = new Random();
            for (int i = 0; i < 50; i++)
            {
                GP_Gene g0 = new Galapagos.Solvers.GP_Gene(rnd.Next(0, 100), 0, 100);
                GP_Gene g1 = new Galapagos.Solvers.GP_Gene(rnd.Next(0, 100), 0, 100);
                GP_Gene g2 = new Galapagos.Solvers.GP_Gene(rnd.Next(0, 100), 0, 100);
                GP_Gene g3 = new Galapagos.Solvers.GP_Gene(rnd.Next(0, 100), 0, 100);
                GP_Gene g4 = new Galapagos.Solvers.GP_Gene(rnd.Next(0, 100), 0, 100);
                GP_Gene g5 = new Galapagos.Solvers.GP_Gene(rnd.Next(0, 100), 0, 100);
                GP_Gene g6 = new Galapagos.Solvers.GP_Gene(rnd.Next(0, 100), 0, 100);
                GP_Genome G = new GP_Genome(new GP_Gene[] { g0, g1, g2, g3, g4, g5, g6 });
                G.Fitness = rnd.NextDouble();
                G.FitnessInternal = G.Fitness;
                pop.Add(G);
            }
            Clear();
            AddGenome(pop);
            return;
        }

        /// <summary>
        /// OnPaint clears the whole surface itself, so the base background erase is skipped rather
        /// than drawn twice.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Don't call base class.
            return;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(SystemColors.Control);

            // Lazy sort: several AddGenome calls between paints cost a single sort.
            if (!m_sorted)
            {
                m_sorted = true;
                m_genomes.Sort();
                m_genomes.Reverse();
            }

            // Rebuilding the rows may change ClientSize, since the control sizes itself to fit
            // them.
            CreateGenomeRectangles();

            Size S = this.ClientSize;
            // An empty list leaves the control 2 pixels high, and painting stops here.
            if (S.Height <= 2)
                return;
            // Only rows that meet the parent's visible client area are painted, so a long list
            // inside a scrolling parent draws just what is in view.
            Rectangle R = VisibleArea();

            Brush B = new SolidBrush(Color.FromArgb(20, SystemColors.ControlText));

            StringFormat SF = new StringFormat();
            SF.Alignment = StringAlignment.Near;
            SF.LineAlignment = StringAlignment.Center;
            SF.Trimming = StringTrimming.EllipsisCharacter;
            SF.FormatFlags = StringFormatFlags.NoWrap;

            for (int i = 0; i < m_boxes.Count; i++)
            {
                // Skip invisible boxes.
                if (m_boxes[i].Bottom < R.Top) continue;
                if (m_boxes[i].Top > R.Bottom) continue;
                Rectangle T1 = m_boxes[i];
                Rectangle T2 = T1;
                // The fitness column takes half the row, up to 70 pixels, and the capsule takes
                // the rest: a 215-pixel row splits into 70 and 145, a 100-pixel row into 50 and
                // 50.
                T1.Width = Math.Min(T1.Width / 2, 70);
                T2.X = T1.Right;
                T2.Width = m_boxes[i].Right - T2.X;

                e.Graphics.SmoothingMode = SmoothingMode.None;
                if (i == SelectedIndex)
                {
                    Brush Sel = new SolidBrush(SystemColors.Highlight);
                    e.Graphics.FillRectangle(Sel, m_boxes[i]);
                    Sel.Dispose();
                    Sel = null;

                }
                else
                {
                    // Unselected even rows get a faint ControlText stripe at alpha 20 to band the
                    // list.
                    if ((i % 2) == 0)
                        e.Graphics.FillRectangle(B, m_boxes[i]);
                }

                e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

                // Draw fitness.
                string str = "undefined";
                if (m_genomes[i].FitnessDefined)
                    str = string.Format("{0:0.0#####}", m_genomes[i].Fitness);

                if (i == SelectedIndex)
                {
                    Brush T = new SolidBrush(SystemColors.HighlightText);
                    e.Graphics.DrawString(str, this.Font, T, T1, SF);
                    T.Dispose(); T = null;
                }
                else
                {
                    Brush T = new SolidBrush(SystemColors.ControlText);
                    e.Graphics.DrawString(str, this.Font, T, T1, SF);
                    T.Dispose(); T = null;
                }

                PaintCapsule(e.Graphics, i, T2);
            }

            B.Dispose();
            B = null;
            SF.Dispose();
            SF = null;
            return;
        }

        private void PaintCapsule(Graphics G, int i, Rectangle box)
        {
            // Shrinks the capsule cell: a 145 by 22 cell at (70, 0) becomes 131 by 19 at (72, 1),
            // leaving a 10-pixel right margin.
            box.Inflate(-2, -2);
            box.Y -= 1;
            box.Width -= 10;
            box.Height += 1;
            GP_GenomePainter.Paint(m_genomes[i], box, G);
            return;
        }

        private Rectangle VisibleArea()
        {
            // Maps the parent's client rectangle into this control's coordinates through screen
            // space and intersects the two; the 1-pixel inflate keeps rows touching the edge
            // painted.
            Rectangle R = this.ClientRectangle; // Inner offset of the control itself.
            Control P = this.Parent;
            if (P != null)
            {
                Rectangle S = P.ClientRectangle;
                S = P.RectangleToScreen(S);
                S = this.RectangleToClient(S);
                R = Rectangle.Intersect(R, S);
            }
            R.Inflate(1, 1);
            return R;
        }

        private void CreateGenomeRectangles()
        {
            m_boxes.Clear();
            int X = this.ClientRectangle.X;
            int Y = this.ClientRectangle.Y;
            int W = this.ClientRectangle.Width;
            for (int i = 0; i < m_genomes.Count; i++)
            {
                // Rows are stacked 22 pixels apart from the client top, each as wide as the client
                // area: 50 genomes reach a bottom of 1100.
                Rectangle R = new Rectangle(X, Y, W, 22);
                Y = R.Bottom;
                m_boxes.Add(R);
            }

            int desired_height = 2; // minimal size.
            if (m_boxes.Count > 0)
                desired_height = m_boxes[m_boxes.Count - 1].Bottom - this.ClientRectangle.Top;

            // The control then takes the rows' total height (2 when empty), which raises
            // SizeChanged and another Invalidate; the assignment is skipped when the height
            // already matches.
            if (this.ClientSize.Height != desired_height)
                this.ClientSize = new Size(this.ClientSize.Width, desired_height);
            return;
        }

        private void GP_GenomeList_SizeChanged(Object sender, EventArgs e)
        {
            this.Invalidate();
        }

        /// <summary>
        /// A left click selects the row under the pointer; a click on no row clears the selection.
        /// </summary>
        private void GP_GenomeList_MouseDown(Object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (m_boxes.Count == 0)
                {
                    SelectedIndex = -1;
                    return;
                }
                // Simple linear scan.
                for (int i = 0; i < m_boxes.Count; i++)
                {
                    if (m_boxes[i].Contains(e.Location))
                    {
                        SelectedIndex = i;
                        return;
                    }
                }
                SelectedIndex = -1;
            }
        }

        private void GP_GenomeList_KeyDown(Object sender, KeyEventArgs e)
        {
            // Notice that we can only get key down events
            // in this control when the Selectable style is set.

            switch (e.KeyCode) // Don't include modifiers.
            {
                case Keys.Left:
                case Keys.Up:
                    // Stops at the first row instead of dropping to -1 and clearing the selection;
                    // with nothing selected, Up stays at -1 through the setter's clamp.
                    if (SelectedIndex == 0) return;
                    SelectedIndex--;
                    e.Handled = true;
                    break;

                case Keys.Right:
                case Keys.Down:
                    // The setter stops at the last row; with nothing selected, Down selects row 0.
                    SelectedIndex++;
                    e.Handled = true;
                    break;
            }
        }

        protected override Boolean IsInputKey(Keys keyData)
        {
            // Arrow keys are reported as input keys so KeyDown receives them instead of the form
            // using them to move focus.
            switch (keyData)
            {
                case Keys.Left:
                    return true;
                case Keys.Right:
                    return true;
                case Keys.Up:
                    return true;
                case Keys.Down:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// Releases the components container, if present, before the base control.
        /// </summary>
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
        /// Hooks the MouseDown, SizeChanged and KeyDown handlers; the 204-pixel default height is
        /// replaced as soon as the rows are built.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // GP_GenomeList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "GP_GenomeList";
            this.Size = new System.Drawing.Size(215, 204);
            this.MouseDown +=new MouseEventHandler(GP_GenomeList_MouseDown);
            this.SizeChanged += new EventHandler(this.GP_GenomeList_SizeChanged);
            this.KeyDown += new KeyEventHandler(this.GP_GenomeList_KeyDown);
            this.ResumeLayout(false);
        }
    }
}
