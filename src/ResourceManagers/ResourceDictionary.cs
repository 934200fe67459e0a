/*
 * Base for file-backed dictionaries. Subclasses supply ContainsKey and the indexer, and
 * TryGetValue checks that the key exists before reading it, reporting misses through an optional
 * callback. The static helpers build one dictionary from several.
 */
using MarkupGenerator.Core.Generators;

namespace MarkupGenerator.Core.ResourceManagers;

/// <summary>
/// Represents an abstract resource file.
/// </summary>
internal abstract class ResourceDictionary : IResourceDictionary
{
    protected abstract bool ContainsKey(string key);
    protected abstract string? this[string key] { get; }

    public Action<string>? OnKeyIsNotExists { get; set; }

    public bool TryGetValue(string key, out string? value, bool checkKey)
    {
        if (!ContainsKey(key))
        {
            // The callback fires only when the caller asks for key checking, so optional lookups
            // stay silent.
            if (checkKey)
                OnKeyIsNotExists?.Invoke(key);
            value = null;
            return false;
        }

        value = this[key];
        return true;
    }

    /// <summary>
    /// Creates an empty dictionary.
    /// </summary>
    public static IResourceDictionary Empty() => new EmptyDictionary();

    /// <summary>
    /// Combines several resource dictionaries.
    /// </summary>
    public static IResourceDictionary Combine(params IResourceDictionary[] dictionaries)
    {
        // Dropping empty dictionaries means that combining one real dictionary with empty ones
        // returns that dictionary unwrapped.
        dictionaries = dictionaries.Where(d => d is not EmptyDictionary).ToArray();
        if (dictionaries.Length == 0)
            return Empty();
        if (dictionaries.Length == 1)
            return dictionaries[0];
        return new CombinedDictionary(dictionaries);
    }
}
