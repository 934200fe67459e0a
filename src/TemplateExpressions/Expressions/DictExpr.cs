/*
 * Looks up a dictionary string by the key from the first operand and returns the second operand's
 * value when the key can't be used.
 */
using MarkupGenerator.Core.Generators;
using MarkupGenerator.Core.TemplateExpressions.Base;

namespace MarkupGenerator.Core.TemplateExpressions.Expressions;

/// <summary>
/// Dictionary property access.
/// </summary>
/// <remarks>
/// (dict Key DefaultValue)
/// </remarks>
internal class DictExpr : StringExpression
{
    public DictExpr(
        ITemplateExpression keyOperand,
        ITemplateExpression? defaultValueOperand)
        : base(keyOperand, defaultValueOperand)
    {
    }

    public override string? EvaluateString(IGenerationContext ctx)
    {
        string? key = Operands[0].EvaluateString(ctx);
        // A null key and a key missing from the dictionary both fall back to the default. The
        // lookup below passes checkKey, so a missing key is also reported.
        if (key is null) return GetDefaultValue(ctx);

        // Search for the key
        if (!ctx.Dict.TryGetValue(key, out string? value, checkKey: true))
            return GetDefaultValue(ctx);

        // Context values in the found text are filled in using the configured bracket style, or
        // double curly brackets when none is set.
        return value.ApplyContextValues(
            ctx,
            Brackets.GetBrackets(ctx.Config.DictBrackets.GetValueOrDefault(BracketTypes.DoubleCurlyBrackets)));
    }

    private string? GetDefaultValue(IGenerationContext ctx) =>
        Operands[1]?.EvaluateString(ctx);
}
