/*
 * String literal with no operands. Without a context it returns the stored text; with one, it
 * first passes the text through ApplyContextValues using Brackets.CurlyBrackets.
 */
using MarkupGenerator.Core.Generators;
using MarkupGenerator.Core.TemplateExpressions.Base;

namespace MarkupGenerator.Core.TemplateExpressions.Expressions
{
	internal class ConstStringExpr : StringExpression
	{
		private readonly string _value;

		public ConstStringExpr(string value) : base(Array.Empty<ITemplateExpression>())
		{
			_value = value;
		}

		public override string? EvaluateString(IGenerationContext? ctx)
		{
			if (ctx == null)
				return _value;

			return _value.ApplyContextValues(ctx, Brackets.CurlyBrackets);
		}
	}
}
