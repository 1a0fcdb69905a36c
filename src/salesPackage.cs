using UnityEngine;

/// <summary>
/// Sales package popup. PackageIcon sets isShow when it opens the popup; while it is set the
/// sign-in and mail icons ignore clicks.
/// </summary>
public class salesPackage : MonoBehaviour {
    public bool isShow;

    void OnDisable() {
        // Cleared on close so the sign-in and mail icons accept clicks again.
        isShow = false;
    }
}
