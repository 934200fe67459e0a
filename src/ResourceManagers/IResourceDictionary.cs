namespace MarkupGenerator.Core.ResourceManagers;

internal interface IResourceDictionary
{
    /// <summary>
    /// With checkKey set, a missing key raises the dictionary's missing-key notification.
    /// </summary>
    bool TryGetValue(string key, out string? value, bool checkKey);
}
