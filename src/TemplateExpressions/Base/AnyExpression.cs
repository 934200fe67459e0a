namespace MarkupGenerator.Core.TemplateExpressions.Base;

/// <summary>
/// Represents an abstract template expression that calculates any value based on operands.
/// </summary>
internal abstract class AnyExpression : TemplateExpression
{
    protected AnyExpression(params ITemplateExpression[] operands)
        : base(ExpressionTypes.Any, operands)
    {
    }

    /// <summary>
    /// A boolean result is used as is. Any other result counts as true when it is not null, so an
    /// empty string is true.
    /// </summary>
    public override bool EvaluateBoolean(IGenerationContext ctx)
    {
        object? value = Evaluate(ctx);
        return value is bool b ? b : value is not null;
    }

    public override string? EvaluateString(IGenerationContext ctx)
    {
        return Evaluate(ctx)?.ToString();
    }
}
