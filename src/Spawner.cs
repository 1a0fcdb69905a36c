/*
 * Runs timed, weighted-random spawning at one location. Begin loads the start delay, and after
 * that Tick, called each frame, counts toNextSpawn down. The first expiry only arms spawning. Each
 * later expiry picks an enemy by weightReal and either spawns it and lowers its cap, or starts a
 * group burst that Tick releases one member at a time, groupDelay apart. When the summed caps are
 * no longer positive, the spawner sets done.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class Spawner : Name
{
    [SerializeField]
    public string name = string.Empty;

    [SerializeField]
    public SpawnerLoc loc;
    [SerializeField]
    public int windowIndex;

    [SerializeField]
    public float delayMin = 1;
    [SerializeField]
    public float delayMax = 2;
    [SerializeField]
    public float timeToStart;
    [SerializeField]
    public List<Enemy> enemies = new List<Enemy>();

    private bool spawning;
    public float toNextSpawn = 999;

    public bool done;

    private bool spawningGroup;
    private int groupCountNow;
    private Enemy groupContext;

    public Spawner()
    {
    }

    public void Begin(){
        this.toNextSpawn = timeToStart;
    }

    private void NextDelay()
    {
        this.toNextSpawn = UnityEngine.Random.Range(this.delayMin, this.delayMax);
    }

    private void Spawn()
    {
        float weightTotal = 0;
        foreach (var enemy in enemies) weightTotal += enemy.weightReal;
        // This is a roulette pick: weights 1 and 3 give a total of 4, and a target of 2.5 passes
        // the first entry (accum 1) and stops at the second (accum 4).
        var targetWeight = UnityEngine.Random.value * weightTotal;
        var weightAccum = 0f;

        var index = 0;
        for (index = 0; index < this.enemies.Count; index++) {
          weightAccum += this.enemies[index].weightReal;
          if (targetWeight <= weightAccum) break;
        }

        var chosen = this.enemies[index];
        if (chosen.isGroup) {
            this.spawningGroup = true;
            this.groupCountNow = chosen.groupCount;
            this.groupContext = chosen;
            // Zero makes the next Tick release the first group member at once.
            this.toNextSpawn = 0;
        }
        else {
            SpawnController.Spawn (this.enemies[index].type, this.loc, this.windowIndex);
            this.enemies[index].cap--;
        }
    }

    public void Tick()
    {
        this.toNextSpawn -= Time.deltaTime;
        if (this.spawningGroup) {
            if (this.toNextSpawn <= 0) {
                SpawnController.Spawn (this.groupContext.type, this.loc, this.windowIndex);
                this.toNextSpawn = this.groupContext.groupDelay;
                this.groupCountNow--;
                if (this.groupCountNow <= 0) {
                    // A group uses up one unit of cap only after all of its members are released.
                    this.groupContext.cap--;
                    this.spawningGroup = false;
                    this.NextDelay();
                }
            }
        }
        else if (this.toNextSpawn <= 0) {
            var enemiesPending = 0;
            foreach (var enemy in enemies) {
                enemiesPending += enemy.cap;
            }

            // The first expiry with enemies pending only sets spawning and draws a delay, so the
            // first spawn comes one random delay after timeToStart.
            if (this.spawning && enemiesPending > 0) {
                this.NextDelay();
                this.Spawn();
            }
            else if (enemiesPending > 0) {
                this.NextDelay();
                this.spawning = true;
            }
            else done = true;
        }
    }

    public string GetName(){
        var name = this.name + " " + this.loc;
        if (this.loc == SpawnerLoc.Window) name += " @ " + this.windowIndex;
        return name;
    }

    public Spawner Copy()
    {
        Spawner copy = this.MemberwiseClone() as Spawner;
        copy.enemies = new List<Enemy>(this.enemies);
        for (int i = 0; i < this.enemies.Count; i++)
        {
            copy.enemies[i] = this.enemies[i].Copy();
        }
        return copy;
    }
}
