using UnityEngine;

public class CrownsEarnedLabel : MonoBehaviour {
    // Use this for initialization
    void Start() {
        // Shows the crown count once, at start. Later changes are not reflected.
        GetComponent<UILabel>().text = "x" + SceneMeta.countCrowned;
    }
}
