namespace MapSim.Simulations.Utils
{
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Linq;

	/// <summary>
	/// Writes the points of a simulation as CSV.
	/// </summary>
	public static class WritingIterator
	{
		/// <summary>
		/// Writes the header once, then the time and the values of each point.
		/// </summary>
		public static void Iterate(IEnumerable<SimulationModel> models, TextWriter writer)
		{
			bool header = true;

			foreach (SimulationModel model in models)
			{
				if (header)
					writer.WriteLine("time," + string.Join(",", model.Names));

				header = false;
				writer.WriteLine(string.Join(",", new[] { model.Time }.Concat(model.Values).Select(value => value.ToString(CultureInfo.InvariantCulture))));
			}
		}
	}
}
