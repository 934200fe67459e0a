/*
 * A template expression evaluated against a generation context, as object, boolean or string.
 */
namespace MarkupGenerator.Core.TemplateExpressions.Base;

internal interface ITemplateExpression
{
    ExpressionTypes Type { get; }

    object? Evaluate(IGenerationContext ctx);
    bool EvaluateBoolean(IGenerationContext ctx);
    string? EvaluateString(IGenerationContext ctx);
}
