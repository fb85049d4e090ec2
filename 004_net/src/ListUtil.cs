using System;
using System.Collections.Generic;
using UnityEngine;

public static class ListUtil {

    private static System.Random random = new System.Random ();

    // Fisher-Yates shuffle implementation
    public static void Shuffle<T>(this IList<T> list) {
        int n = list.Count;
        while (n > 1) {
            n--;
            // k is in 0..n inclusive, so an element may stay in place, which an unbiased shuffle
            // requires.
            int k = random.Next(n + 1);
            T value = list[k];
            list [k] = list [n];
            list [n] = value;
        }
    }

    // Returns at most desired amount of random elements from a given list.
    // If the given list has less number of elements than desired amount returns all elements.
    // Never returns null. The given list is shuffled in place.
    // The mapping function is called for each element while adding it to the new list.
    public static List<T> RandomPick<T,S>(this IList<S> list, int amount, Func<S, T> func) {
        if (list == null || list.Count == 0) {
            return new List<T>();
        }
        List<T> res = new List<T>();

        // Shuffles the caller's list in place before taking the first elements.
        list.Shuffle ();
        int randomPickSize = Mathf.Min (amount, list.Count);
        for(int i = 0; i < randomPickSize; i++) {
            res.Add(func(list[i]));
        }
        return res;
    }
		
	// Use this if the given list contains the desired type
	public static List<T> RandomPick<T>(this IList<T> list, int amount) {
		return (list as IList<T>).RandomPick (amount, (t) => t);
	}
}
