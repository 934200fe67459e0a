using MarkupGenerator.Core.TemplateExpressions.Base;

namespace MarkupGenerator.Core.TemplateExpressions.Expressions;

/// <summary>
/// Not equal binary operator.
/// </summary>
/// <remarks>
/// (ne OperandLeft OperandRight)
/// </remarks>
internal class NeqExpr : EqExpr
{
    public NeqExpr(ITemplateExpression left, ITemplateExpression right)
        : base(left, right)
    {
    }

    /// <summary>
    /// The exact negation of EqExpr, so it shares the same object.Equals type rules.
    /// </summary>
    public override bool EvaluateBoolean(IGenerationContext ctx)
    {
        return !base.EvaluateBoolean(ctx);
    }
}
