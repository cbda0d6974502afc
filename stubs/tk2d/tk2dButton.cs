// Stand-in for 2D Toolkit (tk2d): tk2dButton, the older button (its events are declared; nothing here raises them).
using UnityEngine;

public class tk2dButton : MonoBehaviour
{
    public delegate void ButtonHandlerDelegate(tk2dButton source);

    public AudioClip buttonPressedSound;

    public event ButtonHandlerDelegate ButtonDownEvent;
    public event ButtonHandlerDelegate ButtonUpEvent;
}
