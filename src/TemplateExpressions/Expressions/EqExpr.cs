/*
 * Compares both operands' results with object.Equals, so the string "true" and the bool true are
 * not equal, while two nulls are.
 */
using MarkupGenerator.Core.TemplateExpressions.Base;

namespace MarkupGenerator.Core.TemplateExpressions.Expressions;

/// <summary>
/// Equal binary operator.
/// </summary>
/// <remarks>
/// (eq OperandLeft OperandRight)
/// </remarks>
internal class EqExpr : BooleanExpression
{
    public EqExpr(ITemplateExpression left, ITemplateExpression right)
        : base(left, right)
    {
    }

    public override bool EvaluateBoolean(IGenerationContext ctx)
    {
        return Equals(
            Operands[0].Evaluate(ctx),
            Operands[1].Evaluate(ctx));
    }
}
