/*
 * Root of the expression tree: each node records its result kind and its operand list. The default
 * Evaluate dispatches on that kind to the matching typed method and throws for any other kind, so
 * expressions of other kinds need their own Evaluate.
 */
namespace MarkupGenerator.Core.TemplateExpressions.Base;

internal abstract class TemplateExpression : ITemplateExpression
{
    public ExpressionTypes Type { get; }
    public IReadOnlyList<ITemplateExpression> Operands { get; }

    public virtual object? Evaluate(IGenerationContext ctx)
    {
        return
            Type == ExpressionTypes.Boolean ? EvaluateBoolean(ctx) :
            Type == ExpressionTypes.String ? EvaluateString(ctx) :
            throw new NotSupportedException();
    }

    public abstract bool EvaluateBoolean(IGenerationContext ctx);
    public abstract string? EvaluateString(IGenerationContext ctx);

    protected TemplateExpression(ExpressionTypes type, params ITemplateExpression[] operands)
    {
        Type = type;
        Operands = operands;
    }
}
