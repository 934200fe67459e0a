using MarkupGenerator.Core.TemplateExpressions;
using System.Collections.Generic;
using System.Linq;

namespace MarkupGenerator.Core.Parsers;

/// <summary>
/// Converts a string expression into the <see cref="ExpressionParts"/> instance.
/// </summary>
internal static class ExpressionParser
{
    /// <summary>
    /// Splits on whitespace and parentheses into nested parts. Quoted text keeps its spaces and
    /// quote marks. Throws on unbalanced parentheses.
    /// </summary>
    public static ExpressionParts Parse(string rawExpression)
    {
        // Try to cover configuration options separately
        if (TryParseConfig(rawExpression, out var configOptions))
            return configOptions;

        // Init the stack. It contains the list of the string parts. The bottom of the stack is the result.
        var s = new Stack<List<ExpressionParts>>();
        s.Push(new List<ExpressionParts>());

        // Object containing the simple word characters to be mixed up into one string value.
        var word = new List<char>();

        // Flushes the pending characters as a single value into the innermost open list. Does
        // nothing when no characters are pending.
        void appendWord()
        {
            if (word.Any())
            {
                var wordItem = new ExpressionParts { Value = new string(word.ToArray()) };
                s.Peek().Add(wordItem);
                word.Clear();
            }
        }

        // Process string symbols
        bool isText = false;
        foreach (char symbol in rawExpression)
        {
            // Inside quotes, parentheses and whitespace are plain characters; the closing quote is
            // kept and ends the text.
            if (isText)
            {
                // Quoted text is never split
                word.Add(symbol);

                // End of the string value
                if (symbol == '"')
                    isText = false;
            }
            else
            {
                // Analyze the singe char
                switch (symbol)
                {
                    case '(':
                        // A word just before '(' ends here; then a new part of the expression
                        appendWord();
                        s.Push(new List<ExpressionParts>());
                        break;

                    case ')':
                        // Convert the word and push the result to the current expression
                        appendWord();
                        // The bottom list is the result and must never be popped here, so a ')'
                        // with no open '(' is reported at once.
                        if (s.Count < 2)
                            throw new Exception("Extra ')' character.");
                        var item = new ExpressionParts { SubParts = s.Pop() };
                        s.Peek().Add(item);
                        break;

                    case '\r':
                    case '\n':
                    case '\t':
                    case ' ':
                        // End of the word
                        appendWord();
                        break;

                    default:
                        // Word symbol
                        word.Add(symbol);
                        // The opening quote joins the word, so "a b" becomes one value that
                        // includes both quote marks.
                        if (symbol == '"') isText = true;
                        break;
                }
            }
        }

        // Check for unterminated '(' symbols
        if (s.Count != 1)
        {
            // Cannot happen, since a ')' never pops the bottom list.
            if (s.Count == 0)
            {
                throw new Exception("Too many ')' characters.");
            }
            else
            {
                throw new Exception("Too many '(' characters.");
            }
        }

        // Append the last word
        appendWord();

        var part = new ExpressionParts { SubParts = s.Pop() };
        Simplify(part);

        return part;
    }

    /// <summary>
    /// Collapses single-child lists, bottom up. Example: ((x)) becomes the value x.
    /// </summary>
    private static void Simplify(ExpressionParts part)
    {
        if (part.SubParts is not null)
        {
            foreach (var subPart in part.SubParts) Simplify(subPart);

            if (part.SubParts.Count == 1)
            {
                var subPart = part.SubParts[0];
                part.SubParts = subPart.SubParts;
                part.Value = subPart.Value;
            }
        }
    }

    /// <summary>
    /// Tries to parse config options.
    /// </summary>
    private static bool TryParseConfig(string rawExpression, out ExpressionParts? parts)
    {
        parts = null;
        if (string.IsNullOrWhiteSpace(rawExpression))
            return false;

        // Leading and trailing whitespace is trimmed first, so tokens[0] is the first word.
        rawExpression = rawExpression.Trim(new char[] { '\r', '\n', '\t', ' ' });

        string[] tokens = rawExpression.Split(new char[] { '\r', '\n', '\t', ' ' });
        if (tokens[0] == "config" && tokens.Length > 1)
        {
            // Compute config options part
            int position = tokens[0].Length + 1;
            int tokenIndex = 1;
            while (tokenIndex < tokens.Length && string.IsNullOrEmpty(tokens[tokenIndex]))
            {
                ++tokenIndex;
                ++position;
            }

            // Construct the parsed part
            parts = new ExpressionParts
            {
                SubParts = new[]
                {
                    new ExpressionParts { Value = tokens[0] },
                    new ExpressionParts { Value = rawExpression[position..] }
                }
            };
            return true;
        }

        return false;
    }
}
