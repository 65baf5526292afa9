namespace MapSim.Simulations
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// Defines a model that simulates its units over time.
	/// </summary>
	public class SimulationModel
	{
		/// <summary>The names of the units in the order of computation.</summary>
		public string[] Names;

		/// <summary>The values of the units.</summary>
		public double[] Values;

		/// <summary>The expressions of the units, the initial values of integrated units.</summary>
		public Func<double>[] Expressions;

		/// <summary>The rates of integrated units; null for other units.</summary>
		public Func<double>[] Rates;

		/// <summary>The time of the values.</summary>
		public double Time;

		/// <summary>The context of the simulation.</summary>
		public SimulationContext Context;

		/// <summary>
		/// Yields this model at each time from starttime to stoptime by steps of dt.
		/// </summary>
		public IEnumerable<SimulationModel> Simulate(SimulationContext context)
		{
			Context = context;

			for (int i = 0; i < Values.Length; i++)
				Values[i] = Expressions[i]();

			double start = Values[Array.IndexOf(Names, "starttime")];
			double stop = Values[Array.IndexOf(Names, "stoptime")];
			double dt = Values[Array.IndexOf(Names, "dt")];

			if (!(dt > 0))
				throw new InvalidOperationException("The time step dt must be positive");

			// a millionth of dt keeps stoptime when n * dt falls just past it
			for (int n = 0; (Time = start + n * dt) <= stop + dt / 1e6; n++)
			{
				if (n > 0)
					Step(dt);

				yield return this;
			}
		}

		/// <summary>
		/// Takes one step of dt by the method of the context.
		/// </summary>
		private void Step(double dt)
		{
			double[] y = (double[])Values.Clone();
			double[] k1 = Derivative(y, 0, new double[y.Length]), k2, k3, k4;

			switch (Context.Method)
			{
				case SimulationMethod.Euler:
					Derivative(y, dt, k1);
					break;

				case SimulationMethod.RungeKutta2:
					k2 = Derivative(y, dt, k1);
					Derivative(y, dt / 2, k1.Select((k, i) => k + k2[i]).ToArray());
					break;

				default:
					k2 = Derivative(y, dt / 2, k1);
					k3 = Derivative(y, dt / 2, k2);
					k4 = Derivative(y, dt, k3);
					Derivative(y, dt / 6, k1.Select((k, i) => k + 2 * k2[i] + 2 * k3[i] + k4[i]).ToArray());
					break;
			}
		}

		/// <summary>
		/// Sets each integrated unit to y + h * k, computes the others in order and returns the rates.
		/// </summary>
		private double[] Derivative(double[] y, double h, double[] k)
		{
			for (int i = 0; i < Values.Length; i++)
				Values[i] = Rates[i] == null ? Expressions[i]() : y[i] + h * k[i];

			return Rates.Select(rate => rate == null ? 0 : rate()).ToArray();
		}
	}
}
