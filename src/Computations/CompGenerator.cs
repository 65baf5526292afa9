/*
 * Turns a resolved domain into a CodeDOM class MapSim.Models.Model with one public double field
 * per unit of the trace. Initialize assigns each field from its expression in trace order, so
 * integrated units take their initial values. Integrate first evaluates every rate into an array,
 * then adds dt times each rate to its field, then recomputes the other units in trace order so
 * they read the new values. Build turns syntax nodes into CodeDOM expressions, backing random()
 * with a Random field and other calls with System.Math.
 */
namespace MapSim.Computations
{
	using System;
	using System.CodeDom;
	using System.Linq;

	using MapSim.Syntacsis;

	/// <summary>
	/// Generates the code that integrates a resolved domain by Euler's method.
	/// </summary>
	public static class CompGenerator
	{
		/// <summary>
		/// Builds the class MapSim.Models.Model with a field per unit, Initialize() and Integrate().
		/// </summary>
		public static CodeCompileUnit Generate(CompDomain domain)
		{
			CodeTypeDeclaration type = new CodeTypeDeclaration("Model");
			CodeMemberMethod initialize = new CodeMemberMethod { Name = "Initialize", Attributes = MemberAttributes.Public | MemberAttributes.Final };
			CodeMemberMethod integrate = new CodeMemberMethod { Name = "Integrate", Attributes = MemberAttributes.Public | MemberAttributes.Final };
			// Integrated units keep their trace order here, so index i of the rates array belongs
			// to integrated[i].
			CompUnit[] integrated = domain.Trace.Where(unit => unit.Rate != null).ToArray();

			type.Members.Add(new CodeMemberField(typeof(Random), "random") { InitExpression = new CodeObjectCreateExpression(typeof(Random)) });

			// the rates are computed before any unit changes
			integrate.Statements.Add(new CodeVariableDeclarationStatement(typeof(double[]), "rates",
				new CodeArrayCreateExpression(typeof(double), integrated.Select(unit => Build(unit.Rate)).ToArray())));

			for (int i = 0; i < integrated.Length; i++)
			{
				CodeExpression field = new CodeFieldReferenceExpression(null, integrated[i].GetFullName());
				CodeExpression rate = new CodeArrayIndexerExpression(new CodeVariableReferenceExpression("rates"), new CodePrimitiveExpression(i));

				// Each integrated field becomes field = field + dt * rates[i], with dt read as the
				// field of the unit named dt.
				integrate.Statements.Add(new CodeAssignStatement(field, new CodeBinaryOperatorExpression(field, CodeBinaryOperatorType.Add,
					new CodeBinaryOperatorExpression(new CodeFieldReferenceExpression(null, "dt"), CodeBinaryOperatorType.Multiply, rate))));
			}

			foreach (CompUnit unit in domain.Trace)
			{
				CodeAssignStatement assign = new CodeAssignStatement(new CodeFieldReferenceExpression(null, unit.GetFullName()), Build(unit.Expression));

				type.Members.Add(new CodeMemberField(typeof(double), unit.GetFullName()) { Attributes = MemberAttributes.Public });
				initialize.Statements.Add(assign);

				// The same assignment object goes into both methods; integrated units are left out
				// of Integrate so their initial-value expression does not overwrite the integrated
				// value.
				if (unit.Rate == null)
					integrate.Statements.Add(assign);
			}

			type.Members.Add(initialize);
			type.Members.Add(integrate);

			CodeNamespace space = new CodeNamespace("MapSim.Models");
			CodeCompileUnit compileUnit = new CodeCompileUnit();

			space.Types.Add(type);
			compileUnit.Namespaces.Add(space);

			return compileUnit;
		}

		/// <summary>
		/// Builds the code of an expression.
		/// </summary>
		private static CodeExpression Build(SyntacticNode node)
		{
			if (node.Symbol == null)
				return new CodePrimitiveExpression(node.Value);

			if (node.Items == null)
				return new CodeFieldReferenceExpression(null, node.Symbol);

			if (node.Symbol == "random")
				return new CodeMethodInvokeExpression(new CodeFieldReferenceExpression(null, "random"), "NextDouble");

			CodeExpression[] items = node.Items.Select(Build).ToArray();

			// GetFunction matches the name ignoring case, so its Name carries the casing of
			// System.Math; for example, sqrt becomes Math.Sqrt.
			if (char.IsLetter(node.Symbol[0]))
				return new CodeMethodInvokeExpression(new CodeTypeReferenceExpression(typeof(Math)), SystemCompiler.GetFunction(node.Symbol, items.Length).Name, items);

			// A one-operand operator node is the parser's negation, written as 0.0 - x.
			if (items.Length == 1)
				return new CodeBinaryOperatorExpression(new CodePrimitiveExpression(0.0), CodeBinaryOperatorType.Subtract, items[0]);

			// the operators + - * / stand in the same order as Add, Subtract, Multiply and Divide
			return new CodeBinaryOperatorExpression(items[0], (CodeBinaryOperatorType)"+-*/".IndexOf(node.Symbol), items[1]);
		}
	}
}
