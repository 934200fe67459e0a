/*
 * Evaluates the single string operand and joins its lowercased words with dashes; for example,
 * "MyValue" gives "my-value".
 */
using MarkupGenerator.Core.TemplateExpressions.Base;

namespace MarkupGenerator.Core.TemplateExpressions.Expressions
{
	internal class DashCaseExpr : StringExpression
	{
		public DashCaseExpr(ITemplateExpression operand) : base(operand)
		{
		}

		public override string? EvaluateString(IGenerationContext? ctx)
		{
			return Operands[0].EvaluateString(ctx)!.ToDashCase();
		}
	}
}
