// Stand-in for the SharpTools utility library: the list shuffle the game calls, drawn from UnityEngine.Random so runs repeat.
using System.Collections.Generic;

public static class SharpTools
{
    public static void Shuffle<T>(IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T t = list[i];
            list[i] = list[j];
            list[j] = t;
        }
    }
}
