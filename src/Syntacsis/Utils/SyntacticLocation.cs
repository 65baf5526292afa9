namespace MapSim.Syntacsis.Utils
{
	/// <summary>
	/// Defines a location within the text of a model.
	/// </summary>
	public class SyntacticLocation
	{
		/// <summary>The line, from 1.</summary>
		public readonly int Line;

		/// <summary>The character within the line, from 1.</summary>
		public readonly int Character;

		/// <summary>
		/// Creates a location by the specified line and character.
		/// </summary>
		public SyntacticLocation(int line, int character)
		{
			Line = line;
			Character = character;
		}
	}
}
