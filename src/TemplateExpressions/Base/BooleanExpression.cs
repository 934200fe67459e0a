/*
 * Base for expressions that yield only true or false; asking one of them for a string always
 * throws.
 */
namespace MarkupGenerator.Core.TemplateExpressions.Base;

internal abstract class BooleanExpression : TemplateExpression
{
    protected BooleanExpression(params ITemplateExpression[] operands)
        : base(ExpressionTypes.Boolean, operands)
    {
    }

    public override string? EvaluateString(IGenerationContext ctx)
    {
        throw new NotSupportedException();
    }
}
