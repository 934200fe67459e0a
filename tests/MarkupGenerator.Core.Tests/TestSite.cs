/*
 * Builds throwaway template sites for the tests. With writes source files under a fresh temporary
 * root, and Generate runs MdGenerator with this object as its Serilog sink, so every log event
 * lands in Events. Pages and Page read the output back, and Dispose deletes the whole root,
 * including extra output folders placed inside it.
 */
using MarkupGenerator.Core;
using Serilog;
using Serilog.Core;
using Serilog.Events;

namespace MarkupGenerator.Core.Tests;

/// <summary>
/// A source folder of templates in a temporary directory, generated as a caller would, with the
/// log events caught.
/// </summary>
internal sealed class TestSite : ILogEventSink, IDisposable
{
    /// <summary>
    /// A GUID in "N" format gives each site its own folder, so tests cannot share files.
    /// </summary>
    private readonly string _root = Path.Combine(Path.GetTempPath(), "mdgen-" + Guid.NewGuid().ToString("N"));

    public TestSite()
    {
        Directory.CreateDirectory(Src);
    }

    public string Src => Path.Combine(_root, "src");
    public string Content => Path.Combine(_root, "content");
    public List<LogEvent> Events { get; } = new();

    public TestSite With(string path, string text)
    {
        var fullPath = Path.Combine(Src, path);
        Directory.CreateDirectory(Path.GetDirectoryName(fullPath)!);
        File.WriteAllText(fullPath, text);
        return this;
    }

    public TestSite Generate(bool parallel = false, string? content = null)
    {
        // Each call builds a new logger on this sink, so events from repeated calls accumulate.
        new MdGenerator(new LoggerConfiguration().WriteTo.Sink(this).CreateLogger()).Generate(Src, content ?? Content, parallel);
        return this;
    }

    public string Page(string path) => File.ReadAllText(Path.Combine(Content, path));

    public string[] Pages(string? content = null)
    {
        var dir = content ?? Content;
        // Paths are relative, use '/', and are ordinally sorted, so comparisons match on every
        // platform; a missing folder gives an empty array.
        return Directory.Exists(dir)
            ? Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                .Select(f => Path.GetRelativePath(dir, f).Replace('\\', '/')).OrderBy(f => f, StringComparer.Ordinal).ToArray()
            : Array.Empty<string>();
    }

    /// <summary>
    /// The error events, each as its message followed by its exception's message.
    /// </summary>
    public string[] Errors => Events.Where(e => e.Level >= LogEventLevel.Error)
        .Select(e => e.RenderMessage() + " " + e.Exception?.Message).ToArray();

    public void Emit(LogEvent logEvent)
    {
        // Adds are serialized in case events arrive from several threads at once, as in parallel
        // generation.
        lock (Events) Events.Add(logEvent);
    }

    public void Dispose()
    {
        if (Directory.Exists(_root)) Directory.Delete(_root, true);
    }
}
