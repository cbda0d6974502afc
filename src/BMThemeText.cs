/*
 * Themes a Unity TextMesh by sending the theme color to the mesh. Active state and offset come
 * from the base.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class BMThemeText : BMThemeBase {
		
	TextMesh textMesh;
	
	[HideInInspector]
	public ThemeItem[] themeItems;
	
	public override ThemeItem[] ThemeItems{
		get{
			return themeItems;
		}
		
		set{
			themeItems = value;
		}
	}
	
	public override Color Color{
		get{ return textMesh.color; }
		set{ textMesh.color = value; }
	}
	
	protected override void Awake()
	{	
		base.Awake ();
		
		textMesh = GetComponent<TextMesh>();
	}	
}
