using UnityEngine;

/// <summary>
/// A paged scroll area; IScrollPage and IScrollLevel handlers are told of its pages.
/// </summary>
public class tk2dUIScrollPage : MonoBehaviour
{
}
