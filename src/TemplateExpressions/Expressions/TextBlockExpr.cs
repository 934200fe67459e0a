/*
 * Leaf node holding literal text. It has no operands, ignores the context and returns the same
 * string on every evaluation, and reading it as a boolean throws.
 */
using MarkupGenerator.Core.TemplateExpressions.Base;
using System;

namespace MarkupGenerator.Core.TemplateExpressions.Expressions;

/// <summary>
/// Represents a syntax node containing just text.
/// </summary>
internal class TextBlockExpr : StringExpression
{
    private readonly string _value;

    public TextBlockExpr(string value)
        : base(Array.Empty<ITemplateExpression>())
    {
        _value = value;
    }

    public override string? EvaluateString(IGenerationContext ctx)
    {
        return _value;
    }
}
