/*
 * Evaluates the boolean first operand, then evaluates and returns only the selected branch, so the
 * other branch is never evaluated.
 */
using MarkupGenerator.Core.TemplateExpressions.Base;

namespace MarkupGenerator.Core.TemplateExpressions.Expressions
{
	internal class CondExpr : AnyExpression
	{
		public CondExpr(ITemplateExpression condition, ITemplateExpression ifTrue, ITemplateExpression ifFalse) : base(condition, ifTrue, ifFalse)
		{
		}

		public override object Evaluate(IGenerationContext? ctx)
		{
			return Operands[0].EvaluateBoolean(ctx) ? Operands[1].Evaluate(ctx) : Operands[2].Evaluate(ctx);
		}
	}
}
