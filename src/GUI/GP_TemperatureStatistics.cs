/*
 * Shows the annealing temperature as a square frame image, a number in scientific form and curves
 * whose height grows as the temperature falls. Setting Temperature clamps the value and
 * invalidates the control. OnPaint clears the surface and draws the curves first, then the frame
 * and text on top. Every layout rectangle is recomputed from ClientRectangle on each read, so a
 * resize needs no stored state. The curve shapes and the frame choice both map the temperature
 * through -log10(Temperature/100) clipped to 0..32.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Resources;

namespace Galapagos.GUI
{
	public partial class GP_TemperatureStatistics : UserControl
	{
		/// <summary> Constructor </summary>
		public GP_TemperatureStatistics()
		{
			InitializeComponent();
			// With user painting, painting only in WM_PAINT, double buffering and the empty
			// OnPaintBackground, OnPaint draws every pixel itself without flicker, and
			// ResizeRedraw repaints after each resize.
			SetStyle( ControlStyles.UserPaint, true );
			SetStyle( ControlStyles.ResizeRedraw, true );
			SetStyle( ControlStyles.AllPaintingInWmPaint, true );
			SetStyle( ControlStyles.OptimizedDoubleBuffer, true );
		}

		private double m_temp = 90.0;
		/// <summary> Temperature value to display </summary>
		public double Temperature
		{
			get { return m_temp; }
			set
			{
				// Clamped to 1e-300..100 so the logarithms used in painting stay finite: 0 becomes
				// 1e-300 and 250 becomes 100. An unchanged value causes no repaint.
				value = Math.Max( value, 1e-300 );
				value = Math.Min( value, 100.0 );
				if (m_temp == value) return;
				m_temp = value;
				Invalidate();
			}
		}

		/// <summary> Rectangle of the control content </summary>
		private Rectangle ContentRectangle
		{
			get
			{
				Rectangle rectangle = ClientRectangle;
				rectangle.Inflate( -5, -5 );
				return rectangle;
			}
		}

		/// <summary> Rectangle of the temperature frame </summary>
		private Rectangle FrameRectangle
		{
			get
			{
				Rectangle rectangle = ContentRectangle;
				// The side is half the smaller content dimension, capped at 48 px: at the designer
				// size 211×210 the content is 201×200 at (5,5), giving a 48×48 frame.
				rectangle.Width = Math.Min( 48, (int)Math.Min( rectangle.Height * 0.5, rectangle.Width * 0.5 ) );
				rectangle.Height = rectangle.Width;
				return rectangle;
			}
		}

		/// <summary> Rectangle of the temperature text </summary>
		private Rectangle TextRectangle
		{
			get
			{
				Rectangle rectangle = FrameRectangle;
				return Rectangle.FromLTRB( rectangle.Right + 2, rectangle.Top, ClientRectangle.Right, rectangle.Bottom );
			}
		}
		/// <summary> Rectangle of the temperature mantissa </summary>
		private Rectangle MantissaRectangle { get { Rectangle rectangle = TextRectangle; int cy = rectangle.Y + rectangle.Height / 2; return new Rectangle( rectangle.X - 25, cy - 10, 100, 20 ); } }
		/// <summary> Rectangle of the temperature exponent </summary>
		private Rectangle ExponentRectangle { get { Rectangle rectangle = MantissaRectangle; return new Rectangle( rectangle.Right, rectangle.Top - 7, 50, 20 ); } }

		/// <summary> Rectangle of the temperature graph </summary>
		private Rectangle GraphRectangle
		{
			get
			{
				Rectangle rectangle = ContentRectangle;
				Rectangle frame = FrameRectangle;
				// The graph fills the content below the frame after a 5 px gap; with that 48 px
				// frame it starts at y=58 and is 147 px tall.
				rectangle.Height = rectangle.Bottom - (frame.Bottom + 5);
				rectangle.Y = frame.Bottom + 5;
				return rectangle;
			}
		}

		/// <summary> Prevent background to be painted </summary>
		/// <param name="e"> Paint arguments </param>
		protected override void OnPaintBackground( PaintEventArgs e )
		{
		}

		/// <summary> Perform client painting </summary>
		/// <param name="e"> Paint arguments </param>
		protected override void OnPaint( PaintEventArgs e )
		{
			e.Graphics.Clear( BackColor );
			PaintJumpGraph( e.Graphics );
			PaintTemperatureFrame( e.Graphics );
		}

		/// <summary> Paint the tempearature frame </summary>
		/// <param name="graphics"> Target graphics context </param>
		private void PaintTemperatureFrame( Graphics graphics )
		{
			graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
			graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
			Rectangle rectangle = FrameRectangle;
			Image frame = TemperatureFrame;
			graphics.DrawImage( frame, rectangle );
			frame.Dispose();
			graphics.DrawRectangle( Pens.Black, rectangle );
			rectangle.Inflate( -1, -1 );
			graphics.DrawRectangle( Pens.White, rectangle );
			// The value is shown divided by 100 in "0.00e0" form and split at the 'e': 90 gives
			// "9.00e-1", drawn as "9.00 × 10" with a superscript "-1". Since Temperature is at
			// most 100, the exponent is never positive.
			string text = $"{( Temperature / 100.0 ):0.00e0}";
			int k = text.IndexOf( "e" );
			string mantissa = text.Substring( 0, k ) + " × 10";
			string exponent = text.Substring( k + 1 );
			// The mantissa box begins 25 px left of the text area and is right-aligned; the
			// exponent box starts at its right edge 7 px higher, which raises the exponent.
			Rectangle mantissa_rectangle = MantissaRectangle;
			Rectangle exponent_rectangle = ExponentRectangle;
			StringFormat sf = new StringFormat( StringFormatFlags.NoWrap );
			StringFormat sf2 = new StringFormat( StringFormatFlags.NoWrap );
			Font font_mantissa = new Font( Font.FontFamily, 10, FontStyle.Regular );
			Font font_exponent = new Font( Font.FontFamily, 7, FontStyle.Regular );
			sf.Alignment = StringAlignment.Far;
			sf2.Alignment = StringAlignment.Near;
			sf.LineAlignment = StringAlignment.Center;
			sf2.LineAlignment = StringAlignment.Center;
			sf.Trimming = StringTrimming.EllipsisCharacter;
			sf2.Trimming = StringTrimming.EllipsisCharacter;
			graphics.DrawString( mantissa, font_mantissa, Brushes.Black, mantissa_rectangle, sf );
			graphics.DrawString( exponent, font_exponent, Brushes.Black, exponent_rectangle, sf2 );
			sf.Dispose();
			sf2.Dispose();
			font_mantissa.Dispose();
			font_exponent.Dispose();
		}

		/// <summary> Paint the jumping bean graph </summary>
		/// <param name="graphics"> Target graphics context </param>
		private void PaintJumpGraph( Graphics graphics )
		{
			graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
			Rectangle g = GraphRectangle;
			if (g.Width <= 0 || g.Height <= 0) return;
			PointF[] gaussian = GaussianGraph( g, 0.3, 0.9 );
			PointF[] gauchy = GauchyGraph( g, 0.5, 0.9 );
			// Per column the composite keeps the larger screen Y, that is the lower of the two
			// curves, so it outlines the area both curves cover.
			PointF[] composite = new PointF[gaussian.Length];
			PointF cd = new PointF( g.X + 0.3f * g.Width, g.Bottom );
			for (int k = 0; k < gaussian.Length; ++k)
			{
				// cd ends at the Gaussian's smallest Y, its peak, at the x where the peak was
				// placed; it positions the dot and the point where the side lines turn from dashed
				// to solid.
				if (gaussian[k].Y <= cd.Y) cd.Y = gaussian[k].Y;
				composite[k].X = gaussian[k].X;
				if (gaussian[k].Y > gauchy[k].Y) composite[k].Y = gaussian[k].Y;
				else composite[k].Y = gauchy[k].Y;
			}
			GraphicsPath p_gaussian = GraphToPath( gaussian, g );
			GraphicsPath p_gauchy = GraphToPath( gauchy, g );
			GraphicsPath p_composite = GraphToPath( composite, g );
			Color gaussian0, gaussian1;
			Color gauchy0, gauchy1;
			Color composite0, composite1;
			gaussian0 = Color.FromArgb( 85, 210, 0 );
			gaussian1 = Color.FromArgb( 195, 255, 30 );
			gauchy0 = Color.FromArgb( 0, 150, 150 );
			gauchy1 = Color.FromArgb( 0, 240, 185 );
			composite0 = Color.FromArgb( 0, 120, 0 );
			composite1 = Color.FromArgb( 0, 245, 25 );
			LinearGradientBrush bg = new LinearGradientBrush( g, gaussian0, gaussian1, LinearGradientMode.Horizontal );
			LinearGradientBrush bgc = new LinearGradientBrush( g, gauchy0, gauchy1, LinearGradientMode.Horizontal );
			LinearGradientBrush bcp = new LinearGradientBrush( g, composite0, composite1, LinearGradientMode.Horizontal );
			bg.WrapMode = System.Drawing.Drawing2D.WrapMode.TileFlipXY;
			bgc.WrapMode = System.Drawing.Drawing2D.WrapMode.TileFlipXY;
			bcp.WrapMode = System.Drawing.Drawing2D.WrapMode.TileFlipXY;
			// The overlap is painted last so its colour wins wherever both curves cover.
			graphics.FillPath( bg, p_gaussian );
			graphics.FillPath( bgc, p_gauchy );
			graphics.FillPath( bcp, p_composite );
			bg.Dispose();
			bgc.Dispose();
			bcp.Dispose();
			p_gaussian.Dispose();
			p_gauchy.Dispose();
			p_composite.Dispose();
			Pen g1 = new Pen( Color.FromArgb( 10, 0, 0, 0 ), 3 );
			Pen g2 = new Pen( Color.FromArgb( 50, 0, 0, 0 ), 1 );
			graphics.DrawLines( g1, gaussian );
			graphics.DrawLines( g1, gauchy );
			graphics.DrawLines( g2, gaussian );
			graphics.DrawLines( g2, gauchy );
			g1.Dispose(); g2.Dispose();
			graphics.FillEllipse( Brushes.Black, cd.X - 2, cd.Y - 2, 4, 4 );
			Pen G1 = new Pen( Color.Black );
			Pen G2 = new Pen( Color.Black );
			G2.DashPattern = new float[]{ 2, 2 };
			int ry = g.Y - 2, hy = (int)cd.Y, ty = g.Bottom, lx = g.X, rx = g.Right;
			graphics.DrawLine( G2, lx, ry, lx, hy );
			graphics.DrawLine( G1, lx, hy, lx, ty );
			graphics.DrawLine( G1, lx, ty, rx, ty );
			graphics.DrawLine( G2, rx, ry, rx, hy );
			graphics.DrawLine( G1, rx, hy, rx, ty );
			G1.Dispose(); G2.Dispose();
		}

		/// <summary> Convert points and graph into a graphics path </summary>
		/// <param name="points"> Lower boundary of the path </param>
		/// <param name="graph"> Graph rectangle </param>
		/// <returns> Graphics path </returns>
		private GraphicsPath GraphToPath( PointF[] points, Rectangle graph )
		{
			// Points run left to right; the line back along the bottom and the closing segment
			// turn the curve into the area beneath it.
			GraphicsPath path = new GraphicsPath();
			path.AddLines( points );
			path.AddLine( graph.Right, graph.Bottom, graph.Left, graph.Bottom );
			path.CloseAllFigures();
			return path;
		}
		/// <summary> Generate point cloud of a gaussian graph </summary>
		/// <param name="rec"> Rectangle of the graph </param>
		/// <param name="x"> X-position of the peak (relative) </param>
		/// <param name="y"> Y-position of the peak (relative) </param>
		/// <returns> List of points </returns>
		private PointF[] GaussianGraph( Rectangle rec, double x, double y )
		{
			x = x * rec.Width;
			// normalizer
			double maxv = Math.Min( Math.Max( -Math.Log10( Math.Max( 1e-32, 0.01 * Temperature ) ), 0.0 ), 32 ) / 32.0;
			// maxv is -log10(Temperature/100) clipped to 0..32 and divided by 32: 100 gives 0 and
			// a flat curve, 1 gives 0.0625, and 1e-30 or less gives 1. Height scales with maxv
			// while the width w narrows from 0.3 toward its 0.002 floor.
			double h = y * maxv * rec.Height;
			double w = Math.Max( 0.002, ( 1.0 - maxv ) * 0.3 );
			PointF[] points = new PointF[rec.Width + 1];
			// compute
			for (double i = 0; i <= rec.Width; i += 1)
			{
				// Offsets are in units of twice the graph width, so d stays within ±0.5.
				double d = ( x - i ) / ( 2 * rec.Width );
				double v = Math.Exp( -d * d / ( 2 * w * w ) ) * h;
				// Columns within 1 px of the peak are set to full height so a very narrow peak
				// still reaches h when no column lands exactly on x.
				if (Math.Abs( i - x ) <= 1) v = h;
				points[(int)i].X = rec.Left + (float)i;
				points[(int)i].Y = rec.Bottom - (float)v;
			}
			return points;
		}

		/// <summary> Generate point cloud of a gauchy (inverse tangent) graph </summary>
		/// <param name="rec"> Rectangle of the graph </param>
		/// <param name="x"> X-position of the peak (relative) </param>
		/// <param name="y"> Y-position of the peak (relative) </param>
		/// <returns> List of points </returns>
		private PointF[] GauchyGraph( Rectangle rec, double x, double y )
		{
			x = x * rec.Width;
			// normalizer
			double maxv = Math.Min( Math.Max( -Math.Log10( Math.Max( 1e-32, 0.01 * Temperature ) ), 0.0 ), 32 ) / 32.0;
			double h = y * maxv * rec.Height;
			double w = Math.Max( 0.002, ( 1.0 - maxv ) * 0.2 );
			PointF[] points = new PointF[rec.Width + 1];
			// compute
			for (double i = 0; i <= rec.Width; i += 1)
			{
				double d = x - i;
				d /= 2 * rec.Width;
				// Arctangent step rising from 0 at the left to 1 at the right, equal to 0.5 at x
				// and steeper as w shrinks; height and width use the same maxv scaling as the
				// Gaussian.
				double v = 1.0 / Math.PI * Math.Atan( -d / w ) + 0.5;
				v *= h;
				points[(int)i].X = rec.Left + (float)i;
				points[(int)i].Y = rec.Bottom - (float)v;
			}
			return points;
		}

		private Image TemperatureFrame
		{
			get
			{
				// temp becomes 1 - (-log10(Temperature/100))/32, in 0..1, then is raised to 0.7
				// and turned into a percentage i: 90 gives 99, 1 gives 95, and 1e-30 gives 0.
				double temp = - Math.Log10( Math.Max( 1e-32, 0.01 * Temperature ) );
				temp = 1.0 + temp / -32.0;
				temp = Math.Pow( temp, 0.7 );
				int i = (int)( temp * 100.0 );
				// Up to 60 the frames come in steps of 5, each range using the image keyed by its
				// upper bound; above 60, index 100 - i holds the image keyed i, so 99 selects
				// index 1.
				if (i <= 35) return TemperatureFrames.Images[45];
				if (i <= 40) return TemperatureFrames.Images[44];
				if (i <= 45) return TemperatureFrames.Images[43];
				if (i <= 50) return TemperatureFrames.Images[42];
				if (i <= 55) return TemperatureFrames.Images[41];
				if (i <= 60) return TemperatureFrames.Images[40];
				i = Math.Min( i, 100 );
				i = Math.Max( i, 60 );
				return TemperatureFrames.Images[100 - i];
			}
		}
	}
}
