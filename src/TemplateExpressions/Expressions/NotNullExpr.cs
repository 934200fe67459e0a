using MarkupGenerator.Core.TemplateExpressions.Base;

namespace MarkupGenerator.Core.TemplateExpressions.Expressions;

/// <summary>
/// Returns the first not null operand.
/// </summary>
/// <remarks>
/// (notnull Operand1 Operand2 ...)
/// </remarks>
internal class NotNullExpr : AnyExpression
{
    public NotNullExpr(params ITemplateExpression[] operands)
        : base(operands)
    {
    }

    /// <summary>
    /// Skips false, null and empty strings and returns the first other value. Example: (notnull ""
    /// false x) yields x. Returns null when every operand is skipped or there are no operands.
    /// </summary>
    public override object? Evaluate(IGenerationContext ctx)
    {
        foreach (ITemplateExpression operand in Operands)
        {
            // Evaluate the operand
            object? result = operand.Evaluate(ctx);

            // If the result is bool, is must be true
            if (result is bool boolResult && !boolResult)
                continue;

            // If it's a string, it must be not empty string
            if (result is string stringResult && string.IsNullOrEmpty(stringResult))
                continue;

            // Result cannot be null
            if (result is null)
                continue;

            // Success
            return result;
        }

        // Not found
        return null;
    }
}
