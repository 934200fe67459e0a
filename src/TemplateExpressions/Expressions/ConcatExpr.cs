/*
 * Evaluates each operand in order as a string and joins the results with no separator;
 * string.Concat treats null results as empty.
 */
using MarkupGenerator.Core.TemplateExpressions.Base;

namespace MarkupGenerator.Core.TemplateExpressions.Expressions
{
	internal class ConcatExpr : StringExpression
	{
		public ConcatExpr(params ITemplateExpression[] operands) : base(operands)
		{
		}

		public override string EvaluateString(IGenerationContext? ctx)
		{
			return string.Concat(Operands.Select(op => op.EvaluateString(ctx)));
		}
	}
}
