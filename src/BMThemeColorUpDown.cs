/*
 * Themes a tk2dUIColorUpDown by setting its up and down colors for each theme and then sending it
 * an OnChangeTheme message. Color is a no-op here, so the base color step has no effect.
 */
using UnityEngine;
using System;

[System.Serializable]
public class ThemeItemColorUpDown : ThemeItem
{	
	public Color downColor = Color.white;
}

[RequireComponent(typeof(tk2dUIColorUpDown))]
public class BMThemeColorUpDown : BMThemeBase {
	
	public override Color Color{
		get{ return default(Color); }
		set{ }
	}
	
	[HideInInspector]
	public ThemeItemColorUpDown[] themeItems;
	
	public override ThemeItem[] ThemeItems{
		get{
			if( themeItems == null ) return null; 
			
			return Array.ConvertAll<ThemeItemColorUpDown, ThemeItem>( themeItems, (item) => item );
		}
		
		set{
			
			if( value == null ) { 
				themeItems = null; 
				return; 
			}
			
			// Entries that are not ThemeItemColorUpDown become null through the as cast, and
			// GetThemeItem skips null entries.
			themeItems = Array.ConvertAll( value, (item)=>item as ThemeItemColorUpDown );
		}
	}
		
	
	tk2dUIColorUpDown colorUpDown;
	
	protected override void Awake()
	{	
		base.Awake ();
		
		colorUpDown = GetComponent<tk2dUIColorUpDown>();
	}
	
	public override bool Change( string themeName )
	{
		if( !base.Change (themeName) ) return false;
	
		ThemeItemColorUpDown themeItem = GetThemeItem (themeName) as ThemeItemColorUpDown;
			
		if( themeItem == null ) return false;
		
		colorUpDown.UpColor = themeItem.color;
		colorUpDown.downColor = themeItem.downColor;
		
		// DontRequireReceiver means nothing fails if no component handles OnChangeTheme.
		colorUpDown.SendMessage( "OnChangeTheme",null, SendMessageOptions.DontRequireReceiver );
		
		return true;
	}
}
