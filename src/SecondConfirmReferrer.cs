using UnityEngine;

/// <summary>
/// Holds the confirmation dialog so other code can reach it through this object's tag.
/// </summary>
public class SecondConfirmReferrer : MonoBehaviour 
{
	public SecondConfirm secondconfirm;
}
