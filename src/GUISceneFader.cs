/*
 * Draws a full-screen tinted overlay in OnGUI whenever fadeColor has alpha above zero. FadeIn and
 * FadeOut tween fadeColor with HOTween toward transparent black or toward black at the given
 * alpha, and they create the singleton first if needed.
 */
using UnityEngine;

public class GUISceneFader : SingletonMonoBehaviour<GUISceneFader> {
	
	GUIStyle backgroundStyle;
	public Color fadeColor = new Color(0, 0, 0, 0.3f);
	
	void Start () {
		backgroundStyle = new GUIStyle ();
		// The texture is black, and the actual tint comes from GUI.color in OnGUI.
		backgroundStyle.normal.background = SeltaVex.BMTool.CreateDummyTexture (32, 32, Color.black);
	}
	
	public static void ValidateInstance(){
		if (Instance==null)		
			PriveLio.GameObjectExt.CreateTemporaryGameObjectWithComponent<GUISceneFader>();
	}
	
	public static void FadeIn(float sec){
		ValidateInstance();
		Holoville.HOTween.HOTween.To( Instance, sec, "fadeColor", new Color(0, 0, 0, 0) );
	}
	
	public static void FadeOut(float sec, float alpha){
		ValidateInstance();
		Holoville.HOTween.HOTween.To( Instance, sec, "fadeColor", new Color(0, 0, 0, alpha) );
	}
	
	void OnGUI(){
		if (fadeColor.a > 0f)
		{
			GUI.color = fadeColor;
			GUI.depth = -1000;
			// The rectangle starts 10 pixels off-screen to cover the top and left edges, and depth
			// -1000 places it above OnGUI content with higher depth.
			GUI.Label(new Rect(-10, -10, Screen.width + 10, Screen.height + 10), (Texture)null, backgroundStyle);
		}
	}
}
