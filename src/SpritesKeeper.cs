/*
 * Pairs two parallel inspector lists by index into a name-to-sprite dictionary, built in Awake and
 * rebuilt by ReformKeeper; GetSprite returns null for unknown names.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class SpritesKeeper : MonoBehaviour
{
    public List<Sprite> Sprites;
    public List<string> Names;
    private Dictionary<string/*name*/, Sprite> Dict;

    void Awake()
    {
        Dict = new Dictionary<string, Sprite>();
        ReformKeeper();
    }

	public void ReformKeeper()
	{
	    Dict.Clear();

	    var _count_s = Sprites.Count;
        var _count_n = Names.Count;

        // Extra entries in the longer list are ignored; e.g. 5 sprites and 3 names give 3 pairs.
        var _count = Mathf.Min(_count_s, _count_n);

        if (_count == 0)
            return;

        for (int i = 0; i < _count; i++)
        {
            // Add throws on a duplicate or null name.
            Dict.Add(Names[i], Sprites[i]);
        }
	}

    public Sprite GetSprite(string name)
    {
        Sprite _sprite = null;
        Dict.TryGetValue(name, out _sprite);
        return _sprite;
    }
}
