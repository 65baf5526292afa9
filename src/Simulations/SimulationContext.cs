namespace MapSim.Simulations
{
	using System;
	using System.Security.Cryptography;

	/// <summary>
	/// Defines the settings of a simulation and its source of random numbers.
	/// </summary>
	public class SimulationContext
	{
		/// <summary>The method of integration.</summary>
		public SimulationMethod Method;

		/// <summary>The source of random numbers.</summary>
		public SimulationRandomness Randomness;

		/// <summary>The simple source of random numbers.</summary>
		private Random random = new Random();

		/// <summary>
		/// Returns a random number from 0 up to 1.
		/// </summary>
		public double NextRandom()
		{
			if (Randomness == SimulationRandomness.Simple)
				return random.NextDouble();

			return RandomNumberGenerator.GetInt32(int.MaxValue) / (double)int.MaxValue;
		}
	}
}
