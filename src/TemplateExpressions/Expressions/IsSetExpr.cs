using MarkupGenerator.Core.TemplateExpressions.Base;

namespace MarkupGenerator.Core.TemplateExpressions.Expressions;

/// <summary>
/// Checks if the parameter with the specified name is set.
/// </summary>
/// <remarks>
/// (isset ParamName)
/// </remarks>
internal class IsSetExpr : BooleanExpression
{
    public IsSetExpr(ITemplateExpression operand)
        : base(operand)
    {
    }

    public override bool EvaluateBoolean(IGenerationContext ctx)
    {
        string? paramName = Operands[0].EvaluateString(ctx);
        // A parameter stored with a null value counts as not set. The name is assumed to be
        // non-null.
        return ctx.Params.ContainsKey(paramName!) && ctx.Params[paramName!] is not null;
    }
}
