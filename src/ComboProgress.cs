/*
 * Shows combo progress as a gauge line that slides from y -0.8 to 0.8 as the pop combo nears the
 * needed count. It also has a full marker, an arrow toggle and a floating combo label. Once the
 * gauge is full, SetGauge ignores further calls until InitGauge resets it.
 */
using UnityEngine;
using Holoville.HOTween;

public class ComboProgress : MonoBehaviour {

    public GameObject gaugeFull;
    public GameObject gaugeLine;
    public GameObject arrow;
    public TMPro.TextMeshPro comboText;
    /// <summary>
    /// Set when the gauge reaches full; only InitGauge clears it.
    /// </summary>
    private bool isFullGauge;
   

    public void InitGauge()
    {
        // Tweens are killed by target so that one still running cannot overwrite the reset
        // position.
        HOTween.Kill(gaugeLine.transform);
        if(comboText != null) {
            HOTween.Kill(comboText.transform);
            comboText.gameObject.SetActive(false);
        }
        gaugeFull.SetActive(false);
        gaugeLine.transform.localPosition = new Vector3(0, -0.8f, -1.5f);
        isFullGauge = false;
        arrow.SetActive(false);
    }

    public void SetGauge(int comboCount, int popCombo)
    {
        // A zero pop combo leaves the gauge where it is.
        if(popCombo == 0) return;
        if(isFullGauge) return;

        // The new slide starts from wherever the line currently is.
        HOTween.Kill(gaugeLine.transform);
        if(popCombo >= comboCount)
        {
            BMSoundHelper.Play("16_charging Booster max");
            gaugeFull.SetActive(true);
        }
        else
        {
            BMSoundHelper.Play("54_common fill");
        }
        // Example: comboCount 5 and popCombo 2 give 0.4, so the height is -0.8 + 0.64 = -0.16. A
        // popCombo of 7 clamps to 1, giving 0.8. A comboCount of 0 divides to infinity and also
        // clamps to 1.
        float comboPercent = Mathf.Min(1, (float)popCombo / (float)comboCount);
        float gaugeHeight = -0.8f + (1.6f * comboPercent);
        
        if(comboPercent >= 1)
        {
            isFullGauge = true;
        }
        
        Vector3 gaugeLocalPos = new Vector3(0, gaugeHeight, -1.5f);
        HOTween.To(gaugeLine.transform, 0.3f, new TweenParms()
            .Prop("localPosition", gaugeLocalPos)
        );

        // The label shows only for combos above one. It rises to y 2.2 in 0.5 s, stays until 1 s,
        // drops back by 1.5 s and then hides.
        if(comboText != null && popCombo > 1)
        {
            HOTween.Kill(comboText.transform);
            comboText.text = string.Format("Combo\n x{0}", popCombo);
            comboText.transform.localPosition = new Vector3(0, 0f, 3f);
            comboText.gameObject.SetActive(true);
            Sequence sequence = new Sequence(new SequenceParms()
                .OnComplete(() => 
                {
                    comboText.gameObject.SetActive(false);
                })
            );
            // 위치 이동.
            sequence.Insert(0, HOTween.To(comboText.transform, 0.5f, new TweenParms()
                .Prop("localPosition", new Vector3(0, 2.2f, 3))
            ));
            sequence.Insert(1, HOTween.To(comboText.transform, 0.5f, new TweenParms()
                .Prop("localPosition", new Vector3(0, 0f, 3))
            ));
            
            sequence.Play();
        }
    }

    public void SetArrow(bool isActive)
    {
        arrow.SetActive(isActive);
    }


}
