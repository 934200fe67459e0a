namespace MarkupGenerator.Core.TemplateExpressions.Base;

/// <summary>
/// Represents an abstract template expression that calculates a string value to be used for page content generation.
/// </summary>
internal abstract class StringExpression : TemplateExpression
{
    protected StringExpression(params ITemplateExpression[] operands)
        : base(ExpressionTypes.String, operands)
    {
    }

    /// <summary>
    /// Evaluates only to a string; asking it for a boolean throws.
    /// </summary>
    public override bool EvaluateBoolean(IGenerationContext ctx)
    {
        throw new NotSupportedException();
    }
}
