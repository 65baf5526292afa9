namespace MapSim.Computations
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;

	using MapSim.Syntacsis;

	/// <summary>
	/// Compiles the text of a model to a computational graph.
	/// </summary>
	public static class SystemCompiler
	{
		/// <summary>
		/// Parses the text, makes a unit per equation, links the names and resolves the order if asked.
		/// </summary>
		public static CompSystem CompileSystem(string text, bool resolve)
		{
			SyntacticParser parser = new SyntacticParser(text);
			CompSystem system = new CompSystem();
			Dictionary<string, CompUnit> units = new Dictionary<string, CompUnit>();

			foreach (SyntacticNode equation in parser.ParseSystem())
			{
				SyntacticNode name = equation.Items[0], expression = equation.Items[1];

				if (units.ContainsKey(name.Symbol))
					throw new SyntacticException("Variable " + name.Symbol + " is already defined", name.Location);

				CompUnit unit = new CompUnit(name.Symbol);

				// an integrated unit: integ(rate, initial)
				if (expression.Symbol == "integ" && expression.Items != null && expression.Items.Length == 2)
				{
					unit.Rate = expression.Items[0];
					expression = expression.Items[1];
				}

				unit.Expression = expression;
				units.Add(name.Symbol, unit);
				system.Domain.Units.Add(unit);
			}

			foreach (string name in new[] { "starttime", "stoptime", "dt" })
			{
				if (!units.ContainsKey(name))
					throw new SyntacticException("Variable " + name + " is not defined", parser.GetLocation());
			}

			foreach (CompUnit unit in system.Domain.Units)
			{
				Link(unit.Expression, units, unit.Dependencies);
				Link(unit.Rate, units, null);
			}

			if (resolve)
				system.Domain.Resolve();

			return system;
		}

		/// <summary>
		/// Returns the public static method of System.Math by the name, case ignored, taking that many doubles, or null.
		/// </summary>
		public static MethodInfo GetFunction(string name, int count)
		{
			return typeof(Math).GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(method =>
				string.Equals(method.Name, name, StringComparison.OrdinalIgnoreCase) &&
				method.GetParameters().Length == count &&
				method.GetParameters().All(parameter => parameter.ParameterType == typeof(double)));
		}

		/// <summary>
		/// Checks the names and functions of the node, and adds the units it reads to the dependencies, if any.
		/// </summary>
		private static void Link(SyntacticNode node, Dictionary<string, CompUnit> units, List<CompUnit> dependencies)
		{
			if (node == null || node.Symbol == null)
				return;

			if (node.Items == null)
			{
				CompUnit unit;

				if (!units.TryGetValue(node.Symbol, out unit))
					throw new SyntacticException("Variable " + node.Symbol + " is not defined", node.Location);

				if (dependencies != null && !dependencies.Contains(unit))
					dependencies.Add(unit);

				return;
			}

			bool random = node.Symbol == "random" && node.Items.Length == 0;

			if (char.IsLetter(node.Symbol[0]) && !random && GetFunction(node.Symbol, node.Items.Length) == null)
				throw new SyntacticException("Unknown function " + node.Symbol, node.Location);

			foreach (SyntacticNode item in node.Items)
				Link(item, units, dependencies);
		}
	}
}
