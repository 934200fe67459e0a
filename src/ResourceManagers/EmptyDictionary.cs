namespace MarkupGenerator.Core.ResourceManagers;

/// <summary>
/// Represents an empty (non-existent) dictionary.
/// </summary>
internal class EmptyDictionary : IResourceDictionary
{
    /// <summary>
    /// Never has a key, and raises no missing-key notification.
    /// </summary>
    public bool TryGetValue(string key, out string? value, bool checkKey)
    {
        value = null;
        return false;
    }
}
