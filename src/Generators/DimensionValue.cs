/*
 * An immutable key/value pair with value equality. Equals compares both strings ordinally,
 * GetHashCode combines them so equal pairs work as set or dictionary keys, and ToString renders
 * key=value.
 */
using System;

namespace MarkupGenerator.Core.Generators
{
  internal class DimensionValue
  {
    public DimensionValue(string key, string value)
    {
      Key = key;
      Value = value;
    }

    public string Key { get; }
    public string Value { get; }

    public override bool Equals(object obj)
    {
      return obj is DimensionValue dimensionValue && Equals(dimensionValue);
    }

    protected bool Equals(DimensionValue other)
    {
      return Key == other.Key && Value == other.Value;
    }

    public override int GetHashCode()
    {
      return HashCode.Combine(Key, Value);
    }

    public override string ToString()
    {
      return Key + "=" + Value;
    }
  }
}
