/*
 * Walks a source directory tree and writes one output file for each combination of dimension
 * values of each template. Generate checks the root and times the run, ProcessDirectory recurses
 * through it, and ProcessTemplateFile builds one content generator and config per template and
 * enumerates the combinations. GenerateFile then renders each combination with its own context.
 * Loaded dictionaries sit in a concurrent cache that all templates and threads share.
 */
using System.Collections.Concurrent;
using MarkupGenerator.Core.Generators;
using MarkupGenerator.Core.ResourceManagers;
using Serilog;

namespace MarkupGenerator.Core;

public class MdGenerator
{
    private readonly ILogger _logger;
    /// <summary>
    /// The key is the path as requested, including any trailing '!', so one file asked for with and
    /// without the marker is loaded and cached twice.
    /// </summary>
    private readonly ConcurrentDictionary<string, IResourceDictionary> _dictCache = new();

    public MdGenerator(ILogger logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Generating a MD content by the templates located in the specified directory.
    /// </summary>
    /// <param name="srcDir">Path of the source directory</param>
    /// <param name="contentDir">Path of the content directory</param>
    public void Generate(string srcDir, string contentDir, bool parallel)
    {
        try
        {
            if (!Directory.Exists(srcDir))
            {
                throw new Exception("Specified source directory is not exits");
            }

            var sw = System.Diagnostics.Stopwatch.StartNew();

            _logger.Information("Generation operation started.");
            ProcessDirectory(Path.GetFullPath(srcDir), Path.GetFullPath(contentDir), new DirectoryInfo(srcDir), parallel);
            _logger.Information($"Generation operation completed in {sw.Elapsed}.");
        }
        catch (Exception ex)
        {
            _logger.Fatal(ex, "Critical error while processing source directory.");
            // Rethrows after logging, so callers still see failures that the per-template handler
            // below does not catch, such as directory listing errors.
            throw;
        }
    }

    private void ProcessDirectory(string srcRootPath, string contentRootPath, DirectoryInfo currentSrcDir, bool parallel)
    {
        // Only *.md files whose names do not start with '_' are treated as templates. A failure in
        // one template is logged and the others still run.
        var fileInfos = currentSrcDir.GetFiles("*.md").Where(fi => !fi.Name.StartsWith('_'));
        foreach (var fileInfo in fileInfos)
        {
            try {
                ProcessTemplateFile(srcRootPath, contentRootPath, fileInfo.FullName, parallel);
            }
            catch (Exception ex) {
                _logger.Error(ex, $"Error while processing template file \"{fileInfo.FullName}\"");
            }
        }

        // Subdirectories are handled after the current folder's files, depth first.
        foreach (var dirInfo in currentSrcDir.GetDirectories())
        {
            ProcessDirectory(srcRootPath, contentRootPath, dirInfo, parallel);
        }
    }

    private void ProcessTemplateFile(string srcRootPath, string contentRootPath, string templateFilePath, bool parallel)
    {
        var contentGenerator = ContentGenerator.FromTemplate(templateFilePath, out var config);

        if (config.OutputPath is null)
        {
            // With no OutputPath set, one folder per dimension is used, e.g. aliases lang and os
            // give "{lang}/{os}" (with the platform's directory separator).
            if (config.Dimensions is not null && config.Dimensions.Any())
            {
                var brackets = Brackets.GetBrackets(BracketTypes.CurlyBrackets);
                config.OutputPath = string.Join(Path.DirectorySeparatorChar, config.Dimensions.Select(d => brackets.Item1 + d.Alias + brackets.Item2));
            }
        }

        // Validate removes duplicate dimension values and aliases, so it must run before the
        // combinations are enumerated.
        config.Validate();

        var currentDir = Path.GetDirectoryName(Path.GetFullPath(Path.Combine(srcRootPath, templateFilePath)))!;

        var combinations = TemplateEnumerator.Enumerate(config);

        if (parallel)
        {
            // In parallel mode, config and contentGenerator are shared across threads, while each
            // combination still gets its own context and buffer.
            Parallel.ForEach(combinations, new ParallelOptions(), combination =>
            {
                GenerateFile(config, combination, currentDir, contentRootPath, contentGenerator);
            });
        }
        else
        {
            foreach (var combination in combinations)
            {
                GenerateFile(config, combination, currentDir, contentRootPath, contentGenerator);
            }
        }
    }

    private void GenerateFile(TemplateConfig config, ISet<DimensionValue> combination, string currentDir, string contentRootPath, ContentGenerator contentGenerator)
    {
        var context = CreateGenerationContext(config, combination, currentDir);

        // Content is rendered into memory before the output file is opened. Because the
        // KeepExistingFiles check comes after rendering, a kept file is still rendered but not
        // written.
        using var buffer = new MemoryStream();
        contentGenerator.WriteToStream(buffer, context);

        // HugoOutputPath is resolved against this combination's context using curly brackets, so a
        // path such as "{lang}/{os}" gives a separate file per combination under contentRootPath.
        var outputFilePath = Path.Combine(contentRootPath, config.HugoOutputPath.ApplyContextValues(context, Brackets.CurlyBrackets));

        if (config.KeepExistingFiles && File.Exists(outputFilePath)) return;

        var outputDir = Path.GetDirectoryName(outputFilePath)!;
        if (!Directory.Exists(outputDir)) Directory.CreateDirectory(outputDir);

        using var fileStream = File.Create(outputFilePath);
        // Rewinds the buffer so the copy starts from the first written byte and not from the
        // current position.
        buffer.Seek(0, SeekOrigin.Begin);
        buffer.CopyTo(fileStream);
    }

    /// <summary>
    /// DictLoader points back at GetDictionary, so dictionaries loaded from inside a template go
    /// through the same cache. TemplateFiles starts empty for each combination.
    /// </summary>
    private IGenerationContext CreateGenerationContext(TemplateConfig config, ISet<DimensionValue> combination, string currentDir) =>
        new GenerationContext
        {
            Config = config,
            Dict = CreateDictionary(config, combination, currentDir),
            DictLoader = GetDictionary,
            Params = combination.ToDictionary(dv => dv.Key, dv => (object)dv.Value),
            TemplateFiles = new()
        };

    private IResourceDictionary CreateDictionary(TemplateConfig config, ISet<DimensionValue> combination, string currentDir)
    {
        if (config.Dictionaries is null) return ResourceDictionary.Empty();

        // Each configured path has this combination's generator values applied and is resolved
        // against the template's folder. Duplicates are dropped, and missing files are skipped
        // without error; a trailing '!' is ignored for the existence check.
        var dicts = config.Dictionaries
            .Select(dictPath => Path.Combine(currentDir, dictPath.ApplyGeneratorValues(combination)))
            .Distinct()
            .Where(filePath => File.Exists(filePath.TrimEnd('!')))
            .Select(GetDictionary)
            .ToArray();

        return ResourceDictionary.Combine(dicts);
    }

    private IResourceDictionary GetDictionary(string dictFilePath)
    {
        var cacheKey = dictFilePath;
        // A trailing '!' marks a watchable dictionary. The marker is stripped before file access,
        // and lookups of missing keys in that dictionary are logged as errors.
        var watchable = dictFilePath.EndsWith('!');
        if (watchable) dictFilePath = dictFilePath.TrimEnd('!');

        // Under contention GetOrAdd may run LoadDictionary more than once, but only one result is
        // stored for the key.
        return File.Exists(dictFilePath)
            ? _dictCache.GetOrAdd(cacheKey, _ => LoadDictionary(dictFilePath, watchable))
            : ResourceDictionary.Empty();
    }

    private IResourceDictionary LoadDictionary(string dictFilePath, bool watchable)
    {
        // The format is chosen by extension without regard to case, so "Strings.RESX" loads as
        // resx, and any other extension throws.
        var ext = Path.GetExtension(dictFilePath).ToLower();
        ResourceDictionary dictionary = ext switch
        {
            ".resx" => ResxResourceDictionary.Load(dictFilePath),
            ".json" => NestedStructureJsonDictionary.Load(dictFilePath),
            _ => throw new NotSupportedException($"Unsupported dictionary file format: {ext.TrimStart('.').ToUpper()} ({dictFilePath})")
        };

        if (watchable)
        {
            dictionary.OnKeyIsNotExists = key =>
            {
                _logger.Error($"\"{key}\" key is not found in the dictionary \"{dictFilePath}\"");
            };
        }

        return dictionary;
    }
}
