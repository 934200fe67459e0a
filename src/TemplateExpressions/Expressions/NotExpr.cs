using MarkupGenerator.Core.TemplateExpressions.Base;

namespace MarkupGenerator.Core.TemplateExpressions.Expressions;

/// <summary>
/// "Not" logical operator.
/// </summary>
/// <remarks>
/// (not Operand)
/// </remarks>
internal class NotExpr : BooleanExpression
{
    public NotExpr(ITemplateExpression operand)
        : base(operand)
    {
    }

    /// <summary>
    /// The operand must support boolean evaluation, so a string expression here throws
    /// NotSupportedException.
    /// </summary>
    public override bool EvaluateBoolean(IGenerationContext ctx)
    {
        return !Operands[0].EvaluateBoolean(ctx);
    }
}
