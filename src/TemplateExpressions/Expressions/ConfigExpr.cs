/*
 * Wraps one string operand and returns its evaluated value unchanged; IsReference records whether
 * it was built from configRef rather than config.
 */
using MarkupGenerator.Core.TemplateExpressions.Base;

namespace MarkupGenerator.Core.TemplateExpressions.Expressions
{
	internal class ConfigExpr : StringExpression
	{
		public ConfigExpr(ITemplateExpression operand, bool isRef) : base(operand)
		{
			IsReference = isRef;
		}

		public bool IsReference { get; }

		public override string? EvaluateString(IGenerationContext? ctx)
		{
			return Operands[0].EvaluateString(ctx);
		}
	}
}
