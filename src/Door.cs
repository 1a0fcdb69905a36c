/*
 * Places a doorway construct. Refresh turns enterFromSide into a direction, shows the matching
 * fade, puts one torch in front and one behind, and caches a position whose x is the wall center
 * of the construct's origin tile. enterFrom, enterThrough and both side tests measure from that
 * cached position, so Refresh must run before they are used.
 */
using UnityEngine;

public class Door : MonoBehaviour
{
	public enum Side
	{
		left,
		right,
	}

	const float torchOffset = 0.02f;
	public const float enterFromOffset = 0.75f;

	public Construct neighbor;
	public GameObject fadeL;
	public GameObject fadeR;
	public Transform torchL;
	public Transform torchR;
	public Transform betweenTrans;
	public float dir;
	private Vector3 pos;
	public Side enterFromSide;

	public Vector3 between    { get { return betweenTrans.position; } }
	public Vector3 enterFrom  { get { return pos + new Vector3(dir * -enterFromOffset, 0, 0); } }
	public Vector3 enterThrough { get { return pos + new Vector3(dir * 1.5f, 0, 0); } }

	/// <summary>
	/// dir is 1 when entering from the left. For example, with dir 1, a position left of enterFrom
	/// gives a positive sign, so it counts as the start side.
	/// </summary>
	public bool IsOnStartSide(Vector3 position) { return Mathf.Sign(enterFrom.x - position.x) == dir; }
	public bool IsOnEndSide  (Vector3 position) { return Mathf.Sign(     pos.x - position.x) == -dir; }

	public Coords GetNeighborCoords()
	{
		return neighbor.GetOrigin();
	}

	public void Refresh()
	{
		Coords refCoords = GetComponent<Construct>().GetOrigin();
	
		dir = enterFromSide == Side.left ? 1 : -1;
		if(dir == -1)
		{
			// Hide others, show left
			fadeL.SetActive(true);
			fadeR.SetActive(false);
			
			SetTorchFront(torchL);
			SetTorchBack(torchR);
		}
		else
		{
			// Hide others, show right
			fadeL.SetActive(false);
			fadeR.SetActive(true);
			
			SetTorchBack(torchL);
			SetTorchFront(torchR);
		}
		
		pos = transform.position;
		pos.x = Castle.GetWallCenter(refCoords).x;
	}
	
	void SetTorchFront(Transform torch)
	{
		var tp = torch.localPosition;
		tp.z = -1;
		torch.localPosition = tp;
	}
	void SetTorchBack(Transform torch)
	{
		var tp = torch.localPosition;
		tp.z = -torchOffset;
		torch.localPosition = tp;
	}
}
