using System;

namespace Galapagos.Solvers
{
	/// <summary> Delegate to send abort events </summary>
	/// <returns> true to abort, false to continue computation </returns>
	public delegate bool GP_AbortDelegate();
}
