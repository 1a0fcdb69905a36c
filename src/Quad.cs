/*
 * Plain quad data: four Vector3 points, four Vector2 coordinates, a normal and three flags.
 */
using UnityEngine;

[ExecuteInEditMode]
public struct Quad
{
	public bool normalDefined, uvDefined, ccw;
	public Vector3 pll, pul, pur, plr;
	public Vector2 uvll, uvul, uvur, uvlr;
	public Vector3 normal;
}
