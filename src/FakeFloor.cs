/*
 * Builds a floor cross-section mesh from a given quad and shows either the small or the large
 * rubble. Destroy spawns an explosion before removing the object.
 */
using UnityEngine;

public class FakeFloor : MonoBehaviour
{
	public GameObject smallRubble;
	public GameObject largeRubble;
	
	public void Initialize(Quad q, bool isSmallRubble)
	{
		GetComponent<MeshFilter>().sharedMesh = Quads.MakeMesh(q, Quads.GetQuad(QuadID.floorCrossSection, Colors.none), Vector3.zero, -Castle.floorCrossSecOffset);
		if(isSmallRubble)
			smallRubble.SetActive(true);
		else
			largeRubble.SetActive(true);
	}
	
	public void Destroy()
	{
		Game.Explosion(transform.position);
		Destroy(gameObject);
	}
}
