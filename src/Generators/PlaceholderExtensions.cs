/*
 * Placeholder handling for strings: ApplyContextValues replaces each placeholder whose name is a
 * context parameter, ApplyGeneratorValues does the same with a combination's dimension values,
 * and ExtractGeneratorArgs lists the names inside {...} placeholders. Unknown placeholders stay.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;

namespace MarkupGenerator.Core.Generators
{
  internal static class PlaceholderExtensions
  {
    [return: NotNullIfNotNull(nameof(value))]
    public static string? ApplyContextValues(this string? value, IGenerationContext ctx, Tuple<string, string> brackets) =>
      Apply(value, brackets, name => ctx.Params.TryGetValue(name, out object? param) ? param?.ToString() ?? string.Empty : null);

    public static string ApplyGeneratorValues(this string value, ISet<DimensionValue> combination) =>
      Apply(value, Brackets.CurlyBrackets, name => combination.FirstOrDefault(dv => dv.Key == name)?.Value)!;

    public static IEnumerable<string> ExtractGeneratorArgs(this string value) =>
      Regex.Matches(value, @"\{([^{}]+)\}").Select(match => match.Groups[1].Value);

    private static string? Apply(string? value, Tuple<string, string> brackets, Func<string, string?> lookup) =>
      value is null
        ? null
        : Regex.Replace(value, Regex.Escape(brackets.Item1) + "([^{}]+)" + Regex.Escape(brackets.Item2),
          match => lookup(match.Groups[1].Value) ?? match.Value);
  }
}
