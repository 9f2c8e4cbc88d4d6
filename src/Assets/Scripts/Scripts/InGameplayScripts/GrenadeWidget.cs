using UnityEngine;

/// <summary>
/// Behaviour to handle interactions from grenade launcher/refill widget
/// </summary>
internal class GrenadeWidget : MonoBehaviour
{
	private UILabel m_ammo;
	private GameObject m_goldButton;
	private LocalGrenadeLauncher m_launcher = null;
	/// <summary>
	/// Starting at -1 makes the first Update always refresh the label and the gold button.
	/// </summary>
	private int m_numGrenades = -1;

	/// <summary>
	/// Finds the ammo label and gold button, and sets their initial appearence.
	/// </summary>
	private void Start()
	{
		m_ammo = GameObjectUtils.GetChildComponent<UILabel>(transform, "AmmoLabel");
		m_ammo.text = "" + LocalSoldierController.Instance().GetNumGrenades();

		m_goldButton = GameObjectUtils.FindChildGameObject(transform, "GoldButton");

		// Set up the gold costs
		UILabel label = m_goldButton.GetComponentInChildren<UILabel>();
		label.text = "" + CalbemexParams.Instance().m_goldForGrenadesRefill;
		// The button stays hidden until Update sees zero grenades.
		m_goldButton.SetActiveRecursively(false);
	}

	private void Update()
	{
		int numGrenades = LocalSoldierController.Instance().GetNumGrenades();
		if (m_numGrenades != numGrenades)
		{
			// Update value
			m_numGrenades = numGrenades;
			m_ammo.text = "" + m_numGrenades;

			// Detect state of gold button
			bool shouldGoldButtonBeActive = (m_numGrenades == 0);
			if (m_goldButton.active != shouldGoldButtonBeActive)
			{
				m_goldButton.SetActiveRecursively(shouldGoldButtonBeActive);
			}
		}
	}

	/// <summary>
	/// Called if this button is dragged. Updates the trajectory of the active grenade launcher.
	/// </summary>
	private void OnDrag(Vector2 delta)
	{
		if (m_launcher != null)
		{
			// While the touch is still over this button, the aim is hidden; dragging off the
			// button shows the trajectory.
			if (UICamera.currentTouch.current != gameObject)
			{
				m_launcher.SetVisible(true);
				m_launcher.UpdateTrajectory(InputUtils.GetScreenPositionOnXZPlane(Input.mousePosition));
			}
			else
			{
				m_launcher.SetVisible(false);
			}
		}
	}

	/// <summary>
	/// Called on press/release. Detects an available launcher and registers it if the mouse button was pressed. Otherwise
	/// detects and fires the launcher. Also updates the ammo appearence.
	/// </summary>
	private void OnPress(bool down)
	{
		if (down)
		{
			// The launcher is captured on press. If none is available, drag and release do
			// nothing.
			m_launcher = LocalSoldierController.Instance().GetAvailableLauncher();
		}
		else
		{
			// Releasing over the button itself cancels the throw.
			if (m_launcher != null && UICamera.currentTouch.current != gameObject)
			{
				m_launcher.ShootGrenade(InputUtils.GetScreenPositionOnXZPlane(Input.mousePosition));
				m_ammo.text = "" + LocalSoldierController.Instance().GetNumGrenades();
			}
		}
	}

	/// <summary>
	/// Buy ammo clicked. Open the in-game IAP dialog.
	/// </summary>
	private void OnGoldClicked()
	{
		// Grenades are refilled only when the spend succeeds.
		if (InGameGoldIAPDialog.Instance().SpendZomberries(CalbemexParams.Instance().m_goldForGrenadesRefill, "Grenade Refill"))
		{
			LocalSoldierController.Instance().RefillGrenades();
		}
	}
}
