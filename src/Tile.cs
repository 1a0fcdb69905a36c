/*
 * Tile kinds stored in one byte each, from 0 (Empty) to 5 (Door).
 */
using UnityEngine;

[ExecuteInEditMode]
public enum Tile : byte
{
    Empty,
    Basic,
    Gap,
    Ladder,
    LadderTop,
    Door
}
