/*
 * Describes a template's generation settings: the dimensions whose values are combined, dictionary
 * paths, the output path, include and exclude rules, and dictionary brackets. ApplyBaseConfig
 * fills unset values from an inherited config. Validate normalises the dimensions and checks that
 * dictionary paths and rules refer only to defined dimensions and values. MdGenerator calls it
 * after the default output path is set and before it enumerates combinations.
 */
using System.Text.RegularExpressions;
using MarkupGenerator.Core.Generators;

namespace MarkupGenerator.Core;

internal class TemplateConfig
{
    private const string DefaultHugoFileName = "_index.md";

    public string? Inherits { get; set; }
    public bool KeepExistingFiles { get; set; }
    public Dimension[]? Dimensions { get; set; }
    public string[]? Dictionaries { get; set; }
    public string? OutputPath { get; set; }
    /// <summary>
    /// With no OutputPath the file is "_index.md" at the content root. A path ending in ".md" in
    /// any case is used as given; any other path is treated as a folder, so "en/linux" gives
    /// "en/linux/_index.md" with the platform separator.
    /// </summary>
    public string HugoOutputPath {
        get {
            if (string.IsNullOrEmpty(OutputPath)) {
                return DefaultHugoFileName;
            }
            return Path.GetExtension(OutputPath).ToLower() == ".md" ? OutputPath : Path.Combine(OutputPath, DefaultHugoFileName);
        }
    }
    public GenRules? GenerationRules { get; set; }
    public BracketTypes? DictBrackets { get; set; }

    public void ApplyBaseConfig(TemplateConfig baseConfig)
    {
        if (Dictionaries is null)
        {
            Dictionaries = baseConfig.Dictionaries;
        }
        else if (baseConfig.Dictionaries is not null)
        {
            // This config's own dictionaries come before the base ones in the combined list.
            Dictionaries = Dictionaries.Concat(baseConfig.Dictionaries).ToArray();
        }

        OutputPath ??= baseConfig.OutputPath;

        if (Dimensions is null)
        {
            Dimensions = baseConfig.Dimensions;
        }
        else if (baseConfig.Dimensions is not null)
        {
            // Base dimensions whose alias is redefined here are dropped, and the remaining ones go
            // ahead of this config's own. For example, base [lang, os] with own [os] gives [lang,
            // own os].
            Dimensions = baseConfig.Dimensions
                .Where(d => Dimensions.All(d2 => d2.Alias != d.Alias))
                .Concat(Dimensions)
                .ToArray();
        }

        GenerationRules ??= baseConfig.GenerationRules;
        DictBrackets ??= baseConfig.DictBrackets;
    }

    public void Validate()
    {
        if (Dimensions is not null)
        {
            foreach (var dimension in Dimensions)
            {
                dimension.Validate();
                // Duplicate values within a dimension are removed before the value sets are built.
                dimension.Values = dimension.Values.Distinct().ToArray();
            }

            // When an alias repeats, the last dimension with that alias is kept, so two "os"
            // entries keep the second.
            Dimensions = Dimensions.GroupBy(d => d.Alias).Select(g => g.Last()).ToArray();

            var dimDict = Dimensions.ToDictionary(d => d.Alias, d => new HashSet<string>(d.Values));

            if (Dictionaries is not null)
            {
                // Every generator argument used in a dictionary path must match a dimension alias.
                var undefinedArgs = Dictionaries.SelectMany(d => d.ExtractGeneratorArgs()).Distinct().Where(d => !dimDict.ContainsKey(d)).ToArray();
                if (undefinedArgs.Any())
                {
                    throw new Exception($"The following arguments is not supported in the Dictionary expressions: {string.Join(", ", undefinedArgs)}");
                }
            }

            if (GenerationRules is not null)
            {
                if (GenerationRules.Include is not null)
                {
                    foreach (var rule in GenerationRules.Include)
                    {
                        ValidateConstraintExpr("include", rule, dimDict);
                    }
                }

                if (GenerationRules.Exclude is not null)
                {
                    foreach (var rule in GenerationRules.Exclude)
                    {
                        ValidateConstraintExpr("exclude", rule, dimDict);
                    }
                }
            }
        }
        else
        {
            if (Dictionaries is not null)
            {
                // With no dimensions, every generator argument is undefined, so any argument in a
                // dictionary path fails validation.
                var undefinedArgs = Dictionaries.SelectMany(d => d.ExtractGeneratorArgs()).Distinct().ToArray();
                if (undefinedArgs.Any())
                {
                    throw new Exception($"The following arguments is not supported in the Dictionary expressions: {string.Join(", ", undefinedArgs)}");
                }
            }
        }
    }

    private void ValidateConstraintExpr(string exprType, string expression, Dictionary<string, HashSet<string>> dimensionValues)
    {
        if (string.IsNullOrWhiteSpace(expression))
        {
            throw new Exception($"Empty lines is not allowed in the {exprType} expression.");
        }

        // An expression is a '+'-joined list of terms of the form key[v1, v2]. For example,
        // "lang[en, de] + os[linux]" checks en and de against lang and linux against os.
        var subExpressions = expression.Split('+');
        // The pattern is non-greedy so each bracket pair matches on its own; a term with more than
        // one pair is rejected below.
        var valueRegex = new Regex(@"\[.+?\]");

        foreach (var subExpr in subExpressions)
        {
            var valueMatches = valueRegex.Matches(subExpr);

            if (valueMatches.Count == 0)
            {
                throw new Exception($"Constraint values is not set in the {exprType} expression (\"{expression}\").");
            }

            if (valueMatches.Count > 1)
            {
                throw new Exception($"Incorrect format of the {exprType} expression (\"{expression}\").");
            }

            var valueMatch = valueMatches[0];
            // The dimension key is the trimmed text before the bracket; text after the closing
            // bracket is not checked.
            var key = subExpr[..valueMatch.Index].Trim();

            if (!dimensionValues.ContainsKey(key))
            {
                throw new Exception($"Unknown dimension in the {exprType} expression: {key} (\"{expression}\").");
            }

            // Strips the brackets and trims each comma-separated value before looking it up in the
            // dimension's value set.
            var values = valueMatch.Value[1..^1].Split(',').Select(v => v.Trim());
            var undefinedValues = values.Where(v => !dimensionValues[key].Contains(v)).ToArray();

            if (undefinedValues.Any())
            {
                throw new Exception($"The following values are not defined in the \"{key}\" dimension: {string.Join(", ", undefinedValues)} (\"{expression}\").");
            }
        }
    }

    public class Dimension
    {
        public string? Alias { get; set; }
        public string[] Values { get; set; } = null!;

        public void Validate()
        {
            if (string.IsNullOrWhiteSpace(Alias))
            {
                throw new Exception("Empty alias is not allowed in dimension.");
            }

            // A dimension needs at least one value, and none of its values may be blank.
            if (Values is null || !Values.Any() || Values.Any(string.IsNullOrWhiteSpace))
            {
                throw new Exception("Empty values are not allowed in dimension.");
            }
        }
    }

    public class GenRules
    {
        public string[]? Exclude { get; set; }
        public string[]? Include { get; set; }
    }
}
