/*
 * Tints a target object while a tk2dButton is held. Awake subscribes to the button's down and up
 * events and caches whichever color-bearing components the target carries, and Start records the
 * current color. A press applies the down color, optionally a random pick from six. A release
 * applies either the recorded color or a fixed up color, and every cached component that exists
 * gets the same color.
 */
using UnityEngine;

public class ColorButton : MonoBehaviour
{
	public tk2dButton button;

	public GameObject targetObject;

	public bool upColorOriginal;

	public Color downColor = Color.white;

	public Color upColor = Color.white;

	public Color originalColor = Color.white;

	private tk2dSprite sprite;

	private tk2dSlicedSprite slicedSprite;

	private tk2dTextMesh textMesh;

	private PlaneRoundSpotObject planeRound;

	private PlaneMeshObject planeMesh;

	private static Color[] colors = new Color[6]
	{
		Color.red,
		Color.green,
		Color.blue,
		Color.cyan,
		Color.magenta,
		Color.yellow
	};

	public bool randomColor;

	private void Awake()
	{
		button.ButtonDownEvent += OnMsgButtonDown;
		button.ButtonUpEvent += OnMsgButtonUp;
		sprite = targetObject.GetComponent<tk2dSprite>();
		slicedSprite = targetObject.GetComponent<tk2dSlicedSprite>();
		textMesh = targetObject.GetComponent<tk2dTextMesh>();
		planeRound = targetObject.GetComponent<PlaneRoundSpotObject>();
		planeMesh = targetObject.GetComponent<PlaneMeshObject>();
		// Picking here as well as on each press means downColor already holds a random color
		// before the first press.
		if (randomColor)
		{
			downColor = colors[UnityEngine.Random.Range(0, colors.Length)];
		}
	}

	private void Start()
	{
		SetOriginalColor();
	}

	public void SetOriginalColor()
	{
		// When several components are present, later checks overwrite earlier ones, so planeMesh's
		// color wins over planeRound, textMesh, slicedSprite and sprite.
		if (null != sprite)
		{
			originalColor = sprite.color;
		}
		if (null != slicedSprite)
		{
			originalColor = slicedSprite.color;
		}
		if (null != textMesh)
		{
			originalColor = textMesh.color;
		}
		if (null != planeRound)
		{
			originalColor = planeRound.color;
		}
		if (null != planeMesh)
		{
			originalColor = planeMesh.color;
		}
	}

	private void OnMsgButtonDown(tk2dButton button)
	{
		if (randomColor)
		{
			downColor = colors[UnityEngine.Random.Range(0, colors.Length)];
		}
		ChangeColor(downColor);
	}

	private void OnMsgButtonUp(tk2dButton button)
	{
		if (upColorOriginal)
		{
			ChangeColor(originalColor);
		}
		else
		{
			ChangeColor(upColor);
		}
	}

	private void ChangeColor(Color tempColor)
	{
		if (null != sprite)
		{
			sprite.color = tempColor;
		}
		if (null != slicedSprite)
		{
			slicedSprite.color = tempColor;
		}
		if (null != textMesh)
		{
			textMesh.color = tempColor;
			// Commit is called so the text mesh shows the new color.
			textMesh.Commit();
		}
		if (null != planeRound)
		{
			planeRound.color = tempColor;
		}
		if (null != planeMesh)
		{
			planeMesh.color = tempColor;
		}
	}
}
