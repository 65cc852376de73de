/*
 * Copies an object list into a new List<T>, casting each element; mismatched elements throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
	
public static class ArrayListExtensions
{
    public static List<T> ToList<T>(this List<object> arrayList)
    {
        List<T> l = new List<T>(arrayList.Count);
        foreach (T i in arrayList)
            l.Add(i);

        return l;
    }
}
