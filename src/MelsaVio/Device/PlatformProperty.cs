/*
 * Stores values by platform version in ascending order and looks one up by exact version, by
 * nearest lower version, or as the latest when asked for version 0.
 */
using System.Diagnostics.CodeAnalysis;
using MelsaVio.Misc;

namespace MelsaVio.Device;

public class PlatformProperty<T> : IEnumerable<KeyValuePair<uint, T>>
{
	private SortedList<uint, T> entries = new();
	public T this[uint version] 
	{ 
		set { Add(version, value); }
	}

	/// <summary>
	/// SortedList.Add throws on a duplicate version, and the indexer setter goes through here as
	/// well.
	/// </summary>
	public void Add(uint version, T value)
	{
		entries.Add(version, value);
	}

	public IEnumerator<KeyValuePair<uint, T>> GetEnumerator() => entries.GetEnumerator();
	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => entries.GetEnumerator();

    public bool GetVersion(uint version, [NotNullWhen(true)] out T? value)
    {
        value = default;

        // Get Most recent version
        if (version == 0) 
        {
            value = entries.Values[^1];
            return true;
        }

        // Get Exact Version
        var idx = entries.Keys.BinarySearch(version);
        if (idx >= 0)
        {
            value = entries.Values[idx];
            return true;
        }

        // Get Closest Version Below
        idx = ~idx - 1;
        if (idx >= 0 && idx < entries.Count)
        {
            value = entries.Values[idx];
            return true;
        }

        return false;
    }
}
