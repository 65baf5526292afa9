namespace MapSim.Syntacsis
{
	using System;

	using MapSim.Syntacsis.Utils;

	/// <summary>
	/// Defines an error at a location within the text of a model.
	/// </summary>
	public class SyntacticException : Exception
	{
		/// <summary>The location of the symbol at fault.</summary>
		public readonly SyntacticLocation Location;

		/// <summary>
		/// Creates an exception by the specified message and location.
		/// </summary>
		public SyntacticException(string message, SyntacticLocation location) : base(message)
		{
			Location = location;
		}
	}
}
