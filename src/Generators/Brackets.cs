/*
 * Maps a BracketTypes value to its opening and closing delimiter pair, shared as static tuples.
 * Any other value throws NotSupportedException.
 */
using System;

namespace MarkupGenerator.Core.Generators
{
  internal static class Brackets
  {
    public static readonly Tuple<string, string> DoubleCurlyBrackets = new("{{", "}}");
    public static readonly Tuple<string, string> CurlyBrackets = new("{", "}");

    public static Tuple<string, string> GetBrackets(BracketTypes type) => type switch
    {
      BracketTypes.DoubleCurlyBrackets => DoubleCurlyBrackets,
      BracketTypes.CurlyBrackets => CurlyBrackets,
      _ => throw new NotSupportedException()
    };
  }
}
