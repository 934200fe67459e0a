/*
 * Turns a template string into a tree of parts in three passes, run in order by Parse. First a
 * regex splits the text into literal text blocks and expression parts, with the delimiters removed
 * and a zero-based line number kept. Then if/elif/else/end expressions are folded into
 * ConditionalPart chains, each holding its own body. Finally, line breaks that directly follow
 * special expressions are trimmed, recursing into every branch body. The nesting pass runs as soon
 * as Parse is called, so nesting errors are thrown there, while the trimming pass is a lazy
 * iterator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace MarkupGenerator.Core.Parsers
{
  internal class TemplateParser
  {
    public enum PartTypes
    {
      TextBlock,
      Expression
    }

    public class TemplatePart
    {
      public PartTypes Type { get; init; }
      public string Content { get; init; }
      public int Line { get; init; }
    }

    /// <summary>
    /// One branch of a condition chain. Content is that branch's expression text, Parts is its body
    /// up to the next branch keyword, and Next is the following elif/else branch, or null on the
    /// last one.
    /// </summary>
    public class ConditionalPart : TemplatePart
    {
      public ConditionalPart(TemplatePart part)
      {
        this.Type = part.Type;
        this.Content = part.Content;
        this.Line = part.Line;
      }

      public TemplatePart[] Parts { get; set; }
      public ConditionalPart Next { get; set; }
    }

    #region Internal Types

    private enum RenderExprTypes
    {
      If,
      ElIf,
      Else,
      End,
      Other
    }

    #endregion

    private const string ExprPrefix = "<%";
    private const string ExprSuffix = "%>";

    /// <summary>
    /// These are matched as prefixes of the trimmed expression, not as whole words.
    /// </summary>
    private static readonly ICollection<string> SpecialExpressions = new[]
    {
      "if", "elif", "else", "end", "config", "include", "set", "loaddict"
    };

    private readonly Regex _exprRegex;

    public TemplateParser()
    {
      // (?s) lets an expression span lines, and the lazy match stops at the first closing
      // delimiter. At least one character is required, so an empty pair of delimiters stays plain
      // text.
      _exprRegex = new(@"(?s)<%.+?%>");
    }

    public IEnumerable<TemplatePart> Parse(string template)
    {
      IEnumerable<TemplatePart> parts = SplitToParts(template);
      parts = ProcessRenderExpressions(parts);
      parts = RemoveExtraNewlineSymbols(parts);

      return parts;
    }

    private IEnumerable<TemplatePart> SplitToParts(string template)
    {
      if (String.IsNullOrEmpty(template))
      {
        yield break;
      }

      // Counts Environment.NewLine occurrences up to and including charIndex. With "\n" as the
      // newline, "a\nb<%x%>" gives contentStart 5, and "a\nb<%x" splits into 2 pieces, so the line
      // is 1.
      bool GetLines(int charIndex, out int line)
      {
        if (charIndex >= template.Length)
        {
          line = -1;
          return false;
        }

        line = template.Substring(0, charIndex + 1).Split(Environment.NewLine).Length - 1;
        return true;
      }

      MatchCollection expressionMatches = _exprRegex.Matches(template);

      int start = 0;
      int currentLine = 0;
      int prefixLength = ExprPrefix.Length;
      int suffixLength = ExprSuffix.Length;

      foreach (Match match in expressionMatches)
      {
        if (match.Index > start)
        {
          yield return new TemplatePart
          {
            Type = PartTypes.TextBlock,
            Content = template.Substring(start, match.Index - start),
            Line = currentLine
          };
        }

        int contentStart = match.Index + prefixLength;

        GetLines(contentStart, out int contentLine);

        // The match length minus both delimiter lengths leaves only the inner text.
        string content = template.Substring(contentStart, match.Length - prefixLength - suffixLength);

        yield return new TemplatePart
        {
          Type = PartTypes.Expression,
          Content = content,
          Line = contentLine
        };

        start = match.Index + match.Length;
        // When the match ends the template, this yields -1, but no trailing text block follows to
        // use it.
        GetLines(start, out currentLine);
      }

      if (template.Length > start)
      {
        yield return new TemplatePart
        {
          Type = PartTypes.TextBlock,
          Content = template.Substring(start),
          Line = currentLine
        };
      }
    }

    /// <summary>
    /// Keeps a stack of lists whose bottom list is the top-level result. For example, "A&lt;%if
    /// x%&gt;B&lt;%else%&gt;C&lt;%end%&gt;D" becomes [A, if-branch(Parts [B], Next
    /// else-branch(Parts [C])), D].
    /// </summary>
    private IEnumerable<TemplatePart> ProcessRenderExpressions(IEnumerable<TemplatePart> parts)
    {
      var s = new Stack<List<TemplatePart>>();
      s.Push(new List<TemplatePart>());

      void AppendPart(TemplatePart part)
      {
        s.Peek().Add(part);
      }

      // After the body list is popped, the last item of the enclosing list is the ConditionalPart
      // that opened it, because everything appended since went into the inner list. The cast
      // relies on this.
      ConditionalPart GetTop()
      {
        ConditionalPart top = (ConditionalPart)s.Peek().Last();

        while (top.Next != null)
        {
          top = top.Next;
        }

        return top;
      }

      foreach (TemplatePart part in parts)
      {
        if (part.Type != PartTypes.Expression)
        {
          AppendPart(part);
          continue;
        }

        RenderExprTypes exprType = GetExpressionType(part.Content);

        if (exprType == RenderExprTypes.Other)
        {
          AppendPart(part);
          continue;
        }

        switch (exprType)
        {
          case RenderExprTypes.If:
            AppendPart(new ConditionalPart(part));
            s.Push(new List<TemplatePart>());
            break;

          case RenderExprTypes.ElIf:
          case RenderExprTypes.Else:
          case RenderExprTypes.End:
            // A count of 1 means only the top-level list is left, so the closing keyword has no
            // open if.
            if (s.Count <= 1) throw new Exception($"Incorrect nesting level of conditions [line {part.Line}]");

            List<TemplatePart> innerParts = s.Pop();

            ConditionalPart innerConditionTop = GetTop();
            innerConditionTop.Parts = innerParts.ToArray();

            // End only closes the chain. Elif and else start a new branch with its own body list.
            if (exprType != RenderExprTypes.End)
            {
              innerConditionTop.Next = new ConditionalPart(part);
              s.Push(new List<TemplatePart>());
            }

            break;
        }
      }

      if (s.Count != 1)
      {
        throw new Exception("Incorrect nesting level of conditions (too many \"if\" expressions)");
      }

      return s.Pop();
    }

    /// <summary>
    /// topLevel is false for branch bodies, which enables the first-text-block rule.
    /// </summary>
    private IEnumerable<TemplatePart> RemoveExtraNewlineSymbols(IEnumerable<TemplatePart> parts, bool topLevel = true)
    {
      TemplatePart prevPart = null;
      TemplatePart prevPrevPart = null;

      // Text after a special expression loses its leading newline only when the part before that
      // expression ended with a newline or nothing came before it. In effect, an expression
      // standing on its own line does not leave an empty line.
      bool ShouldBeRemoved(TemplatePart part)
      {
        if (part.Type != PartTypes.TextBlock) return false;

        // If text block after special expression (if, elif, else, end, config, etc.) starts with newline char,
        // we have to remove it. It's necessary for proper templates processing.
        if (prevPart != null &&
            prevPart.Type == PartTypes.Expression &&
            IsSpecialExpression(prevPart.Content))
        {
          return IsTextBlockEndsWithNewline(prevPrevPart);
        }

        // Special case for the very first text block inside a nested block of the expressions tree
        if (part.Type == PartTypes.TextBlock &&
            !topLevel &&
            prevPart == null &&
            prevPrevPart == null)
        {
          return true;
        }

        return false;
      }

      foreach (TemplatePart part in parts)
      {
        // Branch bodies are rewritten in place before the chain itself is yielded. The chain is an
        // Expression part, so it is never trimmed.
        if (part is ConditionalPart cPart)
        {
          while (cPart != null)
          {
            cPart.Parts = RemoveExtraNewlineSymbols(cPart.Parts, false).ToArray();

            cPart = cPart.Next;
          }
        }

        if (ShouldBeRemoved(part))
        {
          // A block that is empty or exactly one newline is dropped entirely. Otherwise only one
          // leading newline is cut.
          if (!String.IsNullOrEmpty(part.Content) && part.Content != Environment.NewLine)
          {
            if (part.Content.StartsWith(Environment.NewLine))
            {
              yield return new TemplatePart()
              {
                Type = part.Type,
                Content = part.Content.Substring(Environment.NewLine.Length),
                Line = part.Line
              };
            }
            else
            {
              yield return part;
            }
          }
        }
        else
        {
          yield return part;
        }

        // These track the original parts, even when a trimmed copy was yielded or the part was
        // dropped.
        prevPrevPart = prevPart;
        prevPart = part;
      }
    }

    /// <summary>
    /// Leading whitespace and '(' are ignored, and matching is by prefix, so any text starting with
    /// one of these words gets that type.
    /// </summary>
    private RenderExprTypes GetExpressionType(string expression)
    {
      expression = expression.TrimStart('\r', '\n', '\t', ' ', '(');

      if (expression.StartsWith("if")) return RenderExprTypes.If;
      if (expression.StartsWith("elif")) return RenderExprTypes.ElIf;
      if (expression.StartsWith("else")) return RenderExprTypes.Else;
      if (expression.StartsWith("end")) return RenderExprTypes.End;

      return RenderExprTypes.Other;
    }

    private bool IsSpecialExpression(string expression)
    {
      expression = expression.TrimStart('\r', '\n', '\t', ' ', '(');

      return SpecialExpressions.Any(expression.StartsWith);
    }

    /// <summary>
    /// A null part means the list start and counts as a line start. An expression part does not.
    /// </summary>
    internal static bool IsTextBlockEndsWithNewline(TemplatePart part)
    {
      if (part == null) return true;

      if (part.Type != PartTypes.TextBlock) return false;

      return part.Content.EndsWith(Environment.NewLine);
    }
  }
}
