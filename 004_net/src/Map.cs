/*
 * A two-way lookup that keeps pairs in a list and lets either item find its partner. Add refuses a
 * pair if either item is already present, so each item has one partner.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class Map<T1, T2> : IEnumerable
{
    private List<KeyValuePair<T1, T2>> map;

    public Map()
    {
        this.map = new List<KeyValuePair<T1, T2>>();
    }

    public Map(int length)
    {
        // The length only sets the list's starting capacity, so the map still starts empty.
        this.map = new List<KeyValuePair<T1, T2>>(length);
    }

    public bool TryGetFirstValue(T2 t2, out T1 t1)
    {
        Predicate<KeyValuePair<T1, T2>> predicate = p => p.Value.Equals(t2);
        // Exists is checked first because Find returns a default pair when nothing matches, which
        // could look like a real stored pair.
        if (map.Exists(predicate))
        {
            var pair = map.Find(predicate);
            t1 = pair.Key;
            return true;
        }
        else
        {
            t1 = default(T1);
            return false;
        }
    }

    public bool TryGetSecondValue(T1 t1, out T2 t2)
    {
        Predicate<KeyValuePair<T1, T2>> predicate = p => p.Key.Equals(t1);
        if (map.Exists(predicate))
        {
            var pair = map.Find(predicate);
            t2 = pair.Value;
            return true;
        }
        else
        {
            t2 = default(T2);
            return false;
        }
    }

    public void Add(T1 t1, T2 t2)
    {
        // For example, after Add(1,"a"), both Add(1,"b") and Add(2,"a") throw.
        if (!map.Exists(kvp => t1.Equals(kvp.Key) || kvp.Value.Equals(t2)))
        {
            map.Add(new KeyValuePair<T1, T2>(t1, t2));
        }
        else
        {
            throw new ArgumentException("An element with the same value/values already exists in the Map.");
        }
    }

    public IEnumerator<KeyValuePair<T1, T2>> GetEnumerator()
    {
        return map.GetEnumerator();
    }

    /// <summary>
    /// Non-generic enumeration uses the same list enumerator, in insertion order.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
