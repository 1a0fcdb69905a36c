/*
 * Older knight spawner. Once level time passes delayEntry, it counts a random delay down on each
 * physics step, and the delay range narrows from the begin values toward the end values. Each
 * expiry first starts the queued characters in order, then instantiates new knights.
 */
using UnityEngine;

public class SpawnerOld : MonoBehaviour
{
    private const int queueLength = 3;
    private int queueIndex;

    public Transform knightProto;
    public Transform window;
    public Transform ground;

    public float timeToEnd = 1;
    public float delayMinBegin;
    public float delayMaxBegin = 1;
    public float delayMinEnd;
    public float delayMaxEnd = 1;
    public float delayEntry = 1;
    public float delayWindow = 1;
    private float delay;

    public float windowProb = 1;

    public Character[] queue = new Character[queueLength];

    void FixedUpdate(){
        var now = Time.timeSinceLevelLoad;

        if (now >= this.delayEntry) {
            this.delay -= Time.deltaTime;

            if (this.delay <= 0) {
                // Progress from 0 to 1 toward timeToEnd; e.g. now 2, delayEntry 1 and timeToEnd 6
                // give 0.5, halfway between the begin and end delay ranges.
                var normalizedTime = Mathf.Clamp ((now + this.delayEntry) / this.timeToEnd, 0, 1);
                var delayMin = Mathf.Lerp (this.delayMinBegin, this.delayMinEnd, normalizedTime);
                var delayMax = Mathf.Lerp (this.delayMaxBegin, this.delayMaxEnd, normalizedTime);
                this.delay = Random.Range (delayMin, delayMax);

                if (this.queueIndex < queueLength) {
                    var character = this.queue[this.queueIndex];
                    character.Go();
                    this.queueIndex++;
                }
                else {
                    var spawn = Instantiate (this.knightProto) as Transform;
                    // Window spawns are possible only after delayEntry plus delayWindow, and then
                    // only with chance windowProb.
                    spawn.position = now > this.delayEntry + this.delayWindow ? (Random.value < this.windowProb ? this.window.position : ground.position) : ground.position;
                    spawn.GetComponent<Character>().Go ();
                }
            }
        }
    }
}
