/*
 * Base for components that restyle their GameObject by theme name. Each one registers with BMTheme
 * when enabled, and Change looks up the matching ThemeItem to toggle the object, set its color and
 * shift its position. Subclasses supply the item array and the color target, and add their own
 * changes once the base succeeds.
 */
using UnityEngine;

[System.Serializable]
public class ThemeItem
{
	public string themeName;
	public bool enabled = true;
	public Color color = Color.white;
	public Vector2 offset;
}

public abstract class BMThemeBase : MonoBehaviour {
	public bool useOffset;
	
	protected Vector3 orgPos;
	
	public string ThemeName { get; private set; }
	
	public virtual Color Color{
		get{ return default(Color); }
		set{ }
	}
	
	public abstract ThemeItem[] ThemeItems{
		get;
		set;
	}
	
	protected virtual void Awake(){	
		// The starting position is stored so that offsets apply from it instead of adding up over
		// repeated changes.
		orgPos = transform.localPosition;
	}
	
	void OnEnable(){
		BMTheme.Instance.Register( this );
	}
	
	/// <summary>
	/// Removal happens only on destroy, so an object hidden by a theme stays registered and can be
	/// shown again by a later theme.
	/// </summary>
	void OnDestroy(){			
		BMTheme.Instance.Unregister( this );
	}
	
	public virtual bool Change( string themeName ){
		ThemeName = themeName;
		
		ThemeItem themeItem = GetThemeItem( themeName );
		
		if( themeItem == null ) return false;
		
		gameObject.SetActive (themeItem.enabled);
		
		// A disabled theme entry hides the object and returns false, so subclasses skip their own
		// changes.
		if( !gameObject.activeSelf ) return false;
		
		Color = themeItem.color;
		
		if( useOffset )
		{
			Vector3 pos = orgPos;
			pos.x += themeItem.offset.x;
			pos.y += themeItem.offset.y;			
			
			transform.localPosition = pos;
		}
		
		return true;
	}
		
	public virtual void ResetTheme(){
		if( ThemeName == null ){
			Debug.Log ("ThemeName is null.");
			return;
		}
		
		Change (ThemeName);
	}
	
	protected ThemeItem GetThemeItem( string themeName ){
		
		if( ThemeItems == null ) return null;
		
		foreach( ThemeItem themeItem in ThemeItems){		
			if( themeItem != null && themeItem.themeName == themeName )
			return themeItem;
		}
		
		return null;
	}
}
