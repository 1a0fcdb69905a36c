/*
 * Lets a component expose one world-space point, as Character does with its collider center.
 */
using UnityEngine;

public interface Center
{
	Vector3 Center ();
}
