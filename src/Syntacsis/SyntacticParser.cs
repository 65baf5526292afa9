namespace MapSim.Syntacsis
{
	using System.Collections.Generic;
	using System.Globalization;

	using MapSim.Syntacsis.Utils;

	/// <summary>
	/// Parses the text of a model by recursive descent over its characters.
	/// </summary>
	public class SyntacticParser
	{
		/// <summary>The operators of each level of precedence, the lowest first.</summary>
		private static readonly string[] Operators = { "+-", "*/" };

		/// <summary>The text.</summary>
		private string text;

		/// <summary>The current position within the text.</summary>
		private int position;

		/// <summary>The characters counted for the location, and its line and character.</summary>
		private int counted, line = 1, character = 1;

		/// <summary>
		/// Creates a parser of the specified text.
		/// </summary>
		public SyntacticParser(string text)
		{
			this.text = text;
		}

		/// <summary>
		/// Parses the equations, each as a node "=" with the name and the expression.
		/// </summary>
		public List<SyntacticNode> ParseSystem()
		{
			List<SyntacticNode> equations = new List<SyntacticNode>();

			while (Peek() != '\0')
			{
				SyntacticNode name = ParseName();

				Expect('=');

				SyntacticNode expression = ParseOperation(0);

				Expect(';');

				equations.Add(new SyntacticNode { Symbol = "=", Items = new[] { name, expression }, Location = name.Location });
			}

			return equations;
		}

		/// <summary>
		/// Returns the location of the current position.
		/// </summary>
		public SyntacticLocation GetLocation()
		{
			// the position only moves forward, so the count goes on from where it stopped
			for (; counted < position; counted++)
			{
				character = text[counted] == '\n' ? 1 : character + 1;
				line += text[counted] == '\n' ? 1 : 0;
			}

			return new SyntacticLocation(line, character);
		}

		/// <summary>
		/// Skips the white space and returns the current character, or '\0' at the end of the text.
		/// </summary>
		private char Peek()
		{
			while (position < text.Length && char.IsWhiteSpace(text[position]))
				position++;

			return position < text.Length ? text[position] : '\0';
		}

		/// <summary>
		/// Passes the specified character or raises an error.
		/// </summary>
		private void Expect(char c)
		{
			if (Peek() != c)
				throw new SyntacticException("'" + c + "' expected", GetLocation());

			position++;
		}

		/// <summary>
		/// Returns the error of an unexpected current character.
		/// </summary>
		private SyntacticException Unexpected()
		{
			char c = Peek();

			return new SyntacticException(c == '\0' ? "Unexpected end of text" : "Unexpected symbol '" + c + "'", GetLocation());
		}

		/// <summary>
		/// Parses the operations of the specified level of precedence and above, left to right.
		/// </summary>
		private SyntacticNode ParseOperation(int level)
		{
			if (level == Operators.Length)
				return ParsePrimary();

			SyntacticNode node = ParseOperation(level + 1);

			while (Operators[level].IndexOf(Peek()) >= 0)
			{
				SyntacticNode operation = new SyntacticNode { Symbol = text[position].ToString(), Location = GetLocation() };

				position++;
				operation.Items = new[] { node, ParseOperation(level + 1) };
				node = operation;
			}

			return node;
		}

		/// <summary>
		/// Parses a number, a name, a call, a negation or an expression in parentheses.
		/// </summary>
		private SyntacticNode ParsePrimary()
		{
			char c = Peek();
			SyntacticLocation location = GetLocation();

			if (char.IsDigit(c))
			{
				int start = position;
				bool point = false;

				while (position < text.Length && (char.IsDigit(text[position]) || text[position] == '.' && !point))
					point |= text[position++] == '.';

				return new SyntacticNode { Value = double.Parse(text.Substring(start, position - start), CultureInfo.InvariantCulture), Location = location };
			}

			if (char.IsLetter(c))
			{
				SyntacticNode node = ParseName();

				if (Peek() != '(')
					return node;

				List<SyntacticNode> items = new List<SyntacticNode>();

				position++;

				if (Peek() != ')')
				{
					for (items.Add(ParseOperation(0)); Peek() != ')'; items.Add(ParseOperation(0)))
						Expect(',');
				}

				position++;
				node.Items = items.ToArray();

				return node;
			}

			if (c != '-' && c != '(')
				throw Unexpected();

			position++;

			if (c == '-')
				return new SyntacticNode { Symbol = "-", Items = new[] { ParsePrimary() }, Location = location };

			SyntacticNode inner = ParseOperation(0);

			Expect(')');

			return inner;
		}

		/// <summary>
		/// Parses a name: a letter, then letters, digits or '_'.
		/// </summary>
		private SyntacticNode ParseName()
		{
			if (!char.IsLetter(Peek()))
				throw Unexpected();

			int start = position;
			SyntacticLocation location = GetLocation();

			while (position < text.Length && (char.IsLetterOrDigit(text[position]) || text[position] == '_'))
				position++;

			return new SyntacticNode { Symbol = text.Substring(start, position - start), Location = location };
		}
	}
}
