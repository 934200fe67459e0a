using MarkupGenerator.Core.TemplateExpressions.Base;

namespace MarkupGenerator.Core.TemplateExpressions.Expressions;

/// <summary>
/// Loads and merges a specific dictionary taking into account current resource dictionary.
/// </summary>
/// <remarks>
/// (loaddict DictionaryRelativeFilePath)
/// </remarks>
internal class LoadDictExpr : BooleanExpression
{
    public LoadDictExpr(ITemplateExpression operand)
        : base(operand)
    {
    }

    /// <summary>
    /// Returns false without touching the dictionary when the path is null, empty or whitespace.
    /// Otherwise the path is resolved against "__CURRENT_DIR__" and made absolute before loading,
    /// and the result of the load is returned.
    /// </summary>
    public override bool EvaluateBoolean(IGenerationContext ctx)
    {
        // Get dictionary file path
        string? dictionaryFilePath = Operands[0].EvaluateString(ctx);

        // Check the file path
        if (string.IsNullOrWhiteSpace(dictionaryFilePath))
            return false;

        // Get current dir
        string currentDir = ctx.Params["__CURRENT_DIR__"].ToString()!;

        // Get absolute path
        string fullPath = Path.GetFullPath(Path.Combine(currentDir, dictionaryFilePath));

        // Load into current dictionary
        return ctx.LoadDict(fullPath);
    }
}
