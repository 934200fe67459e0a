// Stand-in for the package Curiosity.Resources, which no registry here serves: a small reader of
// .resx XML that yields one DictionaryEntry per <data name="..."> element, with the text of its
// <value> element (null where it has none).
using System.Collections;
using System.Xml.Linq;

namespace Curiosity.Resources;

public sealed class ResXResourceReader : IEnumerable, IDisposable
{
    private readonly Stream _stream;

    public ResXResourceReader(Stream stream)
    {
        _stream = stream;
    }

    public IEnumerator GetEnumerator() =>
        XDocument.Load(_stream).Root!.Elements("data")
            .Select(data => new DictionaryEntry((string)data.Attribute("name")!, data.Element("value")?.Value))
            .ToList()
            .GetEnumerator();

    public void Dispose() => _stream.Dispose();
}
