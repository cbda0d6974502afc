/*
 * Themes a tk2d sprite. Besides color and offset, it moves the sprite to the theme's collection
 * and keeps the current sprite name unless the theme entry gives another one. Setting
 * dontChangeSprite limits it to color and offset.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ThemeItemSprite : ThemeItem
{
	public tk2dSpriteCollectionData collection;
	public string spriteName = "";
}

[RequireComponent(typeof(tk2dBaseSprite))]
public class BMThemeSprite : BMThemeBase {
	[HideInInspector]
	public bool dontChangeSprite;
	
	[HideInInspector]
	public ThemeItemSprite[] themeItems;
	
	tk2dBaseSprite sprite;
	
	public override Color Color{	
		get{ return sprite.color; } 
		set{ sprite.color = value; }
	}
	
	public override ThemeItem[] ThemeItems{
		get{
			if( themeItems == null ) return null; 
			
			return Array.ConvertAll<ThemeItemSprite, ThemeItem>( themeItems, (item) => item );
		}
		
		set{
			
			if( value == null ) { 
				themeItems = null; 
				return; 
			}
			
			// Entries that are not ThemeItemSprite become null and are skipped by GetThemeItem.
			themeItems = Array.ConvertAll( value, (item)=>item as ThemeItemSprite );
		}
	}
		
	
	protected override void Awake()
	{	
		base.Awake ();
		
		sprite = GetComponent<tk2dBaseSprite>();
	}
	
	public override bool Change( string themeName )
	{		
		if( !base.Change (themeName) ) return false;
	
		ThemeItemSprite themeItem = GetThemeItem (themeName) as ThemeItemSprite;
		
		if( themeItem == null ) return false;
		
		if( !dontChangeSprite ){
			// The current name is read before swapping so the sprite with the same name is looked
			// up in the new collection.
			string spriteName = sprite.Collection.spriteDefinitions[sprite.spriteId].name;
			
			if( !string.IsNullOrEmpty(themeItem.spriteName) )
				spriteName = themeItem.spriteName;
			
			sprite.SetSprite (themeItem.collection, spriteName);
		}
		
		return true;
	}
}
