/*
 * Reads every entry of a .resx stream once into an in-memory dictionary keyed by the entry's key
 * text, then answers lookups from that copy. Load opens a file and closes it once the read is
 * done.
 */
using MarkupGenerator.Core.Generators;
using Curiosity.Resources;
using System.Collections;
using System.Collections.Generic;

namespace MarkupGenerator.Core.ResourceManagers;

/// <summary>
/// Represents a standard .NET resource dictionary.
/// </summary>
internal class ResxResourceDictionary : ResourceDictionary
{
    private readonly IReadOnlyDictionary<string, string?> dictionary;

    public ResxResourceDictionary(Stream resXStream)
    {
        var dict = new Dictionary<string, string?>();

        using (var resourceReader = new ResXResourceReader(resXStream))
        {
            foreach (DictionaryEntry entry in resourceReader)
            {
                // Add throws on a duplicate key. A null entry value is stored as a null string, so
                // the key still counts as present.
                dict.Add(entry.Key.ToString()!, entry.Value?.ToString());
            }

            dictionary = dict;
        }
    }

    protected override bool ContainsKey(string key)
    {
        return dictionary.ContainsKey(key);
    }

    protected override string? this[string key] => dictionary[key];

    public static ResxResourceDictionary Load(string resxFilePath)
    {
        using (var file = File.OpenRead(resxFilePath))
            return new ResxResourceDictionary(file);
    }
}
