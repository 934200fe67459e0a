/*
 * Resolves dotted keys against a parsed JSON object. Each segment before the last must name a
 * nested object, and the last must name a primitive value. ContainsKey and the indexer both walk
 * the same path through GetValue.
 */
using Newtonsoft.Json.Linq;

namespace MarkupGenerator.Core.ResourceManagers;

/// <summary>
/// Represents a dictionary based on a JSON object with nested structure.
/// </summary>
internal class NestedStructureJsonDictionary : ResourceDictionary
{
    private readonly JObject _obj;

    public NestedStructureJsonDictionary(JObject obj)
    {
        _obj = obj;
    }

    protected override bool ContainsKey(string key)
    {
        return GetValue(key) is not null;
    }

    protected override string? this[string key] => GetValue(key)?.Value<string>();

    /// <summary>
    /// Example: "menu.home.title" steps into _obj["menu"], then ["home"], and returns its "title"
    /// token only if it is a JValue. A missing step, a non-object step or a final array or object
    /// all give null.
    /// </summary>
    private JValue? GetValue(string key)
    {
        if (string.IsNullOrEmpty(key))
            return null;

        var path = key.Split('.');
        // Keys such as "a..b" or ".a" contain an empty segment and count as absent.
        if (path.Any(string.IsNullOrEmpty))
            return null;

        var node = _obj;
        for (int i = 0; i < path.Length - 1; ++i)
        {
            var param = path[i];
            if (!node.ContainsKey(param))
                return null;
            node = node[param] as JObject;
            if (node is null)
                return null;
        }

        var val = path[^1];
        return node.TryGetValue(val, out var vNode) ? vNode as JValue : null;
    }

    public static NestedStructureJsonDictionary Load(string jsonFilePath)
    {
        string jsonText = File.ReadAllText(jsonFilePath);
        JObject obj = JObject.Parse(jsonText);
        return new NestedStructureJsonDictionary(obj);
    }
}
