using MarkupGenerator.Core.TemplateExpressions.Base;

namespace MarkupGenerator.Core.TemplateExpressions.Expressions;

/// <summary>
/// Include nested template file.
/// </summary>
/// <remarks>
/// (include RelativeFilePath)
/// </remarks>
internal class IncludeExpr : StringExpression
{
    public IncludeExpr(ITemplateExpression operand)
        : base(operand)
    {
    }

    /// <summary>
    /// Only the operand's string is returned here; the nested file is not read by this method.
    /// </summary>
    public override string? EvaluateString(IGenerationContext ctx)
    {
        return Operands[0].EvaluateString(ctx);
    }
}
