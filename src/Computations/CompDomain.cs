namespace MapSim.Computations
{
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// Defines the units of a model and the order of their computation.
	/// </summary>
	public class CompDomain
	{
		/// <summary>The units in the order written.</summary>
		public readonly List<CompUnit> Units = new List<CompUnit>();

		/// <summary>The resolved units in the order of computation.</summary>
		public readonly List<CompUnit> Trace = new List<CompUnit>();

		/// <summary>
		/// Tells whether every unit is in the trace.
		/// </summary>
		public bool IsResolved
		{
			get { return Trace.Count == Units.Count; }
		}

		/// <summary>
		/// Returns the units not in the trace, in the order written.
		/// </summary>
		public IEnumerable<CompUnit> UnresolvedUnits
		{
			get { return Units.Where(unit => !Trace.Contains(unit)); }
		}

		/// <summary>
		/// Adds the units to the trace once the units they read are there, until a pass adds none.
		/// </summary>
		public void Resolve()
		{
			for (bool added = true; added; )
			{
				added = false;

				foreach (CompUnit unit in UnresolvedUnits.ToList())
				{
					unit.Counter = unit.Dependencies.Count(dependency => !Trace.Contains(dependency));

					if (unit.Counter == 0)
					{
						Trace.Add(unit);
						added = true;
					}
				}
			}
		}
	}
}
