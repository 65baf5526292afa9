namespace MapSim.Computations
{
	/// <summary>
	/// Defines a compiled system of equations.
	/// </summary>
	public class CompSystem
	{
		/// <summary>The domain of the units.</summary>
		public readonly CompDomain Domain = new CompDomain();
	}
}
