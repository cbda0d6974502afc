/*
 * Shows either a match effect or a rainbow effect on a pooled object. It hands the object back to
 * BMPool one second after the most recent start call.
 */
using UnityEngine;

public class MatchAnimationHandler : BMRecycler
{
    public GameObject matchEffect;
    public GameObject rainbowEffect;

    public ParticleSystem particle1;
    public ParticleSystem particle2;

    public Color[] matchColors = new Color[] {new Color(0.89411765f, 0, 0.047058824f),
                                                    new Color(0.33333334f, 0.8980392f, 0.21568628f),
                                                    new Color(0.078431375f, 0.21568628f, 0.8901961f),
                                                    new Color(0.99607843f, 0.5882353f, 0.13333334f),
                                                    new Color(0.98039216f, 0, 0.6745098f),
                                                    new Color(0, 0.7254902f, 0.8117647f)};


    /// <summary>
    /// Turns both effects off so only the one activated next is visible. As a Unity message name,
    /// the editor also calls it when the component is reset.
    /// </summary>
    void Reset()
    {
        matchEffect.SetActive(false);
        rainbowEffect.SetActive(false);
    }

    public void DoDataExchange()
    {
    }

    public void StartAnimation(int color)
    {
        Reset();

        matchEffect.SetActive(true);
        // Cancelling first means repeated starts push the pool return to one second after the
        // latest call instead of firing early.
        CancelInvoke("Destroy");
        Invoke("Destroy", 1f);
    }

    public void StartRainbowAnimation()
    {
        Reset();
        rainbowEffect.SetActive(true);
        CancelInvoke("Destroy");
        Invoke("Destroy", 1f);
    }

    private void Destroy()
    {
        BMPool.Abandon(this.gameObject);
    }
}
