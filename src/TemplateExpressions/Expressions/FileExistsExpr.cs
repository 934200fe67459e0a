using MarkupGenerator.Core.TemplateExpressions.Base;

namespace MarkupGenerator.Core.TemplateExpressions.Expressions;

/// <summary>
/// Returns true if a specified file exists relative current directory.
/// </summary>
/// <remarks>
/// (fileexists RelativeFilePath)
/// </remarks>
internal class FileExistsExpr : BooleanExpression
{
    public FileExistsExpr(ITemplateExpression operand)
        : base(operand)
    {
    }

    public override bool EvaluateBoolean(IGenerationContext ctx)
    {
        // A null path becomes empty, so the check then falls on the current directory path itself.
        string filePath = Operands[0].EvaluateString(ctx) ?? string.Empty;
        // Requires "__CURRENT_DIR__" to be set in the parameters; the indexer does not fall back
        // when it is missing.
        string currentDir = ctx.Params["__CURRENT_DIR__"].ToString()!;
        string fullPath = Path.Combine(currentDir, filePath);
        return File.Exists(fullPath);
    }
}
