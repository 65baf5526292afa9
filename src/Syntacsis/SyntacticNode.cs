namespace MapSim.Syntacsis
{
	using System.Globalization;

	using MapSim.Syntacsis.Utils;

	/// <summary>
	/// Defines a node of the syntax tree: a number, a name, a call or an operation.
	/// </summary>
	public class SyntacticNode
	{
		/// <summary>The name, the function or the operator; null for a number.</summary>
		public string Symbol;

		/// <summary>The value of a number.</summary>
		public double Value;

		/// <summary>The arguments of a call or the operands of an operation; null for a name.</summary>
		public SyntacticNode[] Items;

		/// <summary>The location within the text.</summary>
		public SyntacticLocation Location;

		/// <summary>
		/// Returns the text of this node.
		/// </summary>
		public override string ToString()
		{
			if (Symbol == null)
				return Value.ToString(CultureInfo.InvariantCulture);

			if (Items == null)
				return Symbol;

			if (char.IsLetter(Symbol[0]))
				return Symbol + "(" + string.Join(", ", Items) + ")";

			return Items.Length == 1 ? Symbol + Items[0] : "(" + Items[0] + " " + Symbol + " " + Items[1] + ")";
		}
	}
}
