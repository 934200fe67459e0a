/*
 * Evaluates the single string operand and joins its words, each lowercased then capitalized; for
 * example, "my value" gives "MyValue".
 */
using MarkupGenerator.Core.TemplateExpressions.Base;

namespace MarkupGenerator.Core.TemplateExpressions.Expressions
{
	internal class CamelCaseExpr : StringExpression
	{
		public CamelCaseExpr(ITemplateExpression operand) : base(operand)
		{
		}

		public override string? EvaluateString(IGenerationContext? ctx)
		{
			return Operands[0].EvaluateString(ctx)!.ToCamelCase();
		}
	}
}
