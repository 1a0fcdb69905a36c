/*
 * Groups the spawners that make up one rank; Copy builds a deep copy, so the clone's spawners and
 * their enemy lists can change without touching the source.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class Rank : Name
{
    [SerializeField]
    public List<Spawner> spawners = new List<Spawner>();

    public Rank()
    {
    }

    public string GetName()
    {
        return string.Empty;
    }

    public Rank Copy()
    {
        Rank copy = this.MemberwiseClone() as Rank;
        copy.spawners = new List<Spawner>(this.spawners);
        for (int i = 0; i < this.spawners.Count; i++)
        {
            copy.spawners[i] = this.spawners[i].Copy();
        }
        return copy;
    }
}
