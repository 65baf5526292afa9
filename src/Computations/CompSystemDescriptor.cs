namespace MapSim.Computations
{
	using System.IO;

	/// <summary>
	/// Describes a compiled system as text.
	/// </summary>
	public static class CompSystemDescriptor
	{
		/// <summary>
		/// Writes a line per unit in the order written: its name and its expression.
		/// </summary>
		public static void DescribeUnits(CompSystem system, TextWriter writer)
		{
			foreach (CompUnit unit in system.Domain.Units)
				writer.WriteLine(unit.Rate == null ? "{0} = {1}" : "{0} = integ({2}, {1})", unit.GetFullName(), unit.Expression, unit.Rate);
		}

		/// <summary>
		/// Writes the units of the trace in order, then the unresolved units.
		/// </summary>
		public static void DescribeTrace(CompDomain domain, TextWriter writer)
		{
			for (int i = 0; i < domain.Trace.Count; i++)
				writer.WriteLine("{0}. {1}", i + 1, domain.Trace[i].GetFullName());

			foreach (CompUnit unit in domain.UnresolvedUnits)
				writer.WriteLine("?. {0} (waits for {1})", unit.GetFullName(), unit.Counter);
		}
	}
}
