/*
 * Shows night progress as a knight marker moving from x1 to x2 with a bar growing behind it, plus
 * a countdown of the waves left. BeginNight sets the wave count and BeginWave starts tracking.
 * Update waits until an enemy is inside the castle, then maps the rest of the wave time onto the
 * bar. End resets the bar and counts one wave down.
 */
using UnityEngine;

public class WaveMeter : MonoBehaviour 
{
    private int waves = 0;
    public Transform knight;
    public Animation knightAnim;
     
    public float x1 = 250f;
    public float x2 = -120f;

    public Transform bar;
    public UILabel waveCountdown;

    public GameObject finalWave;

    public SceneMeta sceneMeta;

    void OnEnable()
    {
        animation.Play("PBar_Enable");
    }

    void OnDisable()
    {
        animation.Play("PBar_Outro");
    }

    private void RefreshCountdown()
    {
        // Shows one less than the stored count, e.g. BeginNight(5) shows 4; End lowers the count
        // and refreshes the label.
        waveCountdown.text = string.Empty + (waves - 1);
    }

    public void ResetBar()
    {
        Vector3 pos = knight.localPosition;
        knight.localPosition = new Vector3(x1, pos.y, pos.z);
        Vector3 scale = bar.localScale;
        scale.x = 0;
        bar.localScale = scale;
    }

    public void BeginNight(int waves)
    {
        this.waves = waves;
        RefreshCountdown();

        knightAnim.Play("PBar_knight_enable");
    }

    public void BeginWave(bool finalWave)
    {
        // Clearing foundt0 makes each wave record its own start point again.
        inProgress = true;
        foundt0 = false;

        animation.Play("PBar_Loop");

        knightAnim.Stop();
        knightAnim.Play("PBar_knight_enable");

        bar.GetComponent<UISprite>().color = Color.green;

        if (finalWave)
        {
            this.finalWave.SetActive(true);

            Audio.Play(Audio.audioIns.finalWave);

        }
    }

    public void End()
    {
        ResetBar();

        waves--;

        RefreshCountdown();
    }

    bool inProgress;

    bool foundt0 = false;
    float t0;

	private void Update() 
    {
        if (inProgress)
        {
            float normWaveTime = sceneMeta.GetActiveController(Game.stageNight).normalizedWaveTime;

            if (foundt0)
            {
                // Rescales progress so the moment an enemy first entered becomes 0 and the end of
                // the wave stays 1; e.g. t0 0.4 and wave time 0.7 give 0.5.
                normWaveTime = (normWaveTime - t0) / (1f - t0);

                // When rescaled progress reaches 1, tracking stops, the knight pulses and the bar
                // turns red.
                if (Jive.Equals(normWaveTime, 1f))
                {
                    inProgress = false;
                    animation.Stop();
                    knightAnim.Play("PBar_knight_pulse");
                    bar.GetComponent<UISprite>().color = Color.red;
                }
                else
                {
                    Vector3 pos = knight.localPosition;
                    // With x1 250, x2 -120 and progress 0.5, xPos is -185, which puts the knight
                    // at 65 and stretches the bar to width 185.
                    float xPos = (x2 - x1) * normWaveTime;
                    knight.localPosition = new Vector3(xPos + x1, pos.y, pos.z);

                    Vector3 scale = bar.localScale;
                    scale.x = Mathf.Abs(xPos);
                    bar.localScale = scale;
                }
            }
            else 
            {
                //if any enemies are in range of the castle, start timing
                if (Character.AnyCharacterInsideCastle())
                {
                    t0 = normWaveTime;

                    // If the first entry happens at the very end of the wave, t0 is moved to 0.5
                    // so the rescaling above divides by 0.5 instead of by zero.
                    if (Jive.Equals(t0, 1.0f))
                    {
                        t0 = 0.5f;
                    }

                    foundt0 = true;
                }
            }
        }
	}
}
