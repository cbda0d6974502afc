/*
 * Themes a tk2dTextMesh by sending the base Color to the text mesh color. Active state and offset
 * come from the base.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dTextMesh))]
public class BMThemeTK2DText : BMThemeBase {
		
	tk2dTextMesh textMesh;
	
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
		
		// This is fetched in Awake, which runs before OnEnable registers the component, so Change
		// can already set Color.
		textMesh = GetComponent<tk2dTextMesh>();
	}	
}
