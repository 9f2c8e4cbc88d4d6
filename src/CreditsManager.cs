/*
 * Runs an end-of-game scene where the local player shoots credit objects found under this object.
 * Start collects the credits and, once the local player exists, caches its target list and
 * controls. When any credit is targeted or dead, StartEndSequence finishes the game. After that,
 * Update locks player input and forces the live credits into the target list every frame. Dead
 * credits are queued and shown one at a time with a camera move, and once all have been shown the
 * camera moves to the sign camera.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

internal class CreditsManager : MonoBehaviour
{
    private List<ShootableCredit> m_credits;
    /// <summary>
    /// Dead credits waiting to be shown, oldest first; Update shows and removes at most one of them
    /// per frame.
    /// </summary>
    private List<ShootableCredit> m_killedCredits;

    public GameObject m_signCamera;

    public Transform m_playerShootingPosition;

    SelectedTargetRotaryList m_targetList;

    PlayerControls m_controls;

	private PlayerControls m_playerControls;

    bool m_addedFirstCredit = false;

	private float m_timeToFinish = float.PositiveInfinity;
    /// <summary>
    /// Starting far in the past lets the first queued kill be shown at once.
    /// </summary>
    private float m_lastKillTime = -1000.0f;

	/// <summary>
	/// Code before the first yield runs before the first Update, so both lists exist by then; the
	/// player fields stay null until the local player appears.
	/// </summary>
	private IEnumerator Start ()
	{
		m_credits = new List<ShootableCredit> (gameObject.GetComponentsInChildren<ShootableCredit> ());

		m_killedCredits = new List<ShootableCredit> (m_credits.Count);

        while (LocalPlayer.Instance() == null)
        {
            yield return 0;
        }

        m_targetList = LocalPlayer.Instance().gameObject.GetComponent<SelectedTargetRotaryList>();

        m_controls = LocalPlayer.Instance().gameObject.GetComponent<PlayerControls>();

		m_playerControls = LocalPlayer.Instance().gameObject.GetComponent<PlayerControls> ();
	}

    private void Update()
    {
        if (InGameCamera.Instance() == null)
        {
            return;
        }

        // Time.time is scaled, so once timeScale is 0.2 the gap is 3 * 0.2 = 0.6 game seconds,
        // about 3 real seconds.
        if (m_killedCredits.Count > 0 && !InGameCamera.Instance().IsInterpolating() && Time.time - m_lastKillTime > 3.0f * Time.timeScale)
        {
            Time.timeScale = 0.2f;
            MessageManager2d.Instance().Clear();
            MessageManager2d.Instance().AddPrimaryMessage(m_killedCredits[0].m_creditString, 4.0f * Time.timeScale);
            MessageManager2d.Instance().AddSecondaryMessage(m_killedCredits[0].m_roleString, 4.0f * Time.timeScale);

            m_killedCredits[0].m_cameraPosition.LookAt(m_killedCredits[0].transform.position);
            InGameCamera.Instance().InterpToNewTarget(m_killedCredits[0].m_cameraPosition.gameObject, 1.0f * Time.timeScale);

            m_lastKillTime = Time.time;

            m_killedCredits.RemoveAt(0);
            return;
        }
        else
        {
			// Runs only on frames where no kill is shown: the scale is 0 while a kill's gap lasts
			// or the camera moves, and 10 otherwise.
			if (Time.time - m_lastKillTime < 3.0f * Time.timeScale || InGameCamera.Instance().IsInterpolating())
			{
				for (int i = 0; i < m_credits.Count; ++i)
				{
					m_credits[i].SetDamageScale(0f);
				}
			}
			else
			{
				for (int i = 0; i < m_credits.Count; ++i)
				{
					m_credits[i].SetDamageScale(10f);
				}
			}
        }

        if (m_targetList != null && !m_addedFirstCredit)
        {
            CheckForFirstCreditTargeted();
        }

        // Repeats every frame after the end sequence starts; m_controls and m_playerControls hold
        // the same PlayerControls component.
        if (m_addedFirstCredit && MessageManager3d.Instance() != null)
        {
            MessageManager3d.Instance().Clear();
            MessageManager2d.Instance().ClearTertiaryMessages();

            m_controls.m_ignorePlayerInput = true;
            foreach (ShootableCredit credit in m_credits)
            {
                m_targetList.ForceAddTarget(credit.gameObject, credit.transform.position);
            }

			m_playerControls.m_moveTarget = m_playerShootingPosition.position;
        }

        // Walks backwards so RemoveAt does not shift entries that have not been visited yet.
        for (int i = m_credits.Count - 1; i >= 0; --i)
        {
            if (m_credits[i].IsDead())
            {
                m_killedCredits.Add(m_credits[i]);

                m_credits.RemoveAt(i);
            }
        }

        if (m_credits.Count == 0 && m_killedCredits.Count == 0 && Time.time - m_lastKillTime > 4.0f * Time.timeScale && !InGameCamera.Instance().IsInterpolating())
        {
			// Skipped while the sign camera is the target, so the move does not repeat; with
			// timeScale 0.2 the finish comes 1.4 game seconds later.
			if (InGameCamera.Instance().GetTarget() != m_signCamera)
			{
				InGameCamera.Instance().InterpToNewTarget(m_signCamera, 1.0f * Time.timeScale);
				m_timeToFinish = Time.time + 7.0f * Time.timeScale;

				StartCoroutine(ShowThankYouMessage());
			}
        }
    }

    IEnumerator ShowThankYouMessage()
    {
        while (InGameCamera.Instance().IsInterpolating())
        {
            yield return 0;
        }

        MessageManager2d.Instance().AddSecondaryMessage("Thank you for playing.", 4.0f * Time.timeScale);
    }

    void CheckForFirstCreditTargeted()
    {
        foreach (ShootableCredit credit in m_credits)
        {
            if (m_targetList.IsTarget(credit.gameObject) || credit.IsDead())
            {
                StartEndSequence();
                return;
            }
        }
    }

    /// <summary>
    /// Setting m_addedFirstCredit stops Update from calling CheckForFirstCreditTargeted, so this
    /// runs once.
    /// </summary>
    void StartEndSequence()
    {
        MusicManager.Instance().OnSuccessfullMission();

        GameState.Instance().SetFinished();

        PlayerGunManager gunManager = LocalPlayer.Instance ().GetComponent<PlayerGunManager> ();

        gunManager.AddAmmoIntoClip(10000);

        foreach (ShootableCredit credit in m_credits)
        {
            m_targetList.ForceAddTarget(credit.gameObject, credit.transform.position);
        }

        m_addedFirstCredit = true;
    }

	/// <summary>
	/// Stays false until the sign camera move sets m_timeToFinish.
	/// </summary>
	public bool IsFinished()
	{
		return Time.time > m_timeToFinish;
	}
}
