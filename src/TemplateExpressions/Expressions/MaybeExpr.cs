using MarkupGenerator.Core.TemplateExpressions.Base;

namespace MarkupGenerator.Core.TemplateExpressions.Expressions;

/// <summary>
/// Evaluates one of two alternative expressions.
/// </summary>
/// <remarks>
/// (maybe Condition (do Expr1 Expr2 ...) (else Expr1))
/// </remarks>
internal class MaybeExpr : AnyExpression
{
    public MaybeExpr(ITemplateExpression? condition = null) : base(condition)
    {
    }

    /// <summary>
    /// Gets or sets the list of the true-branch expressions to be evaluated if <see cref="AnyExpression.Operands"/> evaluates to true.
    /// </summary>
    public ITemplateExpression[]? Expressions { get; set; } = null;

    /// <summary>
    /// Gets or sets the else-branch expression to be evaluated if <see cref="AnyExpression.Operands"/> evaluates to false.
    /// If null, no expression is evaluated.
    /// </summary>
    public ITemplateExpression? Otherwise { get; set; } = null;

    /// <summary>
    /// A missing condition runs the true branch. That branch always returns null; its expressions
    /// are passed to the context evaluator only for their effects. The else branch returns its own
    /// value, or null when there is no else.
    /// </summary>
    public override object? Evaluate(IGenerationContext ctx)
    {
        if (Operands[0] is null || Operands[0].EvaluateBoolean(ctx))
        {
            // Evaluate the expressions if any
            if (Expressions is not null)
            {
                foreach (var expr in Expressions)
                {
                    // The context evaluator is used here instead of calling Evaluate directly, so
                    // how each expression is processed is left to the context.
                    ctx.Evaluator(expr);
                }
            }
            return null;
        }
        else
        {
            // Evaluate the otherwise expression if any
            return Otherwise?.Evaluate(ctx);
        }
    }
}
