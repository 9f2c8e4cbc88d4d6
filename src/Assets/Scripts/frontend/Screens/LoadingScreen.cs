/*
 * Shows a full-screen loading overlay while the intro, tutorial or a mission loads, then fades it
 * out. StartLoading (or StartReloading for a restart) loads the panel and one location image from
 * Resources and fills the goal and tip labels. It then starts the load and polls each frame until
 * the WorldGrid reports ready. FadeOut lowers the alpha of every image and label over about one
 * second, destroys the loaded images and deactivates the object. The object survives scene loads,
 * so the single instance and the last tip shown carry over from one load to the next.
 */
using UnityEngine;
using System.Collections;
using System;

public class LoadingScreen : MonoBehaviour
{
    public enum eLevel
    {
        INTRO,
        TUTORIAL,
        MISSION
    }

    public GameObject m_panelObject;
    public GameObject m_favelaObject;
    public GameObject m_swampObject;
    public GameObject m_prisonObject;
    public GameObject m_introObject;
    public MeshRenderer m_loadingPanel;
    public MeshRenderer m_imageFavela;
    public MeshRenderer m_imageSwamp;
    public MeshRenderer m_imagePrison;
    public MeshRenderer m_imageIntro;

    /// <summary>
    /// Serialized blurb lists; this class never reads them.
    /// </summary>
    public string[] m_rescueBlurbs;
    public string[] m_escortBlurbs;
    public string[] m_repairBlurbs;
   
    private string m_tutorialTip = "The key to successful combat is to target your enemies and keep moving.";
    private string m_firstMissionTip = "Drag to highlight, then tap to move.\nDon't stand your ground when under attack.";

    private Camera m_camera;
    private AvailableMission m_mission;
    private SpriteText m_briefingGoals;
    private SpriteText m_briefingTips;
    private SpriteText m_loadingText;

    private string[] m_gameTips = new string[]
    {
        "The key to successful combat is to target your enemies and keep moving.",
        "Remember - drag to highlight, then tap to move.\nDon't stand your ground when under attack.",
        "Remember there's a map button in the top corner of the HUD, this can come in handy if you're not sure where you are.",
        "All the enemies have different behaviours and health levels, learn what they are and which ones to pick off first.",
        "Remember to scrub over the enemies that are close to you to Melee attack them.",
        "If you have the money, it's worth buying one of the special weapons. They all have different abilities and can come in handy in certain missions.",
        "Don't forget to visit the Weapon Research screen frequently. Upgrading weapons and buying new ones can make a real difference in the field.",
		"Try to chain together enemies by highlighting them in sequence. This will earn you XP faster.",
		"Keep an eye on the Accuracy Bar at the top of the HUD. Skill shots are very handy if you're running low on Ammo.",
		"Keep an eye out for flares in the environment, they usually mean there's something of interest.",
		"Try to reload yourself rather than waiting to run out of ammo as it's quicker and more effective.",
		"The Landing Zones can have one or more exits, so pay attention on landing and plan your route ahead.",
		"It's possible to highlight enemies even if you don't have a line of sight on them, so target them before running around a corner to pick them off quickly.",
		"It's easier to get skill shots with certain weapons, even if they don't carry the most ammo. Skill shots are very effective and sometimes single-shot kills.",
		"If things are getting heated double-tap to stop shooting and get yourself to safety.",
		"It's better to leave a mission early than die in action.",
		"You can leave a mission early by getting back to the extraction area.",
		"Pinch and zoom to adjust the camera."
    };

    /// <summary>
    /// Index of the last random tip shown, or -1 before any has been shown, so the first pick can
    /// never count as a repeat.
    /// </summary>
    private int m_lastTip = -1;
   

    /// <summary>
    /// Set by Awake and returned by Instance(); a later Awake replaces it.
    /// </summary>
    private static LoadingScreen g_instance;

    /// <summary>
    /// Kept across scene loads by DontDestroyOnLoad, so the overlay stays on screen while the scene
    /// beneath it changes. It finds its camera and the three labels under its own transform by
    /// child name, then hides itself until a load starts.
    /// </summary>
    void Awake()
    {
        g_instance = this;

        DontDestroyOnLoad(gameObject);

        m_camera = transform.GetComponentInChildren<Camera>();
        m_briefingGoals = (SpriteText)transform.FindChild("LabelBriefingGoals").GetComponent<SpriteText>();
        m_briefingTips = (SpriteText)transform.FindChild("LabelTips").GetComponent<SpriteText>();
        m_loadingText = (SpriteText)transform.FindChild("LabelLoading").GetComponent<SpriteText>();

        gameObject.active = false;
    }

    /// <summary>
    /// Order matters here. CreateImages must run before SetAlpha and UpdateImages, because those
    /// calls only reach the renderers that CreateImages assigns. The overlay is drawn fully opaque
    /// before the load begins, and the polling coroutine starts last.
    /// </summary>
    public void StartLoading(eLevel level)
    {
        m_mission = GameData.GetMissionData().GetCurrentMission();

        CreateImages(level);

        GameObjectUtils.EnableRecursive(transform, true);

        // A solid-colour clear hides whatever the outgoing or incoming scene draws behind the
        // overlay.
        m_camera.clearFlags = CameraClearFlags.SolidColor;
        SetAlpha(1.0f);
        UpdateImages(level);
        UpdateMissionBriefing(level);
        UpdateGameTips(level);

        // The front end will open on the character screen when it is next shown.
        FrontEndFlow.Instance().m_firstScreenType = "CharacterScreen";

        if (level == eLevel.INTRO)
            LoadScene.Instance().LoadLevel("IntroScene");


        else if (level == eLevel.TUTORIAL)
            LoadScene.Instance().LoadLevel("LoadTutorialLevel");
        else
            GameData.GetMissionData().StartMission(false);
        
        // For the intro this wait is cancelled by OnLevelWasLoaded.
        StartCoroutine(DisableWhenFinished());
    }

    /// <summary>
    /// Builds the same overlay as StartLoading for a restart of the current level, reading the
    /// level type from the LevelSpec in the scene. A TUTORIAL mode gives the tutorial screen and
    /// any other mode gives the mission screen.
    /// </summary>
    public void StartReloading()
    {
        LevelSpec levelSpec = FindObjectOfType(typeof(LevelSpec)) as LevelSpec;
        eLevel level = levelSpec.m_ModeType == eMode.TUTORIAL ? eLevel.TUTORIAL : eLevel.MISSION;

        m_mission = GameData.GetMissionData().GetCurrentMission();

        CreateImages(level);

        GameObjectUtils.EnableRecursive(transform, true);

        m_camera.clearFlags = CameraClearFlags.SolidColor;
        SetAlpha(1.0f);
        UpdateImages(level);
        UpdateMissionBriefing(level);
        UpdateGameTips(level);
        
        GameData.GetMissionData().RestartMission();
        
        StartCoroutine(DisableWhenFinished());
    }

    /// <summary>
    /// Yields one frame at a time until a WorldGrid exists and reports ready, and only then starts
    /// the fade.
    /// </summary>
    IEnumerator DisableWhenFinished()
    {
        while (WorldGrid.Instance() == null || !WorldGrid.Instance().IsReady())
            yield return 0;

        StartCoroutine(FadeOut());
    }

    /// <summary>
    /// The intro scene is not waited on. Stopping all coroutines cancels the WorldGrid poll started
    /// by StartLoading, and the fade starts as soon as the intro scene has loaded.
    /// </summary>
    void OnLevelWasLoaded(int levelIndex)
    {
        if (Application.loadedLevelName == "IntroScene")
        {
            StopAllCoroutines();
            StartCoroutine(FadeOut());
        }
    }

    /// <summary>
    /// Depth-only clearing lets the newly loaded scene show through as the overlay fades. Alpha
    /// drops by the frame time each frame, so the fade lasts about one second: at 60 fps that is
    /// about 0.0167 per frame, or about 60 frames. The last step may go below zero, and SetAlpha
    /// clamps it to 0.
    /// </summary>
    IEnumerator FadeOut()
    {
        m_camera.clearFlags = CameraClearFlags.Depth;
        float alpha = 1.0f;
        while (alpha > 0.0f)
        {
            yield return 0;
            alpha -= Time.deltaTime;
            SetAlpha(alpha);
        }

        // The images are only destroyed once they are fully transparent. Deactivating the object
        // then triggers OnDisable.
        DestroyImages();

        gameObject.active = false;
    }

    /// <summary>
    /// Disables the whole child hierarchy. StartLoading enables it again recursively.
    /// </summary>
    void OnDisable()
    {
        GameObjectUtils.EnableRecursive(transform, false);
    }

    /// <summary>
    /// The tutorial reuses the prison image, the intro shows its own image, and a mission shows the
    /// image that matches its locale. Each check skips a renderer that CreateImages did not set up
    /// for this load, or that DestroyImages has cleared.
    /// </summary>
    void UpdateImages(eLevel level)
    {
        if (level == eLevel.TUTORIAL)
        {
            if (m_imageIntro)
                m_imageIntro.enabled = false;

            if (m_imageFavela)
                m_imageFavela.enabled = false;

            if (m_imageSwamp)
                m_imageSwamp.enabled = false;
    
            if (m_imagePrison)
                m_imagePrison.enabled = true;
        }
        else if (level == eLevel.INTRO)
        {
            if (m_imageIntro)
                m_imageIntro.enabled = true;

            if (m_imageFavela)
                m_imageFavela.enabled = false;

            if (m_imageSwamp)
                m_imageSwamp.enabled = false;
    
            if (m_imagePrison)
                m_imagePrison.enabled = false;
        }
        else
        {
            if (m_imageIntro)
                m_imageIntro.enabled = false;

            if (m_imageFavela)
                m_imageFavela.enabled = m_mission.m_locale == eLocaleOld.FAVELA;

            if (m_imageSwamp)
                m_imageSwamp.enabled = m_mission.m_locale == eLocaleOld.SWAMP;
    
            if (m_imagePrison)
                m_imagePrison.enabled = m_mission.m_locale == eLocaleOld.PRISON;
        }
    }

    /// <summary>
    /// Text for the goals label. After each change the label mesh is rebuilt so the new text
    /// appears.
    /// </summary>
    void UpdateMissionBriefing(eLevel level)
    {
        if (level == eLevel.TUTORIAL)
        {
            m_briefingGoals.Text = string.Empty;
            m_briefingGoals.UpdateMesh();
        }
        else if (level == eLevel.INTRO)
        {
            m_briefingGoals.Text = "Sit back and relax.";
            m_briefingGoals.UpdateMesh();
        }
        else
        {
            int numRescues = m_mission.m_levelSpec.m_numCivilians;
            int numRepairs = m_mission.m_levelSpec.m_numObjectsToRepair;

            // The plural "s" is added only when the count is above 1. A count of 3 gives "Rescue 3
            // trapped scientists.", while 1 or 0 gives the singular form.
            if (m_mission.GetMode() == eMode.RESCUE)
                m_briefingGoals.Text = string.Format("Objective: Rescue {0} trapped scientist{1}.", numRescues, numRescues > 1 ? "s" : string.Empty);

            else if (m_mission.GetMode() == eMode.REPAIR)
                m_briefingGoals.Text = string.Format("Objective: Repair {0} weapon installation{1}.", numRepairs, numRepairs > 1 ? "s" : string.Empty);

            else if (m_mission.GetMode() == eMode.EXTERMINATE)
                m_briefingGoals.Text = "Objective: Reduce the danger level to below 10%";

            else if (m_mission.GetMode() == eMode.ESCORT)
                m_briefingGoals.Text = "Objective: Escort 2 soldiers to their destination.";

            else
                m_briefingGoals.Text = string.Empty;

            m_briefingGoals.UpdateMesh();
        }
    }

    /// <summary>
    /// The intro and tutorial get fixed tips, and so does a player who has not yet won a mission.
    /// After that a random tip is chosen from the list.
    /// </summary>
    void UpdateGameTips(eLevel level)
    {
        if (level == eLevel.INTRO)
        {
            m_briefingTips.Text = "You only need one finger to play.";
            m_briefingTips.UpdateMesh();
        }
        else if (level == eLevel.TUTORIAL)
        {
            m_briefingTips.Text = m_tutorialTip;
            m_briefingTips.UpdateMesh();
        }
        else if (GameData.GetPlayerData().GetNumMissionsSucceeded() == 0)
        {
            m_briefingTips.Text = m_firstMissionTip;
            m_briefingTips.UpdateMesh();
        }
        else
        {
            if (m_gameTips.Length > 0)
            {
                int index = m_lastTip;
                do
                {
                    // Random.Range with int arguments excludes the maximum, so index falls in
                    // 0..Length-1.
                    index = UnityEngine.Random.Range(0, m_gameTips.Length);
                }
                while (index == m_lastTip && m_gameTips.Length > 1);

                m_lastTip = index;

                m_briefingTips.Text = m_gameTips[index];
                m_briefingTips.UpdateMesh();
            }
        }
    }

    private string GetLocationName()
    {
        if ( m_mission.m_locale == eLocaleOld.FAVELA )
            return "Favela";
        else if (m_mission.m_locale == eLocaleOld.SWAMP )
            return "Swamp";
        else
            return "Prison";
    }
        
    /// <summary>
    /// Applies the same white colour, with alpha clamped to 0..1, to the panel, to each location
    /// image that exists and to all three labels. This way the whole overlay fades as one.
    /// </summary>
    private void SetAlpha(float alpha)
    {
        Color alphaColor = Color.white;
        alphaColor.a = Mathf.Clamp( alpha, 0.0f, 1.0f);

        if (m_loadingPanel)
            m_loadingPanel.material.SetColor("_Color", alphaColor);

        if (m_imageFavela)
            m_imageFavela.material.SetColor("_Color", alphaColor);

        if (m_imageSwamp)
            m_imageSwamp.material.SetColor("_Color", alphaColor);

        if (m_imagePrison)
            m_imagePrison.material.SetColor("_Color", alphaColor);
        
        if (m_imageIntro)
            m_imageIntro.material.SetColor("_Color", alphaColor);

        m_briefingGoals.SetColor(alphaColor);
        m_briefingTips.SetColor(alphaColor);
        m_loadingText.SetColor(alphaColor);
    }

    /// <summary>
    /// Each prefab path gets an "_iphone" suffix on phones. The panel is always loaded, plus at
    /// most one location image, and each is parented under this overlay at zero local offset and
    /// rotation. Renderers found in the new objects replace the serialized references.
    /// </summary>
    void CreateImages(eLevel level)
    {
        string path = "FrontEnd/Prefabs/FE_Loading_Screen_Panel" + (Device.IsPhone() ? "_iphone" : string.Empty);
        
        GameObject panelPrefab = Resources.Load(path, typeof(GameObject)) as GameObject;
        m_panelObject = (GameObject)Instantiate(panelPrefab);
        m_panelObject.transform.parent = this.transform;
        m_panelObject.transform.localPosition = Vector3.zero;
        m_panelObject.transform.localRotation = Quaternion.identity;
        m_loadingPanel = m_panelObject.GetComponentInChildren<MeshRenderer>();
        panelPrefab = null;

        if (level == eLevel.INTRO)
        {
            path = "FrontEnd/Prefabs/FE_Loading_Screen_Intro" + (Device.IsPhone() ? "_iphone" : string.Empty);
            GameObject introPrefab = Resources.Load(path, typeof(GameObject)) as GameObject;
            m_introObject = (GameObject)Instantiate(introPrefab);
            m_introObject.transform.parent = this.transform;
            m_introObject.transform.localPosition = Vector3.zero;
            m_introObject.transform.localRotation = Quaternion.identity;
            m_imageIntro = m_introObject.GetComponentInChildren<MeshRenderer>();
            introPrefab = null;
        }
        else if (level == eLevel.TUTORIAL || m_mission.m_locale == eLocaleOld.PRISON )
        {
            path = "FrontEnd/Prefabs/FE_Loading_Screen_Prison" + (Device.IsPhone() ? "_iphone" : string.Empty);
            
            GameObject prisonPrefab = Resources.Load(path, typeof(GameObject)) as GameObject;
            m_prisonObject = (GameObject)Instantiate(prisonPrefab);
            m_prisonObject.transform.parent = this.transform;
            m_prisonObject.transform.localPosition = Vector3.zero;
            m_prisonObject.transform.localRotation = Quaternion.identity;
            m_imagePrison = m_prisonObject.GetComponentInChildren<MeshRenderer>();
            prisonPrefab = null;
        }
        else if (m_mission.m_locale == eLocaleOld.FAVELA )
        {
            path = "FrontEnd/Prefabs/FE_Loading_Screen_Favela" + (Device.IsPhone() ? "_iphone" : string.Empty);
            
            GameObject favelaPrefab = Resources.Load(path, typeof(GameObject)) as GameObject;
            m_favelaObject = (GameObject)Instantiate(favelaPrefab);
            m_favelaObject.transform.parent = this.transform;
            m_favelaObject.transform.localPosition = Vector3.zero;
            m_favelaObject.transform.localRotation = Quaternion.identity;
            m_imageFavela = m_favelaObject.GetComponentInChildren<MeshRenderer>();
            favelaPrefab = null;
        }
        else if ( m_mission.m_locale == eLocaleOld.SWAMP )
        {
            path = "FrontEnd/Prefabs/FE_Loading_Screen_Swamp" + (Device.IsPhone() ? "_iphone" : string.Empty);
            
            GameObject swampPrefab = Resources.Load(path, typeof(GameObject)) as GameObject;
            m_swampObject = (GameObject)Instantiate(swampPrefab);
            m_swampObject.transform.parent = this.transform;
            m_swampObject.transform.localPosition = Vector3.zero;
            m_swampObject.transform.localRotation = Quaternion.identity;
            m_imageSwamp = m_swampObject.GetComponentInChildren<MeshRenderer>();
            swampPrefab = null;
        }

        // The local prefab references are cleared just before this call, so assets no longer
        // referenced can be released.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// The renderer references are cleared so that SetAlpha and UpdateImages skip them until the
    /// next CreateImages. Then each instantiated object is destroyed and its reference cleared.
    /// </summary>
    void DestroyImages()
    {
        m_loadingPanel = null;
        m_imageFavela = null;
        m_imageSwamp = null;
        m_imagePrison = null;
        m_imageIntro = null;

        Destroy( m_panelObject );
        m_panelObject = null;

        Destroy( m_favelaObject );
        m_favelaObject = null;
        
        Destroy( m_swampObject );
        m_swampObject = null;

        Destroy( m_prisonObject);
        m_prisonObject = null;

        Destroy( m_introObject);
        m_introObject = null;
    }

    public static LoadingScreen Instance()
    {
        return g_instance;
    }
}
