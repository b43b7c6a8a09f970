/*
 * A fixed food truck mission building with instanceId -6 that can't be moved or stored. It opens
 * the mission page when tapped outside edit mode and visits once the mission list has loaded.
 * State names are played on the animators of every coordinate node. HideContent disables those
 * animators and hides the listed objects, and StartUnlock enables the animators again and plays
 * unlockState.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FoodTruckMissionDecoration : Decoration
{
	private MainScene mainScene;

	/// <summary>
	/// State name played on every node at Init.
	/// </summary>
	public string unlockedState;

	/// <summary>
	/// State name played by StartUnlock after the node animators are enabled again.
	/// </summary>
	public string unlockState;

	public List<GameObject> listHideObj = new List<GameObject>();

	protected override void Awake()
	{
		base.Awake();
		instanceId = -6;
		mainScene = UnityEngine.Object.FindObjectOfType<MainScene>();
	}

	public void Init(int _x = 0, int _y = 0, DecorationDirection _dir = DecorationDirection.None)
	{
		Init(_x, _y, _dir, true, true);
		movable = false;
		storable = false;
		SetAnimatiorState(unlockedState);
	}

	public override void OnClick()
	{
		base.OnClick();
		if (!mainScene.mapController.isEditMode && !mainScene.mapController.isVisitScene && Singleton<GameDataManager>.Instance.userData.listFoodTruckMission != null)
		{
			mainScene.OpenPage(SolneNo.UI_Page.PageManager.pageResourcesPath + "FoodTruckMissionPage");
		}
	}

	public void SetAnimatiorState(string state)
	{
		foreach (IsoTools.IsoObject isoObj in isoObjList)
		{
			foreach (CoordinateNode node in dictCoordinates[isoObj])
			{
				node.SetAnimatiorState(state);
			}
		}
	}

	public void HideContent()
	{
		foreach (IsoTools.IsoObject isoObj in isoObjList)
		{
			foreach (CoordinateNode node in dictCoordinates[isoObj])
			{
				foreach (Animator animator in node.animatorList)
				{
					animator.enabled = false;
				}
			}
		}
		// The listed objects are not shown again by StartUnlock.
		for (int i = 0; i < listHideObj.Count; i++)
		{
			listHideObj[i].SetActive(false);
			UnityEngine.Debug.Log(listHideObj[i].name + ".activeSelf: " + listHideObj[i].activeSelf);
		}
	}

	public void StartUnlock()
	{
		foreach (IsoTools.IsoObject isoObj in isoObjList)
		{
			foreach (CoordinateNode node in dictCoordinates[isoObj])
			{
				foreach (Animator animator in node.animatorList)
				{
					animator.enabled = true;
				}
			}
		}
		SetAnimatiorState(unlockState);
	}
}
