// Stand-in for 2D Toolkit (tk2d): tk2dButton, the older button whose events the host raises with SimulateClick (stand-in only).
using UnityEngine;

public class tk2dButton : MonoBehaviour
{
    public delegate void ButtonHandlerDelegate(tk2dButton source);

    public AudioClip buttonPressedSound;

    public event ButtonHandlerDelegate ButtonDownEvent;
    public event ButtonHandlerDelegate ButtonUpEvent;

    // Stand-in only: the button goes down, then comes up.
    public void SimulateClick()
    {
        if (ButtonDownEvent != null)
            ButtonDownEvent(this);
        if (ButtonUpEvent != null)
            ButtonUpEvent(this);
    }
}
