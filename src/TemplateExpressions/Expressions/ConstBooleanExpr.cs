/*
 * Boolean literal with no operands; EvaluateBoolean returns the stored value and ignores the
 * context.
 */
using MarkupGenerator.Core.TemplateExpressions.Base;

namespace MarkupGenerator.Core.TemplateExpressions.Expressions
{
	internal class ConstBooleanExpr : BooleanExpression
	{
		private readonly bool _value;

		public ConstBooleanExpr(bool value) : base(Array.Empty<ITemplateExpression>())
		{
			this._value = value;
		}

		public override bool EvaluateBoolean(IGenerationContext ctx)
		{
			return _value;
		}
	}
}
