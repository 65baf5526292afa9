namespace MapSim.Simulations
{
	/// <summary>
	/// Defines the method of integration.
	/// </summary>
	public enum SimulationMethod
	{
		/// <summary>Euler's method.</summary>
		Euler,

		/// <summary>Runge-Kutta 2-nd order method (Heun's).</summary>
		RungeKutta2,

		/// <summary>Runge-Kutta 4-th order method.</summary>
		RungeKutta4
	}
}
