/*
 * Lays out particles in 2D so that pairs given a small distance settle close together, by repeated
 * steps of pairwise attraction and inverse-distance repulsion. Callers fill positions with
 * PopulateSystem, set pair distances with SetDistance and normalise them. They then either step
 * synchronously or start a background run that moves the same position array in place and
 * periodically hands copies to a callback on the UI thread. A new population or run first cancels
 * the previous worker through its ThreadState.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;

namespace Galapagos.GUI.Particles
{
	/// <summary> N-body particle system </summary>
	public class GP_ParticleSystem
	{
		private class ThreadState
		{
			public GP_Vector[] pos;
			public double[,] con;
			public int Refresh;
			public int Iterations;
			public Control Consumer;
			public Solution Callback;
			public CancellationTokenSource TokenSource;
			public CancellationToken Token;

			/// <summary> Worker thread routine </summary>
			public void ThreadedSolver()
			{
				Stopwatch watch = new Stopwatch();
				watch.Start();
				try
				{
					// Reset from another thread zeroes Iterations and clears the references, so
					// these checks stop the loop at the next step; the finally still sends a last
					// snapshot unless Reset has cleared the callback.
					for (int k = 0; k < this.Iterations; ++k)
					{
						// abort?
						if (this.Iterations == 0) return;
						if (this.Callback == null) return;
						if (this.Consumer == null) return;
						if (this.Token.IsCancellationRequested) return;

						// relative iteration
						double t = 1.0 - (double)k / this.Iterations;
						// t falls linearly from 1 toward 1/Iterations, shrinking the steps: with
						// 100 iterations, step 50 uses dampings 0.05 and 0.25.
						lock (pos) SolveDistribution( pos, con, 0.1 * t, 0.5 * t, Token );
						// refresh
						if (watch.ElapsedMilliseconds > Refresh)
						{
							// The timer stops while the callback runs, so time spent in the UI
							// does not count toward the next Refresh interval.
							watch.Reset();
							InvokeSolution();
							Thread.Sleep( 0 );
							watch.Start();
						}
					}
				}
				finally { watch.Reset(); InvokeSolution(); }
			}

			public void Reset()
			{
				TokenSource.Cancel();
				Refresh = 0;
				Iterations = 0;
				Callback = null;
				Consumer = null;
			}

			private void InvokeSolution()
			{
				if ( Consumer?.IsDisposed ?? false ) return;
				// Read once into locals because Reset may clear the fields from another thread
				// between the check and the call.
				Control consumer = this.Consumer;
				Solution callback = this.Callback;
				if (consumer == null || callback == null) return;
				if (consumer.IsHandleCreated && !consumer.IsDisposed)
				{
					// The callback receives a copy because the worker keeps moving pos once
					// Control.Invoke returns; Invoke runs the callback on the consumer's thread
					// and waits for it.
					GP_Vector[] copy = new GP_Vector[pos.Length];
					Array.Copy( pos, copy, pos.Length );
					consumer.Invoke( callback, new object[] { copy } );
				}
			}
		}

		/// <summary> Clear particle system </summary>
		public void ResetSystem()
		{
			KillThread();
		}

		/// <summary> Reset particle system </summary>
		/// <param name="size"> Initial population size </param>
		public void PopulateSystem( int size )
		{
			KillThread();
			m_pos = new GP_Vector[size];
			m_con = new double[size, size];
			// The fixed seed 2 gives the same start layout for a given size, with coordinates in
			// [-1, 1); the new all-zero distance matrix links no pair.
			Random rnd = new Random( 2 );
			for (int k = 0; k < size; ++k)
			{
				m_pos[k] = new GP_Vector( rnd.NextDouble() * 2.0 - 1.0, rnd.NextDouble() * 2.0 - 1.0 );
			}
		}

		/// <summary> Number of particles </summary>
		public int Count { get { if (m_pos == null) return 0; return m_pos.Length; } }

		/// <summary> Particle buffer </summary>
		public GP_Vector[] Particles { get { return m_pos; } }

		/// <summary> Set particle in a particle system </summary>
		/// <param name="index"> Particle index </param>
		/// <param name="x"> X-position </param>
		/// <param name="y"> Y-position </param>
		public void SetParticle( int index, double x, double y )
		{
			m_pos[index].X = x;
			m_pos[index].Y = y;
		}

		/// <summary> Perturb all particle </summary>
		/// <param name="factor"> Relative factor, wrt. particle distribution </param>
		public void AddParticleNoise( double factor )
		{
			double mx = Double.MaxValue, Mx = Double.MinValue;
			double my = Double.MaxValue, My = Double.MinValue;
			for (int k = 0; k < m_pos.Length; ++k)
			{
				mx = Math.Min( mx, m_pos[k].X );
				Mx = Math.Max( Mx, m_pos[k].X );
				my = Math.Min( my, m_pos[k].Y );
				My = Math.Max( My, m_pos[k].Y );
			}
			// The noise scale is the bounding-box diagonal times factor: a 2×2 box with factor 0.1
			// gives about ±0.28 per coordinate.
			double dx = Mx - mx, dy = My - my;
			double dist = Math.Sqrt( dx * dx + dy * dy );
			dist *= factor;
			for (int k = 0; k < m_pos.Length; ++k)
			{
				m_pos[k].X += GP_Galapagos.RandomValue( -dist, +dist );
				m_pos[k].Y += GP_Galapagos.RandomValue( -dist, +dist );
			}
		}

		/// <summary> Define the distance of two particles in a particle system </summary>
		/// <param name="index0"> First particle </param>
		/// <param name="index1"> Second particle </param>
		/// <param name="distance"> Positive, normalised distance </param>
		public void SetDistance( int index0, int index1, double distance )
		{
			// Zero marks an unlinked pair, so a zero distance is raised to 1e-6 to keep the pair
			// linked; both mirrored entries are written.
			distance = Math.Max( distance, 0.000001 );
			m_con[index0, index1] = distance;
			m_con[index1, index0] = distance;
		}

		/// <summary> Normalise distance matrix </summary>
		/// <param name="distance_weight"> Weight distribution of pair wise distances </param>
		public void NormaliseDistanceMatrix( double distance_weight )
		{
			// Since stored distances are positive, distance_min stays 0 and each linked entry is
			// divided by the largest, then raised to distance_weight: 2 and 4 become 0.5 and 1, or
			// 0.25 and 1 with weight 2.
			double distance_min = 0.0, distance_max = Double.MinValue;
			double distance_inv;
			// matrix map
			for (int k = 0; k <= m_con.GetUpperBound( 0 ); ++k)
			{
				for (int j = 0; j <= m_con.GetUpperBound( 1 ); ++j)
				{
					if (( k != j ) && ( m_con[k, j] != 0.0 ))
					{
						distance_min = Math.Min( distance_min, m_con[k, j] );
						distance_max = Math.Max( distance_max, m_con[k, j] );
					}
				}
			}
			// Keeps the divisor from being zero when the largest distance is below 1e-6.
			if (distance_max - distance_min < 1e-6)
			{
				distance_max += 0.0000005;
				distance_min -= 0.0000005;
			}
			distance_inv = 1.0 / ( distance_max - distance_min );
			// normalize
			for (int k = 0; k <= m_con.GetUpperBound( 0 ); ++k)
			{
				for (int j = 0; j <= m_con.GetUpperBound( 1 ); ++j)
				{
					if (( k != j ) && ( m_con[k, j] != 0.0 ))
					{
						m_con[k, j] = ( m_con[k, j] - distance_min ) * distance_inv;
						m_con[k, j] = Math.Pow( m_con[k, j], distance_weight );
					}
				}
			}
		}

		/// <summary> Show distance matrix as a string of numbers </summary>
		public void DisplayDistance()
		{
			string s = "connectivity map\n";
			for (int k = 0; k <= m_con.GetUpperBound( 0 ); ++k)
			{
				s += "[";
				for (int j = 0; j <= m_con.GetUpperBound( 1 ); ++j)
				{
					s += $"{m_con[k, j]:0.00} ";
				}
				s += "]\n";
			}
			s = s.Replace( " ", ", " );
			MessageBox.Show( s );
		}

		/// <summary> Simulate a single iteration </summary>
		/// <param name="attraction_damping"> Attraction damping </param>
		/// <param name="repulsion_damping"> Repulstion damping </param>
		public void SolveDistribution( double attraction_damping, double repulsion_damping )
		{
			SolveDistribution( m_pos, m_con, attraction_damping, repulsion_damping, CancellationToken.None );
		}

		/// <summary> Simulate a single iteration </summary>
		/// <param name="pos"> Particle positions </param>
		/// <param name="con"> Distance map </param>
		/// <param name="attraction_damping"> Attraction damping </param>
		/// <param name="repulsion_damping"> Repulsion damping </param>
		/// <param name="token"> Cancellation token </param>
		private static void SolveDistribution( GP_Vector[] pos, double[,] con, double attraction_damping, double repulsion_damping, CancellationToken token )
		{
			int N = pos.Length;
			if (N < 2) return;
			GP_Vector[] attraction = new GP_Vector[N];
			GP_Vector[] repulsion = new GP_Vector[N];
			// Each unordered pair is visited once and forces are summed before any position moves,
			// so all pairs see the same start-of-step layout; a cancel returns with positions
			// unchanged.
			for (int k = 0; k < N - 1; ++k)
			{
				if (token.IsCancellationRequested) return;
				for (int j = k + 1; j < N; ++j)
				{
					GP_Vector dir = pos[j] - pos[k];
					double len = dir.LengthSquared;
					if (len == 0.0) continue;
					if (con[k, j] > 0.0)
					{
						// Pulls both particles by 0.5·(1 - con) of their offset: a normalised
						// distance of 1 adds no pull, and smaller ones pull harder.
						GP_Vector d = dir * ( 0.5 * ( 1.0 - con[k, j] ) );
						attraction[k] += d;
						attraction[j] -= d;
					}
					// len is the squared length, so the push has magnitude 1/|dir|. At (0,0) and
					// (1,0) with con 0.2, attraction is ±(0.4,0) and repulsion ∓(1,0); dampings
					// 0.1 and 0.5 move the first particle to (-0.46,0).
					GP_Vector o = dir * ( 1.0 / len );
					repulsion[k] -= o;
					repulsion[j] += o;
				}
			}
			if (token.IsCancellationRequested) return;
			for (int k = 0; k < N; ++k)
			{
				pos[k] += attraction[k] * attraction_damping;
				pos[k] += repulsion[k] * repulsion_damping;
			}
		}

		/// <summary> Callback delegate to notify about a solver step </summary>
		/// <param name="particles"> Particles that have successfully been solved </param>
		public delegate void Solution( GP_Vector[] particles );

		/// <summary> Simulate to target (asynchronous) </summary>
		public void SolveDistribution( int target_iterations, int refresh_rate, Control consumer, Solution callback )
		{
			// The previous run stops even if the arguments are then rejected, and zero iterations
			// leave no worker. Refresh is at least 10 ms.
			KillThread();
			if (consumer == null) throw new ArgumentNullException( nameof( consumer ) );
			if (callback == null) throw new ArgumentNullException( nameof( callback ) );
			if (target_iterations == 0) return;
			m_threadState = new ThreadState
			{
				pos = this.m_pos,
				con = this.m_con,
				Consumer = consumer,
				Callback = callback,
				Iterations = target_iterations,
				Refresh = Math.Max( refresh_rate, 10 ),
				TokenSource = new CancellationTokenSource()
			};
			m_threadState.Token = m_threadState.TokenSource.Token;
			Task.Run( new Action( m_threadState.ThreadedSolver ) );
		}

		private void KillThread()
		{
			// Does not wait for the worker; it stops at its next check of the cleared state or the
			// token. Workers on the same positions take turns, one step at a time.
			m_threadState?.Reset();
			m_threadState = null;
		}

		private GP_Vector[] m_pos;
		private double[,] m_con;
		ThreadState m_threadState;
	}
}
