/*
 * Holds the per-output state that template evaluation uses: the config, the active resource
 * dictionary, the dimension parameters, a stack of template file paths and an evaluator callback.
 * LoadDict lets evaluation merge one more dictionary into the active one through the loader that
 * was supplied.
 */
using System;
using System.Collections.Generic;
using MarkupGenerator.Core.ResourceManagers;
using MarkupGenerator.Core.TemplateExpressions.Base;

namespace MarkupGenerator.Core;

internal interface IGenerationContext
{
    TemplateConfig Config { get; }
    IResourceDictionary Dict { get; }
    IDictionary<string, object> Params { get; }
    Stack<string> TemplateFiles { get; }
    Action<ITemplateExpression>? Evaluator { get; set; }
    Func<string, IResourceDictionary>? DictLoader { get; }

    bool LoadDict(string dictFilePath);
}

internal class GenerationContext : IGenerationContext
{
    public TemplateConfig Config { get; set; } = null!;
    public IResourceDictionary Dict { get; set; } = null!;
    public IDictionary<string, object> Params { get; init; } = null!;
    public Stack<string> TemplateFiles { get; init; } = null!;
    public Action<ITemplateExpression>? Evaluator { get; set; }
    public Func<string, IResourceDictionary>? DictLoader { get; init; }

    /// <summary>
    /// Returns false and leaves Dict as it is when no loader was supplied or the loader returns an
    /// EmptyDictionary. Otherwise Dict is replaced by the combination of the two, with the new
    /// dictionary passed first.
    /// </summary>
    public bool LoadDict(string dictFilePath)
    {
        if (DictLoader is null) return false;

        var additionalDict = DictLoader(dictFilePath);

        if (additionalDict is EmptyDictionary) return false;

        Dict = ResourceDictionary.Combine(additionalDict, Dict);

        return true;
    }
}
