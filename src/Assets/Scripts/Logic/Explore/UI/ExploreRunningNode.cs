/*
 * Handles the controls during a run: a hold-to-boost button and buttons for first-person view,
 * third-person view and stopping. Init finds the boost button by name and the other three by child
 * index 0, 1 and 3, so the order of children under this node must stay as it is.
 */
using UnityEngine;
using Miroza.UI;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using Miroza.SaveData;
using Miroza;

public class ExploreRunningNode : Node
{
	private ExplorePage m_MainPage;
	private ExploreUIEvents m_PowerUpSpeed;

	public override void Init(params object[] args)
	{
		base.Init(args);
		m_MainPage = (ExplorePage)ParentPage;
		m_PowerUpSpeed = transform.Find("PowerUp").GetComponent<ExploreUIEvents>();
		m_PowerUpSpeed.onPointerDown.AddListener(PointerDownPowerButton);
		m_PowerUpSpeed.onPointerUp.AddListener(PointerUpPowerButton);
		SetButtonListener(transform.GetChild(0).gameObject, FirstPersonViewButtonClick);
		SetButtonListener(transform.GetChild(1).gameObject, ThirdPersonViewButtonClick);
		SetButtonListener(transform.GetChild(3).gameObject, StopRunningButtonClick);
	}

	private void PointerDownPowerButton()
	{
		// The boost lasts while the pointer is held: press sets the power-up speed and pressed
		// tint, and release restores the default speed and normal tint.
		ExploreManager.Instance.CarMotion.SetPowerUpSpeed(ExploreSettings.Instance.m_PowerUpSpeed);
		m_PowerUpSpeed.GetComponent<Image>().color = m_PowerUpSpeed.colors.pressedColor;
	}

	private void PointerUpPowerButton()
	{
		ExploreManager.Instance.CarMotion.SetPowerUpSpeed(ExploreSettings.Instance.m_DefaultPowerUpSpeed);
		m_PowerUpSpeed.GetComponent<Image>().color = m_PowerUpSpeed.colors.normalColor;
	}

	private void SetButtonListener(GameObject obj, UnityAction action)
	{
		UIUtils.RegisterButton(obj.name, action, obj.transform.parent);
	}

	private void FirstPersonViewButtonClick()
	{
		ExploreManager.Instance.CameraControl.FirstPersonView();
	}

	private void ThirdPersonViewButtonClick()
	{
		ExploreManager.Instance.CameraControl.ThirdPersonView();
	}

	private void StopRunningButtonClick()
    {
		// Stopping with true returns to the building state.
		m_MainPage.Stop(true);
	}
}
