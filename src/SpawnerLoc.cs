/*
 * Four serializable spawner locations, implicitly numbered 0 to 3 in declared order.
 */
using System;
using UnityEngine;

[Serializable]
public enum SpawnerLoc
{
	Door,
	Window,
	LadderLeft,
	LadderRight
}
