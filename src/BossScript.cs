/*
 * Serializable boss record: name, color, scene, HP, clears, availability.
 */
using UnityEngine;

[System.Serializable]
public class BossScript
{

    public string Name;
    public Color  color;
    public GameObject Scene;
    public int HPMax;
    public int HPLeft;

    public int Cleared;

    public bool Available;
    
}
