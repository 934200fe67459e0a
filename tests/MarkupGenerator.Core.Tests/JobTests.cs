/*
 * Runs the library end to end, one feature per test: each test writes templates, configs and
 * dictionaries into a TestSite, calls Generate, then checks the sorted list of written pages,
 * chosen page texts and the caught error events. A template without config is written as
 * _index.md. A line holding only a tag leaves nothing in the page, not even its newline, so
 * expected texts have no blank lines for config, set, if or end tags.
 */
using MarkupGenerator.Core;
using Serilog;
using Xunit;

namespace MarkupGenerator.Core.Tests;

/// <summary>
/// One test per job of the library, each through <see cref="MdGenerator.Generate"/>.
/// </summary>
public class JobTests
{
    [Fact]
    public void GeneratesTreeFromEveryFolderAndSkipsPartials()
    {
        // index.md has no config and becomes _index.md, _part.md writes no page, and
        // sub/deeper/guide.md writes only to its outputPath, not under sub/deeper.
        using var site = new TestSite()
            .With("index.md", "root\n")
            .With("_part.md", "partial\n")
            .With("sub/deeper/guide.md", "<% config\noutputPath: guide/page.md\n%>\nguide\n")
            .Generate();

        // Pages come back in ordinal order: '_' (0x5F) sorts before 'g' (0x67).
        Assert.Equal(new[] { "_index.md", "guide/page.md" }, site.Pages());
        Assert.Equal("root\n", site.Page("_index.md"));
        Assert.Equal("guide\n", site.Page("guide/page.md"));

        // A source folder that does not exist must make Generate throw to the caller.
        var missing = Path.Combine(site.Src, "missing");
        Assert.ThrowsAny<Exception>(() => new MdGenerator(new LoggerConfiguration().CreateLogger()).Generate(missing, site.Content, false));
    }

    [Fact]
    public void ReadsConfigInlineByReferenceAndThroughInherits()
    {
        using var site = new TestSite()
            .With("ref.md", "<% configRef \"conf/ref.yaml\" %>\nref\n")
            .With("conf/ref.yaml", "outputPath: ref.md\n")
            .With("child.md", "<% config\ninherits: conf/base.yaml\ndictionaries: [own.json]\ndimensions:\n  - alias: lang\n    values: [de]\n%>\n<% dict \"k\" %> <% dict \"b\" %>\n")
            .With("own.json", "{ \"k\": \"own\" }")
            .With("conf/base.yaml", "inherits: root.yaml\ndictionaries: [base.json]\ndimensions:\n  - alias: lang\n    values: [en, fr]\n  - alias: os\n    values: [linux]\n")
            .With("conf/base.json", "{ \"k\": \"base\", \"b\": \"from base\" }")
            .With("conf/root.yaml", "outputPath: \"{os}/{lang}.md\"\n")
            .Generate();

        Assert.Equal(new[] { "linux/de.md", "ref.md" }, site.Pages());
        Assert.Equal("ref\n", site.Page("ref.md"));
        Assert.Equal("own from base\n", site.Page("linux/de.md"));
    }

    [Fact]
    public void WritesOnePagePerCombination()
    {
        // paths.md yields 2 x 2 = 4 pages named by its outputPath; nested.md has no outputPath, so
        // each combination's values, in dimension order, become folders holding _index.md.
        using var site = new TestSite()
            .With("paths.md", "<% config\ndimensions:\n  - alias: lang\n    values: [en, de]\n  - alias: os\n    values: [linux, win]\noutputPath: \"{lang}-{os}.md\"\n%>\n<% get \"lang\" %>/<% get \"os\" %>\n")
            .With("nested.md", "<% config\ndimensions:\n  - alias: lang\n    values: [en]\n  - alias: os\n    values: [linux, mac]\n%>\n<% get \"os\" %>\n")
            .Generate();

        // '-' (0x2D) sorts before '/' (0x2F), so en-win.md precedes en/linux/_index.md.
        Assert.Equal(new[] { "de-linux.md", "de-win.md", "en-linux.md", "en-win.md", "en/linux/_index.md", "en/mac/_index.md" }, site.Pages());
        Assert.Equal("de/win\n", site.Page("de-win.md"));
        Assert.Equal("mac\n", site.Page("en/mac/_index.md"));
    }

    [Fact]
    public void GenerationRulesChooseCombinations()
    {
        // 3 x 2 = 6 combinations; include lang[en, de] keeps en-linux, en-win, de-linux and
        // de-win, and exclude lang[de] + os[win] then drops de-win, leaving 3.
        using var site = new TestSite()
            .With("t.md", "<% config\ndimensions:\n  - alias: lang\n    values: [en, de, fr]\n  - alias: os\n    values: [linux, win]\noutputPath: \"{lang}-{os}.md\"\ngenerationRules:\n  include: [\"lang[en, de]\"]\n  exclude: [\"lang[de] + os[win]\"]\n%>\nx\n")
            .Generate();

        Assert.Equal(new[] { "de-linux.md", "en-linux.md", "en-win.md" }, site.Pages());
    }

    [Fact]
    public void LooksUpJsonAndResxDictionaries()
    {
        // "strings.{lang}.json" becomes strings.en.json for the en combination. The dotted key
        // menu.title reaches a nested JSON object, and its {{lang}} is filled with the dimension
        // value. shared exists in both files and the earlier-listed JSON wins, only exists in the
        // resx alone, and none falls back to its second argument. curly.md sets dictBrackets to
        // CurlyBrackets, so its single-brace {lang} is filled.
        using var site = new TestSite()
            .With("t.md", "<% config\ndimensions:\n  - alias: lang\n    values: [en]\noutputPath: t.md\ndictionaries: [\"strings.{lang}.json\", labels.resx, \"watched.json!\"]\n%>\n"
                + "<% dict \"menu.title\" %>|<% dict \"shared\" %>|<% dict \"only\" %>|<% dict \"none\" \"fallback\" %>\n")
            .With("strings.en.json", "{ \"menu\": { \"title\": \"Title {{lang}}\" }, \"shared\": \"from json\" }")
            .With("labels.resx", "<root><data name=\"shared\"><value>from resx</value></data><data name=\"only\"><value>resx only</value></data></root>")
            .With("watched.json", "{}")
            .With("curly.md", "<% config\ndimensions:\n  - alias: lang\n    values: [en]\noutputPath: curly.md\ndictionaries: [curly.json]\ndictBrackets: CurlyBrackets\n%>\n<% dict \"hi\" %>\n")
            .With("curly.json", "{ \"hi\": \"Hi {lang}\" }")
            .Generate();

        Assert.Equal("Title en|from json|resx only|fallback\n", site.Page("t.md"));
        Assert.Equal("Hi en\n", site.Page("curly.md"));
        // Exactly one error is logged, for the missing key none, although its fallback text is
        // still written.
        var error = Assert.Single(site.Errors);
        Assert.Contains("\"none\" key is not found", error);
    }

    [Fact]
    public void LoadDictMergesAheadOfCurrentDictionaries()
    {
        // Before loaddict, k reads "a". Afterwards more.json is searched first, so k reads "more",
        // while x, absent there, still falls through to a.json.
        using var site = new TestSite()
            .With("t.md", "<% config\noutputPath: t.md\ndictionaries: [a.json]\n%>\n<% dict \"k\" %>\n<% loaddict \"more.json\" %>\n<% dict \"k\" %> <% dict \"x\" %>\n")
            .With("a.json", "{ \"k\": \"a\", \"x\": \"only a\" }")
            .With("more.json", "{ \"k\": \"more\" }")
            .Generate();

        Assert.Equal("a\nmore only a\n", site.Page("t.md"));
    }

    [Fact]
    public void ConditionsChooseBranches()
    {
        // en: eq is true, giving EN. de: eq is false; in the elif, ne de fr is true, isset missing
        // is false but isset lang is true, so the or and the and hold, giving DE. fr: ne is false,
        // giving OTHER. fileexists finds exists.txt beside the template but not none.txt.
        using var site = new TestSite()
            .With("t.md", "<% config\ndimensions:\n  - alias: lang\n    values: [en, de, fr]\noutputPath: \"{lang}.md\"\n%>\n"
                + "<% if (eq (get \"lang\") \"en\") %>\nEN\n<% elif (and (ne (get \"lang\") \"fr\") (or (isset \"missing\") (isset \"lang\"))) %>\nDE\n<% else %>\nOTHER\n<% end %>\n"
                + "<% if (and (fileexists \"exists.txt\") (not (fileexists \"none.txt\"))) %>\nFILE\n<% end %>\n")
            .With("exists.txt", "")
            .Generate();

        Assert.Equal("EN\nFILE\n", site.Page("en.md"));
        Assert.Equal("DE\nFILE\n", site.Page("de.md"));
        Assert.Equal("OTHER\nFILE\n", site.Page("fr.md"));
    }

    [Fact]
    public void SetsAndReadsParameters()
    {
        // set stores a parameter that isset and get then see, and a bare string expression has its
        // {name} filled from the parameters.
        using var site = new TestSite()
            .With("t.md", "<% set \"name\" \"World\" %>\n<% if (isset \"name\") %>\n<% get \"name\" %>\n<% end %>\n<% \"Hello {name}\" %>\n")
            .Generate();

        Assert.Equal("World\nHello World\n", site.Page("_index.md"));
    }

    [Fact]
    public void AppliesTextFunctions()
    {
        // camelcase also capitalizes the first word ("HelloBigWorld"). snakecase splits before
        // capitals, and dashcase splits at '_' and spaces. notnull skips the empty string and the
        // unset get and returns "first". cond with a false condition returns its third argument.
        // upper(concat ...) parses without a space.
        using var site = new TestSite()
            .With("t.md", "<% lower \"ABC\" %>|<% upper \"abc\" %>|<% capitalize \"hello world\" %>|<% camelcase \"hello big world\" %>|"
                + "<% snakecase \"helloBigWorld\" %>|<% dashcase \"hello_big world\" %>|<% concat \"a\" \"b\" \"c\" %>|"
                + "<% notnull \"\" (get \"nope\") \"first\" %>|<% cond (eq \"a\" \"b\") \"yes\" \"no\" %>|<% upper(concat \"a\" \"b\") %>\n")
            .Generate();

        Assert.Equal("abc|ABC|Hello World|HelloBigWorld|hello_big_world|hello-big-world|abc|first|no|AB\n", site.Page("_index.md"));
    }

    [Fact]
    public void FormatsDates()
    {
        // 2024-03-05 is a Tuesday, rendered as Dienstag under de-DE. Without a format the date
        // prints as 2024-03-05T00:00:00, and "today" means the current date.
        using var site = new TestSite()
            .With("t.md", "<% date \"2024-03-05\" \"yyyy-MM-dd dddd\" \"de-DE\" %>|<% date \"2024-03-05\" %>|<% date \"today\" \"yyyy\" %>\n")
            .Generate();

        Assert.Equal($"2024-03-05 Dienstag|2024-03-05T00:00:00|{DateTime.Today.Year}\n", site.Page("_index.md"));
    }

    [Fact]
    public void IncludesNestedPartials()
    {
        // The include path takes {part} from the combination and becomes parts/_inner.md. Its
        // nested include "_leaf.md" resolves inside parts/, the including file's folder.
        using var site = new TestSite()
            .With("t.md", "<% config\ndimensions:\n  - alias: part\n    values: [inner]\noutputPath: t.md\n%>\nA\n<% include \"parts/_{part}.md\" %>\nC\n")
            .With("parts/_inner.md", "B1\n<% include \"_leaf.md\" %>\n")
            .With("parts/_leaf.md", "B2\n")
            .Generate();

        Assert.Equal("A\nB1\nB2\nC\n", site.Page("t.md"));
    }

    [Fact]
    public void KeepsExistingFilesWhenAsked()
    {
        // Generation is not chained here, because the old output files must be written first.
        using var site = new TestSite()
            .With("keep.md", "<% config\noutputPath: keep.md\nkeepExistingFiles: true\n%>\nnew\n")
            .With("over.md", "<% config\noutputPath: over.md\n%>\nnew\n");
        Directory.CreateDirectory(site.Content);
        File.WriteAllText(Path.Combine(site.Content, "keep.md"), "old");
        File.WriteAllText(Path.Combine(site.Content, "over.md"), "old");

        site.Generate();

        Assert.Equal("old", site.Page("keep.md"));
        Assert.Equal("new\n", site.Page("over.md"));
    }

    [Fact]
    public void ParallelWritesTheSamePagesAsSequential()
    {
        using var site = new TestSite()
            .With("t.md", "<% config\ndimensions:\n  - alias: lang\n    values: [en, de, fr]\n  - alias: os\n    values: [linux, win, mac]\ndictionaries: [\"d.{lang}.json\"]\n%>\n<% dict \"t\" %> <% include \"_p.md\" %>\n")
            .With("_p.md", "<% upper (get \"os\") %>\n")
            .With("d.en.json", "{ \"t\": \"hello {{os}}\" }")
            .With("d.de.json", "{ \"t\": \"hallo {{os}}\" }")
            .With("d.fr.json", "{ \"t\": \"salut {{os}}\" }");
        // Path.Combine(Src, "..", "parallel") puts the second output under the site root beside
        // src, so Dispose removes it too.
        var parallelContent = Path.Combine(site.Src, "..", "parallel");

        // Generates the same sources twice: sequentially into Content, then in parallel into
        // parallelContent.
        site.Generate().Generate(parallel: true, content: parallelContent);

        Assert.Equal(9, site.Pages().Length);
        Assert.Equal(site.Pages(), site.Pages(parallelContent));
        foreach (var page in site.Pages())
            Assert.Equal(site.Page(page), File.ReadAllText(Path.Combine(parallelContent, page)));
        // fr/win: the fr dictionary gives "salut {{os}}" with os = win, then _p.md adds "WIN\n",
        // and the template's own final newline follows.
        Assert.Equal("salut win WIN\n\n", site.Page("fr/win/_index.md"));
    }

    [Fact]
    public void FailingTemplateIsLoggedAndSkipped()
    {
        // unknownfn makes bad.md fail. good.md is still written, and the single error names
        // bad.md's full path.
        using var site = new TestSite()
            .With("bad.md", "<% config\noutputPath: bad.md\n%>\n<% unknownfn \"x\" %>\n")
            .With("good.md", "<% config\noutputPath: good.md\n%>\ngood\n")
            .Generate();

        Assert.Equal(new[] { "good.md" }, site.Pages());
        var error = Assert.Single(site.Errors);
        Assert.Contains(Path.Combine(site.Src, "bad.md"), error);
    }
}
