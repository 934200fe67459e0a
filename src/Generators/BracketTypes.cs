/*
 * The placeholder delimiters a config can name in dictBrackets; Brackets maps each to its pair.
 */
namespace MarkupGenerator.Core.Generators
{
  internal enum BracketTypes
  {
    DoubleCurlyBrackets,
    CurlyBrackets
  }
}
