/*
 * Answers key lookups from several resource dictionaries, asking them in array order so that the
 * first one holding the key wins.
 */
namespace MarkupGenerator.Core.ResourceManagers;

/// <summary>
/// Combines several resource dictionaries.
/// </summary>
internal class CombinedDictionary : IResourceDictionary
{
    private readonly IResourceDictionary[] dictionaries;

    public CombinedDictionary(params IResourceDictionary[] dictionaries)
    {
        this.dictionaries = dictionaries;
    }

    public bool TryGetValue(string key, out string? value, bool checkKey)
    {
        foreach (var dictionary in dictionaries)
        {
            // checkKey is passed to each dictionary tried, so each one that lacks the key may
            // report the miss on its own.
            if (dictionary.TryGetValue(key, out value, checkKey))
                return true;
        }

        value = null;
        return false;
    }
}
