/*
 * A parsed expression node: a bare token in Value or a bracketed list in SubParts.
 */
namespace MarkupGenerator.Core.TemplateExpressions
{
	internal class ExpressionParts
	{
		public string? Value { get; set; }
		public IReadOnlyList<ExpressionParts>? SubParts { get; set; }
	}
}
