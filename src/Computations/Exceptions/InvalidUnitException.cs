namespace MapSim.Computations.Exceptions
{
	using System;

	/// <summary>
	/// Defines an error of a unit of the computational graph.
	/// </summary>
	public class InvalidUnitException : Exception
	{
		/// <summary>The unit at fault.</summary>
		public readonly CompUnit Unit;

		/// <summary>
		/// Creates an exception by the specified unit and message.
		/// </summary>
		public InvalidUnitException(CompUnit unit, string message) : base(message)
		{
			Unit = unit;
		}
	}
}
