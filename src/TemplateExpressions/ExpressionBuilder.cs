/*
 * Turns a parsed template part into an expression tree: text blocks become text expressions, and
 * every other part is parsed, with conditional parts recursing into their children.
 */
using MarkupGenerator.Core.Parsers;
using static MarkupGenerator.Core.Parsers.TemplateParser;
using MarkupGenerator.Core.TemplateExpressions.Base;
using MarkupGenerator.Core.TemplateExpressions.Expressions;

namespace MarkupGenerator.Core.TemplateExpressions;

internal static class ExpressionBuilder
{
    public static ITemplateExpression ToExpression(this TemplatePart templatePart)
    {
        switch (templatePart.Type)
        {
            case PartTypes.TextBlock:
                return new TextBlockExpr(templatePart.Content);

            default:
                var parts = ExpressionParser.Parse(templatePart.Content);
                var expr = ExpressionFactory.Create(parts);

                // For a ConditionalPart the factory must have produced a MaybeExpr, otherwise the
                // cast below throws.
                if (templatePart is ConditionalPart conPart)
                {
                    var expressions = conPart.Parts.Select(ToExpression).ToArray();

                    var maybeExpr = (MaybeExpr)expr;
                    maybeExpr.Expressions = expressions;
                    // Next is converted the same way and becomes Otherwise, so a chain of parts
                    // yields nested expressions; a null Next leaves Otherwise null.
                    maybeExpr.Otherwise = conPart.Next?.ToExpression();
                }

                return expr;
        }
    }
}
