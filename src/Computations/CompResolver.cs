namespace MapSim.Computations
{
	using System;
	using System.Linq;
	using System.Reflection;

	using MapSim.Syntacsis;
	using MapSim.Simulations;

	/// <summary>
	/// Resolves a domain to a simulation model of closures.
	/// </summary>
	public static class CompResolver
	{
		/// <summary>
		/// Returns the simulation model of the units of the trace.
		/// </summary>
		public static SimulationModel Resolve(CompDomain domain)
		{
			SimulationModel model = new SimulationModel();

			model.Names = domain.Trace.Select(unit => unit.GetFullName()).ToArray();
			model.Values = new double[model.Names.Length];
			model.Expressions = domain.Trace.Select(unit => Build(unit.Expression, model)).ToArray();
			model.Rates = domain.Trace.Select(unit => unit.Rate == null ? null : Build(unit.Rate, model)).ToArray();

			return model;
		}

		/// <summary>
		/// Builds the closure that computes an expression within the model.
		/// </summary>
		private static Func<double> Build(SyntacticNode node, SimulationModel model)
		{
			if (node.Symbol == null)
				return () => node.Value;

			if (node.Items == null)
			{
				int index = Array.IndexOf(model.Names, node.Symbol);

				return () => model.Values[index];
			}

			if (node.Symbol == "random")
				return () => model.Context.NextRandom();

			Func<double>[] items = node.Items.Select(item => Build(item, model)).ToArray();

			if (char.IsLetter(node.Symbol[0]))
			{
				MethodInfo method = SystemCompiler.GetFunction(node.Symbol, items.Length);

				return () => Convert.ToDouble(method.Invoke(null, items.Select(item => (object)item()).ToArray()));
			}

			Func<double> a = items[0], b = items.Last();

			switch (node.Symbol)
			{
				case "+":
					return () => a() + b();

				case "-":
					return items.Length == 1 ? () => -a() : () => a() - b();

				case "*":
					return () => a() * b();

				default:
					return () => a() / b();
			}
		}
	}
}
