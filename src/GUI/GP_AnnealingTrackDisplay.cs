/*
 * Draws annealing run histories as filled fitness curves laid side by side along a shared,
 * arctangent-compressed horizontal axis, with a power-law vertical axis that the user adjusts by
 * dragging with the right mouse button. Setting History or LogScale invalidates the control.
 * OnPaint then builds one point array per history track in ComputeTracks. For each non-null array
 * it fills the area under the curve, adds faded vertical marker lines and writes the track number
 * underneath, then draws horizontal grid lines on top. The mouse down, move and up handlers share
 * m_mouseDown and m_logStart to turn a vertical drag into a scale change.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Galapagos.Solvers.Annealing;

namespace Galapagos.GUI
{
    public class GP_AnnealingTrackDisplay : UserControl
    {
        private GP_History m_history = null;
        private Point m_mouseDown;
        /// <summary>
        /// Caps both the points per track array and the sample counter shared by all tracks; the
        /// horizontal mapping puts a counter value of 2000 on the plot's left edge.
        /// </summary>
        private const int MaximumPoints = 2000;
        /// <summary>
        /// Used twice: as the arctangent argument that fixes the plot's width scale, and as the
        /// spacing, in points, between vertical marker lines.
        /// </summary>
        private const int VerticalFrequency = 20;
        /// <summary>
        /// Pixel offsets from the plot's left edge: marker lines left of +100 are hidden and fade
        /// in up to +400, and the first value also serves as the marker lines' full alpha.
        /// </summary>
        private const int HorizontalGridLimit0 = 100;
        private const int HorizontalGridLimit1 = 400;

        private IContainer components = null;

        public GP_AnnealingTrackDisplay()
        {
            InitializeComponent();

            // Selectable lets the mouse-down handler take focus. UserPaint, AllPaintingInWmPaint,
            // double buffering and the empty OnPaintBackground keep all drawing in OnPaint without
            // flicker, and ResizeRedraw repaints on every size change.
            this.SetStyle(ControlStyles.Selectable, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.ContainerControl, false);
        }

        private void GP_AnnealingTrackDisplay_Load(object sender, EventArgs e)
        {
        }

        public GP_History History
        {
            get { return m_history; }
            set
            {
                m_history = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Exponent applied to normalized fitness and to grid positions; m_logStart holds the scale
        /// at the start of a right-drag and is NaN while no drag is active.
        /// </summary>
        double m_log_scale = 1.0;
        double m_logStart = double.NaN;
        public double LogScale
        {
            get { return m_log_scale; }
            set
            {
                // Values are clamped to 1..10, so the vertical axis is linear at 1 and pushes low
                // fitness further down as the exponent grows.
                m_log_scale = value;
                m_log_scale = Math.Max(m_log_scale, 1.0);
                m_log_scale = Math.Min(m_log_scale, 10.0);
                this.Invalidate();
            }
        }

        // Mouse handlers for the control.

        private void GP_AnnealingTrackDisplay_MouseDown(object sender, MouseEventArgs e)
        {
            this.Focus();
            this.Invalidate();

            if (e.Button == MouseButtons.Left)
            {
                return;
            }
            if (e.Button == MouseButtons.Right)
            {
                // The right button starts a scale drag by recording the pointer and the current
                // exponent.
                m_mouseDown = e.Location;
                m_logStart = LogScale;
            }
        }

        private void GP_AnnealingTrackDisplay_MouseMove(object sender, MouseEventArgs e)
        {
            // A drag over the full client height changes the exponent by 10: starting at 1 and
            // dragging half the height downward gives v = 5 and a scale of 6, while upward drags
            // lower it until the clamp at 1.
            if (e.Button == MouseButtons.Right && (double.IsNaN(m_logStart) == false))
            {
                int dy = e.Y - m_mouseDown.Y;
                double v = 10.0 * dy / this.ClientSize.Height;
                double u = m_logStart + v;
                this.LogScale = u;
            }
        }

        private void GP_AnnealingTrackDisplay_MouseUp(object sender, MouseEventArgs e)
        {
            // Resetting to NaN ends the drag, so later moves no longer change the scale.
            m_logStart = double.NaN;
        }


        // Overridden standard methods

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // do not paint the background
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Background painting is suppressed, so this clear is the only background fill.
            e.Graphics.Clear(this.BackColor);

            Rectangle rec = this.ClientRectangle;
            // Leaves 5 pixels above and 15 below the plot; the lower strip holds the track
            // numbers.
            rec.Inflate(0, -5);
            rec.Height -= 10;

            // Tracks go first so the grid lines are drawn over the filled areas.
            RenderAnnealingTracks(e.Graphics, rec);
            RenderGraphGrid(e.Graphics, rec);
        }


        // Graph paint utilities

        private void RenderGraphGrid(Graphics graphics, Rectangle grid)
        {
            // Each line sits at t raised to LogScale, the same mapping the track points get, so
            // the grid bends with the scale; the base line is opaque and the midline stronger than
            // the rest.
            PaintGraphLineHorizontal(graphics, grid, Math.Pow(0.0, LogScale), 255);
            PaintGraphLineHorizontal(graphics, grid, Math.Pow(0.1, LogScale), 20);
            PaintGraphLineHorizontal(graphics, grid, Math.Pow(0.2, LogScale), 20);
            PaintGraphLineHorizontal(graphics, grid, Math.Pow(0.3, LogScale), 20);
            PaintGraphLineHorizontal(graphics, grid, Math.Pow(0.4, LogScale), 20);
            PaintGraphLineHorizontal(graphics, grid, Math.Pow(0.5, LogScale), 100);
            PaintGraphLineHorizontal(graphics, grid, Math.Pow(0.6, LogScale), 20);
            PaintGraphLineHorizontal(graphics, grid, Math.Pow(0.7, LogScale), 20);
            PaintGraphLineHorizontal(graphics, grid, Math.Pow(0.8, LogScale), 20);
            PaintGraphLineHorizontal(graphics, grid, Math.Pow(0.9, LogScale), 20);
        }


        private void RenderAnnealingTracks(Graphics graphics, Rectangle grid)
        {
            if (m_history == null)
                return;
            if (m_history.TrackCount == 0)
                return;

            graphics.SmoothingMode = SmoothingMode.HighQuality;

            List<PointF[]> tracks = ComputeTracks(grid);
            if (tracks == null)
                return;

            // tracks[i] matches history track i, with null entries keeping positions, so i drives
            // both the colour alternation and the tag number.
            for (int i = 0; i < tracks.Count; ++i)
            {
                // Paint area under the curve
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                PaintAnnealingTrack(graphics, grid, tracks[i], i);

                // Turn off anti-aliasing for annealing lines
                graphics.SmoothingMode = SmoothingMode.None;
                PaintAnnealingLines(graphics, grid, tracks[i]);

                // Paint index tag
                graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                PaintAnnealingTag(graphics, grid, tracks[i], i);
            }
        }


        private List<PointF[]> ComputeTracks(Rectangle grid)
        {
            // Compute fitness range
            double[] fitnessRange = this.History.FitnessRange;
            // Normalization needs a positive, non-negligible span between range[0] and range[1];
            // otherwise nothing is drawn.
            if (fitnessRange[1] <= fitnessRange[0])
                return null;

            double fitnessDiff = (fitnessRange[1] - fitnessRange[0]);
            if (fitnessDiff < 1e-128)
                return null;
            double fitnessMag = 1.0 / fitnessDiff;

            // Compute grid width scale
            double atan20 = Math.Atan(VerticalFrequency) / (Math.PI / 2);
            // Atan(20)/(pi/2) is about 0.968; widening the plot to width/0.968 and anchoring it at
            // the right edge makes a counter value of 2000 land exactly on the original left edge.
            double gridWScale = grid.Width / atan20;

            // Recenter grid
            grid = Rectangle.FromLTRB(grid.Right - (int)gridWScale, grid.Top, grid.Right, grid.Bottom);

            // Compute annealing tracks
            List<PointF[]> tracks = new List<PointF[]>(this.History.TrackCount);
            // Sample counter shared across tracks, starting at -1. Each point's x comes from it,
            // so later-processed tracks continue to the left of earlier ones, and the arctangent
            // packs higher counts more tightly.
            int counter = -1;
            // Tracks are walked from last to first, and the list is reversed at the end to restore
            // history order.
            for (int h = this.History.TrackCount - 1; h >= 0; --h)
            {
                // Don't paint individual point tracks
                if (this.History[h].Count < 2)
                {
                    tracks.Add(null);
                    continue;
                }

                // Save some room for grid decorations
                {
                    // Once the shared counter is within five of the cap, every remaining track
                    // becomes a null entry.
                    if ((counter > (MaximumPoints - 5)))
                    {
                        tracks.Add(null);
                        continue;
                    }
                }

                // Create annealing curve
                PointF[] pointF = new PointF[MaximumPoints];
                int index = -1;

                // Histories are stored latest sample first
                for (int s = this.History[h].Count - 1; s >= 0; --s)
                {
                    // Compute fitness magnitude
                    double fitness = this.History[h][s].FitnessInternal;

                    // fh is about 0 at the right edge and grows toward atan20 as the counter nears
                    // 2000; for example, counter 100 gives atan(1)/(pi/2) = 0.5, halfway across
                    // the widened plot.
                    double fh = Math.Atan((counter * 0.01)) / (Math.PI / 2);
                    // fv runs from 0 at range[0] to 1 at range[1]; with LogScale 2, a mid value of
                    // 0.5 becomes 0.25 and is drawn a quarter of the way up.
                    double fv = ((fitness - fitnessRange[0]) * fitnessMag);

                    if (this.LogScale != 1.0)
                        fv = Math.Pow(fv, this.LogScale);

                    fh = (grid.Right - (grid.Width * fh));
                    fv = (grid.Bottom - ((fv) * grid.Height));

                    // Compute curve point
                    ++index;
                    ++counter;
                    pointF[index].X = (float)fh;
                    pointF[index].Y = (float)fv;

                    // Stops this track once the shared counter reaches 1999, which leaves later
                    // tracks no room.
                    if (counter >= (MaximumPoints - 1))
                        break;
                }

                // Don't plot very short tracks
                if (index < 3)
                {
                    // A track with fewer than four points written yields a null entry.
                    tracks.Add(null);
                    continue;
                }

                // Resize curve
                Array.Resize(ref pointF, index + 1);
                // Trimmed to the index + 1 written entries and reversed so the points run left to
                // right, which the fill path and the tag rely on.
                Array.Reverse(pointF);

                // Save curve
                tracks.Add(pointF);
            }
            tracks.Reverse();

            return tracks;
        }

        private void PaintAnnealingTrack(Graphics graphics, Rectangle grid, PointF[] track, int index)
        {
            if (track == null)
                return;

            // Even and odd tracks alternate between the green and the teal palette so neighbours
            // stay distinct.
            bool green_track = ((index & 1) == 0);

            Color cFill0 = green_track ? System.Drawing.Color.FromArgb( 85, 210, 0) : System.Drawing.Color.FromArgb(0, 150, 150);
            Color cFill1 = green_track ? System.Drawing.Color.FromArgb(195, 255, 30) : System.Drawing.Color.FromArgb(0, 240, 185);
            Color cLine0 = green_track ? System.Drawing.Color.FromArgb( 40, 100, 0) : System.Drawing.Color.FromArgb(0, 75, 75);
            Color cLine1 = green_track ? System.Drawing.Color.FromArgb(100, 130, 15) : System.Drawing.Color.FromArgb(0, 120, 90);

            // gradient for fill
            LinearGradientBrush fillBrush = new LinearGradientBrush(grid, cFill0, cFill1, LinearGradientMode.Horizontal);
            LinearGradientBrush lineBrush = new LinearGradientBrush(grid, cLine0, cLine1, LinearGradientMode.Horizontal);

            // color tiling
            fillBrush.WrapMode = WrapMode.TileFlipXY;
            // Both gradients span the grid rectangle; flip tiling mirrors the colours for any
            // point outside it instead of leaving a hard seam.
            lineBrush.WrapMode = WrapMode.TileFlipXY;

            // prepare pen
            Pen trackPen = new Pen(lineBrush);

            // compiled path for fill
            float left = track[0].X;
            float right = track[track.Length - 1].X;
            GraphicsPath path = new GraphicsPath();
            // The path follows the curve, drops to the grid bottom, runs back to the first point's
            // x and closes, enclosing the area under the curve.
            path.AddLines(track);
            path.AddLine(right, grid.Bottom, left, grid.Bottom);
            path.CloseAllFigures();

            // paint
            try { graphics.FillPath(fillBrush, path); }
            catch { /* paint failed */ }

            // Drawing failures are swallowed so one bad track does not abort painting the others.
            try { graphics.DrawLines(trackPen, track); }
            catch { /* paint failed */ }

            // release drawing resources
            fillBrush.Dispose();
            lineBrush.Dispose();
            trackPen.Dispose();
            path.Dispose();
        }

        private void PaintAnnealingLines(Graphics graphics, Rectangle grid, PointF[] track)
        {
            if (track == null)
                return;

            int lft = grid.X + HorizontalGridLimit0;
            int rgt = grid.X + HorizontalGridLimit1;
            // If the track's rightmost point is not past the fade start, no markers are drawn.
            if (track[track.Length - 1].X <= lft)
                return;

            float x = grid.X;
            // Every 20th point gets a marker: dashed at half alpha from the bottom up to the
            // curve, and solid at full alpha from the top down to it.
            for (int i = VerticalFrequency; i < track.Length; i += VerticalFrequency)
            {
                int alpha = HorizontalGridLimit0;
                x = track[i].X;

                if (!(x < lft))
                {
                    if (x < rgt)
                    {
                        // Linear fade from 0 at lft to 100 at rgt; for example, x 150 pixels past
                        // lft gives 100*150/300 = 50. Values of 2 or less are skipped, and points
                        // at or past rgt keep alpha 100.
                        alpha = Convert.ToInt32(alpha * (x - lft) / (rgt - lft));
                        if (alpha <= 2)
                            continue;
                        if (alpha > 255)
                            alpha = 255;
                    }

                    Pen p0 = new Pen(System.Drawing.Color.FromArgb(alpha / 2, System.Drawing.Color.Black));
                    Pen p1 = new Pen(System.Drawing.Color.FromArgb(alpha, System.Drawing.Color.Black));
                    p0.DashPattern = new float[] { 2, 2 };
                    graphics.DrawLine(p0, x, grid.Bottom, x, track[i].Y);
                    graphics.DrawLine(p1, x, grid.Top, x, track[i].Y);
                    p0.Dispose();
                    p1.Dispose();
                }
            }
        }

        private void PaintAnnealingTag(Graphics graphics, Rectangle grid, PointF[] track, int index)
        {
            if (track == null)
                return;

            float left = track[0].X;
            float right = track[track.Length - 1].X;

            // The label is the 1-based track position, centred in the 16-pixel strip under the
            // track's horizontal span, and omitted if it is wider than that span.
            string tag = "" + (index + 1);
            RectangleF rect = RectangleF.FromLTRB(left, grid.Bottom, right, grid.Bottom + 16);
            SizeF size = graphics.MeasureString(tag, this.Font);
            if (size.Width > rect.Width)
                return;

            StringFormat stringFormat = new StringFormat();
            stringFormat.Alignment = StringAlignment.Center;
            stringFormat.LineAlignment = StringAlignment.Near;
            stringFormat.Trimming = StringTrimming.None;
            stringFormat.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;

            graphics.DrawString(tag, this.Font, SystemBrushes.ControlText, rect, stringFormat);

            stringFormat.Dispose();
        }

        private void PaintGraphLineHorizontal(Graphics G, Rectangle rec, double t, byte alpha)
        {
            // Alpha is between 0 and 255
            Pen P = new Pen(System.Drawing.Color.FromArgb(alpha, SystemColors.ControlText));
            // Maps 0 to the bottom and 1 to the top, the same mapping track points get after the
            // exponent.
            int y = (int)(rec.Bottom - (t * rec.Height));
            G.DrawLine(P, rec.X, y, rec.Right, y);
            P.Dispose();
        }


        // Designer support

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "GP_AnnealingTrackDisplay";
            this.Load += new System.EventHandler(this.GP_AnnealingTrackDisplay_Load);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.GP_AnnealingTrackDisplay_MouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GP_AnnealingTrackDisplay_MouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.GP_AnnealingTrackDisplay_MouseUp);
            this.ResumeLayout(false);
        }
    }
}
