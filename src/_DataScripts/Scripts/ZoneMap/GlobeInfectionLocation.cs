/*
 * Drives the visuals of one globe location node. It has six state child objects (unprotected,
 * signed up, payday, infected, zompod, inactive), and SetState keeps only one of them active.
 * Awake finds all children by name, and OnInit then binds the GlobeLocationData and its widgets.
 * Every public On… notification recomputes the display from that data. In the zompod state, the
 * infection level drives the animation, angry and outbreak effects, scale and a siren. In the
 * infected state, one of four infection models is shown. Button clicks inside the children are
 * routed back here and forwarded to FrontEndStateController.
 */
using UnityEngine;
using System.Collections;

public class GlobeInfectionLocation : MonoBehaviour
{
    /// <summary>
    /// This flag is static, so it is shared by all locations and only one payday dialog sequence
    /// can be in progress at a time.
    /// </summary>
    static bool g_paydayProcessing = false;

    enum eState
    {
        UNPROTECTED,
        SIGNED_UP,
        PAYDAY,
        INFECTED,
        ZOMPOD,
        INACTIVE,
        NUM_STATES
    }
    /// <summary>
    /// Starting at NUM_STATES guarantees the first SetState call differs from the current state and
    /// sets the active flag on every state child.
    /// </summary>
    eState m_state = eState.NUM_STATES;
    GameObject[] m_states = new GameObject[(int)eState.NUM_STATES];

    enum eZompodState
    {
        ANGRY,
        OUTBREAK,
        NUM_STATES
    }
    /// <summary>
    /// Indices 0 to 2 hold the levels used when the location is attached to a zompod. Index 3 holds
    /// the dying model, which is used otherwise.
    /// </summary>
    GameObject[] m_infectionLevels = new GameObject[4];
    GameObject[] m_infectionState = new GameObject[(int)eZompodState.NUM_STATES];

    GlobeLocationData m_data;
    public float m_maxPopulation = 1.0f;
    public float m_startPopulation = 0.75f;

    GameObject m_paydayCoin; 
    GameObject m_infectedCoin;
    GameObject m_preOutbreakState;
    GameObject m_missionAvailableState;

    GlobeAudioClip m_siren;

    Animation m_zompodAnimation;
    
    public void Awake()
    {
        // The states must be set up before the lookups below, because the coin and model searches
        // start from entries in m_states.
        SetupState(eState.UNPROTECTED, "Location_Unprotected");
        SetupState(eState.SIGNED_UP, "Location_Signedup");
        SetupState(eState.PAYDAY, "Location_Payday");
        SetupState(eState.INFECTED, "Location_Infected");
        SetupState(eState.ZOMPOD, "Location_ZomPod");
        SetupState(eState.INACTIVE, "Location_Inactive");

        m_paydayCoin = GameObjectUtils.FindChildGameObject(m_states[(int)eState.PAYDAY].transform, "PaydayCoin");
        m_infectedCoin = GameObjectUtils.FindChildGameObject(m_states[(int)eState.INFECTED].transform, "InfectedCoin");
        m_preOutbreakState = GameObjectUtils.FindChildGameObject(transform, "PreOutbreakState");

        Transform zompodModel = m_states[(int)eState.ZOMPOD].transform;
        m_infectionState[(int)eZompodState.ANGRY] = GameObjectUtils.FindChildGameObject(zompodModel, "AngryState");
        m_infectionState[(int)eZompodState.OUTBREAK] = GameObjectUtils.FindChildGameObject(zompodModel, "OutbreakingState");
        m_siren = zompodModel.GetComponent<GlobeAudioClip>();

        Transform infectedModel = m_states[(int)eState.INFECTED].transform;
        m_infectionLevels[0] = GameObjectUtils.FindChildGameObject(infectedModel, "InfectionLevel01");
        m_infectionLevels[1] = GameObjectUtils.FindChildGameObject(infectedModel, "InfectionLevel02");
        m_infectionLevels[2] = GameObjectUtils.FindChildGameObject(infectedModel, "InfectionLevel03");
        m_infectionLevels[3] = GameObjectUtils.FindChildGameObject(infectedModel, "InfectionLevelDying");

        m_zompodAnimation = GameObjectUtils.GetChildComponent<Animation>(transform, "ZomPodFE");
        m_zompodAnimation.Play("Idle");

        GameObject pressedParticle = GameObjectUtils.FindChildTransform(transform, "PressedParticle").gameObject;
        pressedParticle.SetActiveRecursively(false);

        m_missionAvailableState = GameObjectUtils.FindChildGameObject(transform, "MissionAvailableState");

        // The pre-outbreak marker starts hidden. SetState shows it once the data reports an
        // outbreak waiting.
        m_preOutbreakState.SetActiveRecursively(false);
    }

    void SetupState( eState state, string name )
    {
        GameObject stateObj = GameObjectUtils.FindChildTransform(transform, name).gameObject;
        // This points any UIButtonMessage inside the state object at this GameObject, so its
        // messages reach the click handlers below.
        SetMessageTarget(stateObj);
        m_states[(int)state] = stateObj;
    }

    /// <summary>
    /// OnInit must run before any notification, because SetState reads m_data. It ends by
    /// refreshing the display once.
    /// </summary>
    void OnInit(GlobeLocationData data)
    {
        m_data = data;
        m_data.SetPopulation(m_maxPopulation, m_startPopulation);
        PaydayWidget paydayWidget = GameObjectUtils.GetComponentInChildrenInactive<PaydayWidget>( transform );
        paydayWidget.Init( data );

        GlobeLocationPopulationWidget populationWidget = GameObjectUtils.GetComponentInChildrenInactive<GlobeLocationPopulationWidget>( transform );
        populationWidget.Init( data );

        OnInfectionUpdated();
    }

    void SetMessageTarget( GameObject buttonGO )
    {
        UIButtonMessage buttonMessage = buttonGO.GetComponentInChildren<UIButtonMessage>();
        if( buttonMessage!=null )
        {
            buttonMessage.target = gameObject;
        }
    }

    public void OnProfileUpdated()
    {
        SetState();
    }

    public void OnInfectionUpdated()
    {
        SetState();
    }

    public void OnInfectionMissionUpdated()
    {
        SetState();
    }

    public void OnLocationSignedUp()
    {
        SetState();
    }

    public void OnLocationPaydayReady()
    {
        SetState();
    }

    /// <summary>
    /// The state is chosen in priority order: zompod, then infected, then a protection mission
    /// (payday if ready, otherwise signed up), then unprotected. This method never selects
    /// INACTIVE.
    /// </summary>
    void SetState()
    {
        if (m_data.IsZompod() )
        {
            SetState(eState.ZOMPOD);

            m_missionAvailableState.SetActiveRecursively(true);

            SetZompodState(m_data.GetInfectionLevel());
        }
        else if (m_data.IsInfected())
        {
            SetState(eState.INFECTED);

            // The mission marker on an infected location appears only when a mission is available
            // and the location is attached to a zompod.
            m_missionAvailableState.SetActiveRecursively( m_data.IsMissionAvailable() && m_data.IsAttachedToZomPod() );

            m_infectedCoin.SetActiveRecursively( m_data.IsProtectionMission() );

            SetInfectionState();
        }
        else 
        {
            m_missionAvailableState.SetActiveRecursively(false);

            if (m_data.IsProtectionMission())
            {
                if (m_data.IsPaydayReady())
                {
                    SetState(eState.PAYDAY);
                }
                else
                {
                    SetState(eState.SIGNED_UP);
                }
            }
            else
            {
                SetState(eState.UNPROTECTED);
            }
        }

        // The flag is compared first so the recursive toggle runs only when the marker's state
        // really changes.
        if( m_data.IsOutbreakWaiting()!=m_preOutbreakState.active )
		{
            m_preOutbreakState.SetActiveRecursively(m_data.IsOutbreakWaiting());
		}
    }

    void SetState( eState currentState )
    {
        // If the state is unchanged, the loop over all state children is skipped.
        if( m_state != currentState )
        {
            m_state = currentState;
            // toggle the active state
            for( int i=0; i<(int)eState.NUM_STATES; i++ )
            {
                m_states[i].SetActiveRecursively( i == (int)m_state );
            }
        }
    }


    void ToggleInfectionState( eZompodState state, bool toggle )
    {
        if( m_infectionState[ (int)state ].active != toggle )
        {
            m_infectionState[ (int)state ].SetActiveRecursively( toggle );
        }
    }

    void SetZompodState(float infectionLevel)
    {
        // There are three thresholds: above 0.7 plays the attack animation, above 0.8 shows the
        // outbreak effect, and above 0.6 shows the angry effect. An outbreak in progress forces
        // both the attack animation and the outbreak effect. For example, a level of 0.75 attacks
        // and looks angry without the outbreak effect.
        if (infectionLevel > 0.7f || m_data.IsOutbreakInProgress())
        {
            m_zompodAnimation.CrossFade("Attack");
        }
        else
        {
            m_zompodAnimation.CrossFade("Idle");
        }

        ToggleInfectionState(eZompodState.OUTBREAK, (infectionLevel > 0.8f || m_data.IsOutbreakInProgress()));
        ToggleInfectionState(eZompodState.ANGRY, (infectionLevel > 0.6f));

        GameObject zompodModel = m_states[(int)eState.ZOMPOD];
        // The target scale runs from 0.75 at level 0 to 2.0 at level 1, so a level of 0.5 gives
        // 1.375. Lerping by deltaTime moves only part of the way per call, so repeated calls are
        // needed to reach the target.
        float scale = 0.75f + m_data.GetInfectionLevel() * (2.0f - 0.75f);
        zompodModel.transform.localScale = Vector3.Lerp(zompodModel.transform.localScale, Vector3.one * scale, Time.deltaTime);

        // The IsPlaying check stops a second siren coroutine from starting while one is already
        // playing.
        if (m_data.IsOutbreakInProgress() && !m_siren.IsPlaying())
        {
            StartCoroutine(UpdateSiren());
        }
    }

    /// <summary>
    /// The siren loops for as long as the outbreak lasts. It then fades at 0.2 volume per second,
    /// which takes about five seconds from 1.0, and then stops.
    /// </summary>
    IEnumerator UpdateSiren()
    {
        m_siren.PlayLooped();
        m_siren.m_baseVolume = 1.0f;

        while (m_data.IsOutbreakInProgress())
        {
            yield return 0;
        }

        while (m_siren.m_baseVolume > 0.0f)
        {
            m_siren.m_baseVolume -= 0.2f * Time.deltaTime;
            yield return 0;
        }

        m_siren.Stop();

    }

    void SetInfectionState()
    {
        int activeLevel;
        if (m_data.IsAttachedToZomPod())
        {
            // The level is scaled by 2.9 and truncated. Levels below about 0.345 give 0, below
            // about 0.69 give 1, and anything up to 1.0 gives 2, so the dying model at index 3
            // appears only for locations not attached to a zompod.
            activeLevel = (int)(m_data.GetInfectionLevel() * 2.9f);
        }
        else
        {
            activeLevel = 3;
        }

        for (int i = 0; i < 4; ++i)
        {
            bool visible = activeLevel == i;
            if (m_infectionLevels[i].active != visible)
            {
                m_infectionLevels[i].SetActiveRecursively(visible);
            }
        }

        // The scale goes from 0.5 to 1.0 with the infection level. It is applied only to the model
        // that is active.
        float scale = 0.5f + m_data.GetInfectionLevel() * (1.0f - 0.5f);
        m_infectionLevels[activeLevel].transform.localScale = Vector3.one * scale;
    }

    void OnInfectedClicked()
    {
        FrontEndStateController.Instance().OnInfectedNodeSelected(m_data);
    }

    void OnProtectedClicked()
    {
        FrontEndStateController.Instance().OnProtectedNodeSelected(m_data);
    }

    void OnLocationNodeClicked()
    {
        FrontEndStateController.Instance().SendCurrentScreenMessage("OnLocationNodeSelected", m_data );
    }

    void OnPaydayClicked()
    {
        // The payday dialog is offered only on these three screens. Clicks on any other screen are
        // ignored.
        if( FrontEndStateController.Instance().IsAtScreen( "MissionScreen" ) ||
            FrontEndStateController.Instance().IsAtScreen( "OutPostControlScreen" ) ||
            FrontEndStateController.Instance().IsAtScreen( "BuildScreen" ) )
        {
            StartCoroutine( ShowSuccessDialog() );
        }
    }

    IEnumerator ShowSuccessDialog()
    {
        // The static guard drops clicks on any location while a dialog sequence is already
        // waiting. It is cleared after the dialog call.
        if( !g_paydayProcessing )
        {
            MusicManager.Instance().OnPayday();

            // The coin is hidden before the half-second wait, so it disappears as soon as it is
            // clicked.
            m_paydayCoin.SetActiveRecursively( false );

            g_paydayProcessing = true;

            yield return new WaitForSeconds( 0.5f );

            DialogManager.Instance().ShowProtectionMissionSuccess( m_data, null );

            g_paydayProcessing = false;
        }
    }

    /// <summary>
    /// When this array is set, each location draws a sphere in its locale's colour. The array is
    /// indexed by the GlobeLocation's m_locale value.
    /// </summary>
    public static Color[] g_localeDebugColors;

    void OnDrawGizmos()
    {
        if( g_localeDebugColors!=null)
        {
            GlobeLocation loc = gameObject.GetComponent<GlobeLocation>();
            Gizmos.color = g_localeDebugColors[ (int)loc.m_locale ];
            Gizmos.DrawSphere(transform.position, 100);
        }
    }
}
