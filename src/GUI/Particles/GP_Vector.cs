/*
 * Two-component double vector used for particle positions and forces. As a struct it has value
 * semantics: pos[k] += v stores a new value in the array slot, and changing an assigned copy
 * leaves the original unchanged. LengthSquared skips the square root, and the particle solver
 * divides by it to get a push of magnitude 1/length.
 */
using System;

namespace Galapagos.GUI.Particles
{
	/// <summary> 2D Vector </summary>
	public struct GP_Vector
	{
		/// <summary> X-component </summary>
		public double X;

		/// <summary> Y-component </summary>
		public double Y;

		/// <summary> Constructor </summary>
		/// <param name="nX"> X-component </param>
		/// <param name="nY"> Y-component </param>
		public GP_Vector( double nX, double nY ) { X = nX; Y = nY; }
		/// <summary> Copy constructor </summary>
		/// <param name="other"> Vector to be copied </param>
		public GP_Vector( GP_Vector other ) { X = other.X; Y = other.Y; }
		/// <summary> Add two vectors </summary>
		/// <param name="a"> First vector </param>
		/// <param name="b"> Second vector </param>
		/// <returns> Sum of two vectors </returns>
		public static GP_Vector operator +( GP_Vector a, GP_Vector b ) { return new GP_Vector( a.X + b.X, a.Y + b.Y ); }
		/// <summary> Subtract two vectors </summary>
		/// <param name="a"> First vector </param>
		/// <param name="b"> Second vector </param>
		/// <returns> Difference of two vectors </returns>
		public static GP_Vector operator -( GP_Vector a, GP_Vector b ) { return new GP_Vector( a.X - b.X, a.Y - b.Y ); }
		/// <summary> Multiply vector by scalar </summary>
		/// <param name="a"> Vector </param>
		/// <param name="f"> Scalar </param>
		/// <returns> Product of vector and scalar </returns>
		public static GP_Vector operator *( GP_Vector a, double f ) { return new GP_Vector( a.X * f, a.Y * f ); }
		/// <summary> Multiply scalar by vector </summary>
		/// <param name="f"> Scalar </param>
		/// <param name="a"> Vector </param>
		/// <returns> Product of scalar and vector </returns>
		public static GP_Vector operator *( double f, GP_Vector a ) { return new GP_Vector( a.X * f, a.Y * f ); }
		/// <summary> Euclidean length of the vector </summary>
		public double Length { get { return Math.Sqrt( X * X + Y * Y ); } }
		/// <summary> Euclidean information captured in vector </summary>
		public double LengthSquared { get { return X * X + Y * Y; } }
		/// <summary> Normalise vector to have unit length </summary>
		public void Normalise()
		{
			double len = this.Length;
			// A vector shorter than 1e-6 becomes the unit X axis (1, 0), so the result has length
			// 1 and no division by a near-zero length takes place.
			if (len < 0.000001)
			{
				X = 1.0; Y = 0.0; return;
			}
			len = 1.0 / len;
			X *= len;
			Y *= len;
		}
	}
}
