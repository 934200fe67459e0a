using MarkupGenerator.Core.TemplateExpressions.Base;
using System;
using System.Globalization;

namespace MarkupGenerator.Core.TemplateExpressions.Expressions;

/// <summary>
/// Returns a string converted to upper case.
/// </summary>
/// <remarks>
/// (upper StringValue)
/// </remarks>
internal class ToUpperExpr : StringExpression
{
    public ToUpperExpr(ITemplateExpression operand) : base(operand)
    {
    }

    public override string? EvaluateString(IGenerationContext ctx)
    {
        // Invariant culture keeps the casing independent of the machine locale. A null operand
        // result stays null.
        return Operands[0].EvaluateString(ctx)?.ToUpper(CultureInfo.InvariantCulture);
    }
}
