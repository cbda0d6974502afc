/*
 * Switches between two guide visuals. After ShowGuideArea, ShowGuideAreaEmpty or TurnOff, at most
 * one of the two objects is active.
 */
using UnityEngine;

public class GuideArea : BMRecycler 
{
	public GameObject guideArea;
	public GameObject guideAreaEmpty;
	
	public void DoDataExchange() {}
	public void ShowGuideArea()
	{
		this.guideArea.SetActive(true);
		this.guideAreaEmpty.SetActive(false);
	}
	public void ShowGuideAreaEmpty()
	{
		this.guideArea.SetActive(false);
		this.guideAreaEmpty.SetActive(true);
	}
	public void TurnOff()
	{
		this.guideArea.SetActive(false);
		this.guideAreaEmpty.SetActive(false);
	}
}
