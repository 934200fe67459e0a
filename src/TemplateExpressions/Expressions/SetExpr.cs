/*
 * Stores the second operand's evaluated value in the context parameters under the name that the
 * first operand yields, then returns true.
 */
using MarkupGenerator.Core.TemplateExpressions.Base;

namespace MarkupGenerator.Core.TemplateExpressions.Expressions;

/// <summary>
/// Set parameter value.
/// </summary>
/// <remarks>
/// (set Name Value)
/// </remarks>
internal class SetExpr : BooleanExpression
{
    public SetExpr(ITemplateExpression left, ITemplateExpression right)
        : base(left, right)
    {
    }

    public override bool EvaluateBoolean(IGenerationContext ctx)
    {
        string? name = Operands[0].EvaluateString(ctx);
        object? value = Operands[1].Evaluate(ctx);
        ctx.Params[name!] = value!;
        return true;
    }
}
