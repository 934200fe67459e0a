/*
 * Returns the context parameter whose name the operand yields, or null when that name is null or
 * not present. As an Any expression, its result can also be read as a string or a boolean.
 */
using MarkupGenerator.Core.TemplateExpressions.Base;

namespace MarkupGenerator.Core.TemplateExpressions.Expressions;

/// <summary>
/// Get parameter value.
/// </summary>
/// <remarks>
/// (get Name)
/// </remarks>
internal class GetExpr : AnyExpression
{
    public GetExpr(ITemplateExpression operand)
        : base(operand)
    {
    }

    public override object? Evaluate(IGenerationContext ctx)
    {
        string? paramName = Operands[0].EvaluateString(ctx);
        return paramName is not null && ctx.Params.TryGetValue(paramName, out object? value) ? value : null;
    }
}
