namespace MapSim.Simulations
{
	/// <summary>
	/// Defines the source of random numbers.
	/// </summary>
	public enum SimulationRandomness
	{
		/// <summary>System.Random.</summary>
		Simple,

		/// <summary>System.Security.Cryptography.RandomNumberGenerator.</summary>
		Strong
	}
}
