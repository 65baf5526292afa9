namespace MapSim.Computations
{
	using System.Collections.Generic;

	using MapSim.Syntacsis;

	/// <summary>
	/// Defines a unit of the computational graph: a variable defined by an equation.
	/// </summary>
	public class CompUnit
	{
		/// <summary>The name.</summary>
		private string name;

		/// <summary>The expression, or the initial value of an integrated unit.</summary>
		public SyntacticNode Expression;

		/// <summary>The rate of an integrated unit; null for other units.</summary>
		public SyntacticNode Rate;

		/// <summary>The units read by the expression.</summary>
		public readonly List<CompUnit> Dependencies = new List<CompUnit>();

		/// <summary>The number of dependencies not resolved.</summary>
		public int Counter;

		/// <summary>
		/// Creates a unit by the specified name.
		/// </summary>
		public CompUnit(string name)
		{
			this.name = name;
		}

		/// <summary>
		/// Returns the full name of this unit.
		/// </summary>
		public string GetFullName()
		{
			return name;
		}
	}
}
