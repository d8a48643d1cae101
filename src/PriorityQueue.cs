/*
 * A min-priority queue built on a SortedDictionary that maps each priority to a linked list of
 * values. The smallest key comes out first, and values with equal priority leave in the order they
 * were added. Lists that become empty are removed at once, which lets IsEmpty test only the key
 * count.
 */
using System.Collections.Generic;

public class PriorityQueue<P, V>
{
    private SortedDictionary<P, LinkedList<V>> list = new SortedDictionary<P, LinkedList<V>>();

    public PriorityQueue()
    {
    }

    public void Enqueue(V value, P priority)
    {
        LinkedList<V> vertices;
        // A new priority gets its own list, while an existing one gets the value appended at the
        // back.
        if (!list.TryGetValue(priority, out vertices))
        {
            vertices = new LinkedList<V>();
            list.Add(priority, vertices);
        }
        vertices.AddLast(value);
    }

    /// <summary>
    /// Returns the value with the lowest priority and removes the value.
    /// </summary>
    public V Dequeue()
    {
        // The key enumerator of a SortedDictionary yields keys in ascending order, so the first
        // key is the lowest priority. The queue must not be empty, which is why GetShortestPath
        // checks IsEmpty before each call.
        var firstPair = list.Keys.GetEnumerator();
        firstPair.MoveNext();
        P priority = firstPair.Current;

        LinkedList<V> vertices = list[priority];
        V v = vertices.First.Value;
        vertices.RemoveFirst();

        if (vertices.Count == 0)
        {
            list.Remove(priority);
        }
        return v;
    }

    public void Replace(V value, P oldPriority, V newValue, P newPriority)
    {
        // oldPriority must be the key the value was queued under, or this lookup throws. Remove
        // takes out the first matching value in that list.
        LinkedList<V> vertices = list[oldPriority];
        vertices.Remove(value);
        if (vertices.Count == 0)
        {
            list.Remove(oldPriority);
        }
        Enqueue(newValue, newPriority);
    }

    public bool IsEmpty
    {
        get { return list.Count == 0; }
    }

    public override string ToString()
    {
        string s = string.Empty;
        foreach (P key in list.Keys)
        {
            foreach (V v in list[key])
            {
                s += v + ", ";
            }
        }
        return s;
    }
}
