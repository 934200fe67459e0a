/*
 * Lists the dimension combinations a template is rendered for: one value from each dimension, in
 * the dimensions' and values' order, or one empty combination without dimensions. Generation rules
 * such as "lang[en, de] + os[linux]" then keep the combinations that match an include rule (when
 * there is one) and drop those that match an exclude rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace MarkupGenerator.Core.Generators
{
  internal static class TemplateEnumerator
  {
    public static IEnumerable<ISet<DimensionValue>> Enumerate(TemplateConfig config)
    {
      IEnumerable<ISet<DimensionValue>> combinations = new[] { new HashSet<DimensionValue>() };

      if (config.Dimensions is null || config.Dimensions.Length == 0) return combinations;

      foreach (var dimension in config.Dimensions)
      {
        combinations = combinations
          .SelectMany(c => dimension.Values.Select(v => (ISet<DimensionValue>)new HashSet<DimensionValue>(c) { new(dimension.Alias!, v) }))
          .ToList();
      }

      var include = config.GenerationRules?.Include;
      var exclude = config.GenerationRules?.Exclude;

      return combinations
        .Where(c => include is null || include.Length == 0 || include.Any(rule => Matches(rule, c)))
        .Where(c => exclude is null || !exclude.Any(rule => Matches(rule, c)))
        .ToList();
    }

    /// <summary>
    /// Every '+' part "alias[v1, v2]" must hold the combination's value for that alias.
    /// </summary>
    private static bool Matches(string rule, ISet<DimensionValue> combination) =>
      rule.Split('+').All(part =>
      {
        var values = Regex.Match(part, @"\[(.+?)\]");
        var alias = part[..values.Index].Trim();
        return values.Groups[1].Value.Split(',').Select(v => v.Trim()).Any(v => combination.Contains(new DimensionValue(alias, v)));
      });
  }
}
