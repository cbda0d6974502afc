using UnityEngine;

/// <summary>
/// A progress bar's value, 0 to 100 (callers may pass more). Its bar art is not part of this build.
/// </summary>
public class tk2dProgress : MonoBehaviour
{
    public float Percent { get; set; }
}
