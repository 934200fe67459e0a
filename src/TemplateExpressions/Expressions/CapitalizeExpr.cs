/*
 * Evaluates the single string operand, capitalizes each word and joins the words with spaces; for
 * example, "foo-bar" gives "Foo Bar".
 */
using MarkupGenerator.Core.TemplateExpressions.Base;

namespace MarkupGenerator.Core.TemplateExpressions.Expressions
{
	internal class CapitalizeExpr : StringExpression
	{
		public CapitalizeExpr(ITemplateExpression operand) : base(operand)
		{
		}

		public override string? EvaluateString(IGenerationContext? ctx)
		{
			return Operands[0].EvaluateString(ctx)!.Capitalize();
		}
	}
}
