/*
 * Describes one enemy entry a spawner can pick: its type, its pick weight, how many picks remain
 * in cap, and whether a pick releases a timed group.
 */
using UnityEngine;
using System;

[Serializable]
public class Enemy : Name
{
    [SerializeField]
    public Character.Type type;
    [SerializeField]
    public float weight = 1;
    [SerializeField]
    public bool isGroup;

    [SerializeField]
    public int cap = 1;

    [SerializeField]
    public int groupCount = 1;
    [SerializeField]
    public float groupDelay = 2;

    public Enemy()
    {
    }

    /// <summary>
    /// Weight drops to zero once cap is zero or below, which takes used-up entries out of the
    /// weighted pick; e.g. weight 3 with cap 2 gives 3.
    /// </summary>
    public float weightReal {
        get {
            return weight * (cap > 0 ? 1 : 0);
        }
    }

    public string GetName(){
        return (isGroup ? "GRP " : string.Empty) + type;
    }

    public Enemy Copy()
    {
        return this.MemberwiseClone() as Enemy;
    }
}
