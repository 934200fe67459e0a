/*
 * Boolean conjunction of the operands; All stops at the first false operand, so later operands are
 * not evaluated.
 */
using MarkupGenerator.Core.TemplateExpressions.Base;

namespace MarkupGenerator.Core.TemplateExpressions.Expressions
{
	internal class AndExpr : BooleanExpression
	{
		public AndExpr(ITemplateExpression[] operands) : base(operands)
		{
		}

		public override bool EvaluateBoolean(IGenerationContext ctx)
		{
			return Operands.All(operand => operand.EvaluateBoolean(ctx));
		}
	}
}
