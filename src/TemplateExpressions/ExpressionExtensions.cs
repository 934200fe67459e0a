/*
 * Type checks for template expressions in which Any acts as a wildcard, so an Any expression
 * passes IsBoolean and IsString and matches any other expression.
 */
using System;
using MarkupGenerator.Core.TemplateExpressions.Base;

namespace MarkupGenerator.Core.TemplateExpressions;

internal static class ExpressionExtensions
{
    public static bool IsBoolean(this ITemplateExpression expr)
    {
        return expr.Type == ExpressionTypes.Boolean || expr.Type == ExpressionTypes.Any;
    }

    public static bool IsString(this ITemplateExpression expr)
    {
        return expr.Type == ExpressionTypes.String || expr.Type == ExpressionTypes.Any;
    }

    public static bool CompareTypes(this ITemplateExpression expr, ITemplateExpression other)
    {
        // Either side being Any is enough; otherwise the two types must be equal.
        if (expr.Type == ExpressionTypes.Any || other.Type == ExpressionTypes.Any) return true;

        return expr.Type == other.Type;
    }
}
