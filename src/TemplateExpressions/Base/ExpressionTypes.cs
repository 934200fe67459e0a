/*
 * The result kinds a template expression declares through Type.
 */
namespace MarkupGenerator.Core.TemplateExpressions.Base;

internal enum ExpressionTypes
{
    Boolean,
    String,
    Any
}
