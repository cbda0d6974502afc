/*
 * Themes an object only by active state and offset, because Color keeps the base no-op.
 */
using UnityEngine;

public class BMThemeDefault : BMThemeBase 
{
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
}
