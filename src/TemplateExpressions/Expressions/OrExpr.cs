using MarkupGenerator.Core.TemplateExpressions.Base;
using System.Linq;

namespace MarkupGenerator.Core.TemplateExpressions.Expressions;

/// <summary>
/// "Or" logical operator.
/// </summary>
/// <remarks>
/// (or Operand1 Operand2 ...)
/// </remarks>
internal class OrExpr : BooleanExpression
{
    public OrExpr(ITemplateExpression[] operands)
        : base(operands)
    {
    }

    public override bool EvaluateBoolean(IGenerationContext ctx)
    {
        // Stops at the first true operand, so later operands are not evaluated. With no operands
        // the result is false.
        return Operands.Any(operand => operand.EvaluateBoolean(ctx));
    }
}
