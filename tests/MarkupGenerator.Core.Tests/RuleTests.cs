/*
 * Checks single rules through full generation. AssertFails builds a site whose t.md must fail and
 * matches the logged error text; the other cases compare page output for newline trimming and word
 * splitting.
 */
using Xunit;

namespace MarkupGenerator.Core.Tests;

/// <summary>
/// The rules and error paths the jobs rest on, related cases grouped.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// Opens a config block with lang [en, de] and leaves it unclosed, so each case appends its own
    /// keys and the closing %&gt;.
    /// </summary>
    private const string Dims = "<% config\ndimensions:\n  - alias: lang\n    values: [en, de]\n";

    /// <summary>
    /// Generates a site whose template t.md fails: the error names the template and the cause, and
    /// no page is written.
    /// </summary>
    private static void AssertFails(string expectedMessage, string template, params (string Path, string Text)[] files)
    {
        // Extra files are written into the same site after t.md; With changes the site in place.
        using var site = new TestSite().With("t.md", template);
        foreach (var (path, text) in files) site.With(path, text);

        site.Generate();

        var error = Assert.Single(site.Errors);
        Assert.Contains(Path.Combine(site.Src, "t.md"), error);
        Assert.Contains(expectedMessage, error);
        Assert.Empty(site.Pages());
    }

    [Fact]
    public void NestingErrorsAndNewlineTrimming()
    {
        AssertFails("Incorrect nesting level of conditions [line 1]", "a\n<% end %>\n");
        // An if that is never closed.
        AssertFails("too many \"if\" expressions", "<% if (isset \"a\") %>\nopen\n");

        // The set line vanishes with its newline, while tags sharing a line with text leave that
        // text: "b x" and "c 1".
        using var site = new TestSite()
            .With("t.md", "a\n<% set \"x\" \"1\" %>\nb <% if (isset \"x\") %>x<% end %>\nc <% get \"x\" %>\nd\n")
            .Generate();
        Assert.Equal("a\nb x\nc 1\nd\n", site.Page("_index.md"));
    }

    [Fact]
    public void ExpressionErrors()
    {
        // Arity, unknown names, operand types, top-level-only tags, the literal required by
        // configRef, and unbalanced parentheses each fail with their own message.
        AssertFails("Incorrect number of arguments for the \"lower\" expression. Expected 1, but was 2", "<% lower \"a\" \"b\" %>");
        AssertFails("Incorrect number of arguments for the \"and\" expression", "<% if (and (isset \"a\")) %>x<% end %>");
        AssertFails("The \"foo\" is not supported", "<% foo \"a\" %>");
        AssertFails("Only boolean operand is allowed for the \"if\" expression", "<% if \"text\" %>x<% end %>");
        AssertFails("Only string operand is allowed for the \"upper\" expression", "<% upper (eq \"a\" \"b\") %>");
        AssertFails("Only operands with the same types are allowed in the \"eq\" expression", "<% if (eq \"a\" (isset \"b\")) %>x<% end %>");
        AssertFails("The \"include\" is allowed on top level only", "<% concat (include \"_p.md\") \"a\" %>");
        AssertFails("The \"if\" is allowed on top level only", "<% not (if (isset \"a\")) %>");
        AssertFails("Only const string operand is allowed for the \"configRef\" expression", "<% configRef (lower \"A.yaml\") %>");
        AssertFails("Too many '(' characters", "<% lower (upper \"a\" %>");
    }

    [Fact]
    public void ConfigErrors()
    {
        // A whitespace-only referenced config counts as empty.
        AssertFails("Empty configuration is not allowed", "<% configRef \"empty.yaml\" %>", ("empty.yaml", " \n"));
        AssertFails("Empty alias is not allowed", "<% config\ndimensions:\n  - alias: \"\"\n    values: [a]\n%>");
        AssertFails("Empty values are not allowed", "<% config\ndimensions:\n  - alias: a\n    values: []\n%>");
        // A dictionary path may only use the template's dimension aliases: os is not one of lang,
        // en and de, and without dimensions even lang is rejected.
        AssertFails("arguments is not supported in the Dictionary expressions: os", Dims + "dictionaries: [\"d.{os}.json\"]\n%>");
        AssertFails("arguments is not supported in the Dictionary expressions: lang", "<% config\ndictionaries: [\"d.{lang}.json\"]\n%>");
        // Each rule is checked against the dimensions: unknown alias, unknown value (fr), missing
        // [..], repeated brackets and an empty rule.
        AssertFails("Unknown dimension in the include expression: os", Dims + "generationRules:\n  include: [\"os[linux]\"]\n%>");
        AssertFails("values are not defined in the \"lang\" dimension: fr", Dims + "generationRules:\n  exclude: [\"lang[en, fr]\"]\n%>");
        AssertFails("Constraint values is not set in the exclude expression", Dims + "generationRules:\n  exclude: [\"lang\"]\n%>");
        AssertFails("Incorrect format of the include expression", Dims + "generationRules:\n  include: [\"lang[en][de]\"]\n%>");
        AssertFails("Empty lines is not allowed in the include expression", Dims + "generationRules:\n  include: [\"\"]\n%>");
        // a.yaml and b.yaml inherit each other, and _a.md and _b.md include each other; each cycle
        // is reported instead of followed.
        AssertFails("Loop detected while parsing configs", "<% config\ninherits: a.yaml\n%>", ("a.yaml", "inherits: b.yaml\n"), ("b.yaml", "inherits: a.yaml\n"));
        AssertFails("Loop detected while including templates", "<% include \"_a.md\" %>", ("_a.md", "<% include \"_b.md\" %>"), ("_b.md", "<% include \"_a.md\" %>"));
        AssertFails("Unsupported dictionary file format: TXT", "<% config\ndictionaries: [d.txt]\n%>", ("d.txt", "k=v"));
    }

    [Fact]
    public void WordSplittingRules()
    {
        // Expected: "ABC" becomes "abc" but "HTTPServer" becomes "h_t_t_p_server", dashcase trims
        // spaces and merges "--" and "_" into one dash, camelcase "a b c" gives "Abc", and
        // capitalize keeps "World" as written.
        using var site = new TestSite()
            .With("t.md", "<% snakecase \"ABC\" %>|<% camelcase \"a b c\" %>|<% dashcase \" ab--cd_ \" %>|<% snakecase \"HTTPServer\" %>|<% capitalize \"hello World\" %>\n")
            .Generate();

        Assert.Equal("abc|Abc|ab-cd|h_t_t_p_server|Hello World\n", site.Page("_index.md"));
    }
}
