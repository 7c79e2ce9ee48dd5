/*
 * On Awake, each object registers itself in a shared list keyed by its code and hides itself, so
 * WeaponScript can show or hide every object of an item. OnDestroy removes it again, and the
 * constructor seeds empty "nothing" and "hand" keys.
 */
using UnityEngine;
using System.Collections.Generic;


public class WeaponSprite : MonoBehaviour {
    public string code = "";
    public static Dictionary<string, List<GameObject>> sprites = new Dictionary<string, List<GameObject>>();

    WeaponSprite()
    {
        if (!sprites.ContainsKey("nothing")) {
            sprites.Add("nothing", new List<GameObject>());
            sprites.Add("hand", new List<GameObject>());
        }

    }

    void Awake() {
        SetDict();
    }
	
    void SetDict()
    {
        if (!sprites.ContainsKey(code))
        {
            sprites.Add(code, new List<GameObject>());
        }

        sprites[code].Add(gameObject);
        gameObject.SetActive(false);
    }

    // Leaves the shared lists with the object, so they keep no destroyed ones.
    void OnDestroy() {
        sprites[code].Remove(gameObject);
    }

}
