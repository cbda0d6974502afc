/*
 * Keeps the current theme name in a persisted settings asset and passes each change to every
 * registered themed component. The shared instance is loaded on first use from Resources, or
 * created empty if no asset is found, and the static helper forwards its calls to that instance.
 * Components register themselves and get the current theme straight away if one is set. They are
 * called again whenever ThemeName changes. GetCollection maps a sprite collection in one theme to
 * the collection at the same array position in another theme.
 */
using UnityEngine;
using PriveLio;
using System.Collections.Generic;

public static class BMThemeHelper
{
	public static string ThemeName {
		get{
			return BMTheme.Instance.ThemeName;
		}
		set{
			BMTheme.Instance.ThemeName = value;
		}
	}
	
	public static bool ContainsTheme( string themeName )
	{
		return BMTheme.Instance.ContainsTheme (themeName);
	}
}

[System.Serializable]
public class ThemeInfo
{
	public string themeName;
	public tk2dSpriteCollectionData[] collections;
}

public class BMTheme : ScriptableObject 
{
	private const string themeSettingsAssetName = "BMThemeSettings";
	private const string themeSettingsPath = "Resources";
	private const string themeSettingsAssetExtension = ".asset";
	
	private static BMTheme instance;
	
	public static BMTheme Instance
	{
		get
		{					
			if( instance == null)
			{				
				// Resources.Load looks the asset up by name, so the settings asset has to be named
				// BMThemeSettings inside a Resources folder.
				instance = Resources.Load( themeSettingsAssetName) as BMTheme;
			
				if (instance == null){
					// If not found, autocreate the asset object.
					instance = ScriptableObject.CreateInstance<BMTheme>();
				}
			}
			return instance;
		}
	}
	
	List<BMThemeBase>	themeItems = new List<BMThemeBase>();
	
	string currentThemeName = null;
	
	public string ThemeName{
		get{
			return currentThemeName;
		}
		
		set{	
			// Assigning the name that is already current does nothing, so components are not
			// themed again.
			if( currentThemeName == value ) return;
			
			currentThemeName = value;
			
			Change( currentThemeName );
		}
	}
	
	public ThemeInfo[] themeInfos;
	
	void OnEnable()
	{
		DontDestroyOnLoad(this);
		
		// If no theme has been chosen yet, the first entry becomes current; for example,
		// themeInfos {"Dark","Light"} gives "Dark". This is not broadcast, because components
		// receive it when they register.
		if( currentThemeName == null &&  themeInfos != null && themeInfos.Length != 0 ) currentThemeName = themeInfos[0].themeName;
	}
	
	public void Register( BMThemeBase themeItem  )
	{
		// The duplicate check matters because components register on every OnEnable but unregister
		// only on destroy.
		if( !themeItems.Contains (themeItem) ) themeItems.Add ( themeItem );
		
		if( !string.IsNullOrEmpty(ThemeName) ) themeItem.Change (ThemeName);
	}
	
	public void Unregister( BMThemeBase themeItem  )
	{
		themeItems.Remove (themeItem);
	}
	
	public bool ContainsTheme( string themeName)
	{
		bool contains = false;
		
		if( themeInfos == null) return contains;
			
		foreach( ThemeInfo info in themeInfos	)
		{
			if( info == null ) continue;
			if( info.themeName == themeName  ) 
			{
				contains = true;
				break;
			}
		}
		
		return contains;
	}
	
	public tk2dSpriteCollectionData GetCollection( string themeName, tk2dSpriteCollectionData currentCollection )
	{		
		tk2dSpriteCollectionData foundCollection = currentCollection;
		
		if( themeInfos == null) 
		{
			Debug.LogWarning( "Can't find theme item."  );	
			return foundCollection;
		}
				
		// Collections are matched by position. If the current collection is at index 2 in any
		// theme, the result is index 2 of the target theme, so every theme must list its
		// collections in the same order.
		int collectionIndex = -1;
		
		foreach( ThemeInfo info in themeInfos	)
		{						
			for( int i=0; i<info.collections.Length; i++ )
			{
				if( currentCollection == info.collections[i])
				{
					collectionIndex = i;
					break;
				}
			}
			
			if( collectionIndex != -1 ) break;
		}
		
		// If the current collection is in no theme, or the target theme name is not found, the
		// input collection is returned unchanged.
		if( collectionIndex == -1 )
		{
			Debug.LogWarning( "Can't find pair theme collection." );
			return foundCollection;
		}
		
		foreach( ThemeInfo info in themeInfos	)
		{
			if( info.themeName == themeName  )
			{
				foundCollection = info.collections[collectionIndex];
				break;
			}
		}
		
		return foundCollection;		
	}
	
	void Change( string themeName )
	{
		foreach( BMThemeBase item in themeItems )
		{
			item.Change (themeName);
		}
	}
}
