using MarkupGenerator.Core.TemplateExpressions.Base;
using System;
using System.Globalization;

namespace MarkupGenerator.Core.TemplateExpressions.Expressions;

/// <summary>
/// Returns a string converted to lower case.
/// </summary>
/// <remarks>
/// (lower StringValue)
/// </remarks>
internal class ToLowerExpr : StringExpression
{
    public ToLowerExpr(ITemplateExpression operand) : base(operand)
    {
    }

    public override string? EvaluateString(IGenerationContext ctx)
    {
        // Invariant culture keeps the casing independent of the machine locale. A null operand
        // result stays null.
        return Operands[0].EvaluateString(ctx)?.ToLower(CultureInfo.InvariantCulture);
    }
}
