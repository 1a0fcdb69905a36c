using UnityEngine;

/// <summary>
/// Sits on the object tagged "IAPLoadingReferrer" so code in any scene can reach the purchase
/// loading indicator through Jive.iapLoading, even while the indicator itself is inactive.
/// </summary>
public class IAPLoadingReferrer : MonoBehaviour {
	public GameObject loading;
}
