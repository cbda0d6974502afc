using UnityEngine;

/// <summary>
/// StartAnimation schedules the object's destruction after 2 seconds, and OnDisable destroys it
/// sooner if it is turned off first.
/// </summary>
public class PaintMatchEffectHandler : BMRecycler 
{
    public void DoDataExchange()
    {
    }

    public void StartAnimation()
    {
        Invoke("Destroy", 2f);
    }

    void Destroy()
    {
        Object.Destroy(gameObject);
    }

    void OnDisable()
    {
        if (this != null)
            GameObject.Destroy(this.gameObject);
    }
}
