/*
 * Spreads objects sideways along z. Each mobile Spreader keeps a left and a right neighbour, which
 * start as the static wall or door anchors, and collisions swap in nearer Spreaders. Update aims
 * each one at the midpoint of its neighbours' z, and LateUpdate eases the drawn position toward
 * that target.
 */
using UnityEngine;

public class Spreader : MonoBehaviour
{
    private const float speed = 20;
    private const float yPerZ = 0.31277534f;
    private const float doorWidth = 1;

    /// <summary>
    /// Reciprocal of the parent's x scale, so local offsets are set in unscaled units; it stays
    /// zero unless the Spreader is mobile and has a parent.
    /// </summary>
    private float rootScaleAdjust;

    private static Spreader lWall;
    private static Spreader rWall;
    private static Spreader lDoor;
    private static Spreader rDoor;
    public Spreader lNei;
    public Spreader rNei;
    public bool door;

    public bool yOffsetEnable = true;
    public bool mobile = true;

    public float yRest;
    public float z;
    private float zNew;
    private float zInterTo;
    private float zInter;

    void OnEnable(){
        if (this.door) {
            this.lNei = lDoor;
            this.rNei = rDoor;
        }
        else {
            this.lNei = lWall;
            this.rNei = rWall;
        }

        if (this.mobile && this.transform.parent) {
            this.rootScaleAdjust = 1 / Mathf.Abs (this.transform.parent.localScale.x);
        }
    }

    /// <summary>
    /// Creates the four fixed anchors once: walls at ±1.5, doors at ±0.3. OnEnable copies these
    /// anchors as neighbours, so this must run before mobile Spreaders are enabled.
    /// </summary>
    public static void Initialize(){
        if (lWall == null) {
            var lWallObject = new GameObject();
            lWall = lWallObject.AddComponent<Spreader>();
            lWall.z = -1.5f;
            lWall.mobile = false;

            var rWallObject = new GameObject();
            rWall = rWallObject.AddComponent<Spreader>();
            rWall.z = 1.5f;
            rWall.mobile = false;

            var lDoorObject = new GameObject();
            lDoor = lDoorObject.AddComponent<Spreader>();
            lDoor.z = -doorWidth * 0.3f;
            lDoor.mobile = false;
            lDoor.door = true;

            var rDoorObject = new GameObject();
            rDoor = rDoorObject.AddComponent<Spreader>();
            rDoor.z = doorWidth * 0.3f;
            rDoor.mobile = false;
            rDoor.door = true;
        }
    }

    void OnCollisionExit(Collision col){
        var spreader = col.collider.GetComponent<Spreader>();
        // When contact with a neighbour ends, that side falls back to its anchor, so the midpoint
        // target widens again.
        if (spreader == this.lNei) this.lNei = this.door ? lDoor : lWall;
        else if (spreader == this.rNei) this.rNei = this.door ? rDoor : rWall;
    }

    void OnCollisionStay(Collision col){
        var spreader = col.collider.GetComponent<Spreader>();
        // At equal z, a coin flip decides which side the other Spreader is offered; otherwise a
        // lower z is offered as the left neighbour and a higher z as the right.
        if (spreader != this.lNei && spreader != this.rNei) {
            if (Jive.Equals (this.z, spreader.z)) {
                if (Random.value < 0.5f) {
                    if (! TryReplaceLNei (spreader)) TryReplaceRNei (spreader);
                }
                else {
                    if (! TryReplaceRNei (spreader)) TryReplaceLNei (spreader);
                }
            }
            else if (this.z > spreader.z) {
                TryReplaceLNei (spreader);
            }
            else {
                TryReplaceRNei (spreader);
            }
        }
    }

    /// <summary>
    /// Accepts nei only if it is nearer in z than the current right neighbour, and links both ways
    /// by making this Spreader its left neighbour.
    /// </summary>
    private bool TryReplaceRNei(Spreader nei){
        var oldDiff = Mathf.Abs (this.z - this.rNei.z);
        var newDiff = Mathf.Abs (this.z - nei.z);
        if (newDiff < oldDiff) {
            this.rNei = nei;
            nei.lNei = this;
            return true;
        }
        return false;
    }

    private bool TryReplaceLNei(Spreader nei){
        var oldDiff = Mathf.Abs (this.z - this.lNei.z);
        var newDiff = Mathf.Abs (this.z - nei.z);
        if (newDiff < oldDiff) {
            this.lNei = nei;
            nei.rNei = this;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Resets z to 0 and rebinds to the door or wall anchors, dropping any neighbours picked up
    /// from collisions.
    /// </summary>
    public void EnableDoor(bool enable){
        this.z = 0;
        this.door = enable;
        if (this.door) {
            this.lNei = lDoor;
            this.rNei = rDoor;
        }
        else {
            this.lNei = lWall;
            this.rNei = rWall;
        }
    }

    void Update(){
        if (this.mobile) {
            float lz = this.lNei.z;
            float rz = this.rNei.z;
            // Left -1.5 and right 0.5 give -0.5. z itself changes only in LateUpdate, so every
            // Spreader reads its neighbours' z before any of them move this frame.
            this.zNew = (this.lNei.z + this.rNei.z) / 2f;
        }
    }

    void LateUpdate(){
        if (this.mobile) {
            this.z = this.zNew;
            var zDiff = this.z - this.zInter;
            var maxChange = speed * Time.deltaTime;
            // Moves by zDiff times deltaTime, capped at speed times deltaTime, then clamps zInter
            // to ± the magnitude of the parent's x scale.
            this.zInter += Mathf.Clamp (zDiff * Time.deltaTime, -maxChange, maxChange);
            this.zInter = Mathf.Max (-1 / this.rootScaleAdjust, this.zInter);
            this.zInter = Mathf.Min (1 / this.rootScaleAdjust, this.zInter);
            var yClipOffset = this.yRest + (yOffsetEnable && ! this.door ? -this.zInter * yPerZ : 0);
            this.transform.localPosition = new Vector3 (0, yClipOffset, this.zInter) * this.rootScaleAdjust;
        }
    }

    public void Disable(){
        Destroy (this.GetComponent<Collider>());
        Destroy (this.GetComponent<Rigidbody>());
    }
}
