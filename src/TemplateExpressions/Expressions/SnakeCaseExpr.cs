/*
 * Returns the operand's string converted by the ToSnakeCase extension.
 */
using MarkupGenerator.Core.TemplateExpressions.Base;

namespace MarkupGenerator.Core.TemplateExpressions.Expressions;

internal class SnakeCaseExpr : StringExpression
{
    public SnakeCaseExpr(ITemplateExpression operand)
        : base(operand)
    {
    }

    public override string? EvaluateString(IGenerationContext ctx)
    {
        return Operands[0].EvaluateString(ctx).ToSnakeCase();
    }
}
