/*
 * Persistent singleton that loads scenes additively, either from scene asset bundles among its
 * children or through Unity's normal level loading. Awake keeps the object across level loads,
 * registers the instance and collects SceneAssetBundle children, inactive ones included, so
 * LoadLevelAdditiveAsync can match a scene by object name. Both paths return an AsyncBundleLoad,
 * so callers treat them alike.
 */
using UnityEngine;

public class AssetBundleManager : MonoBehaviour 
{
    //------------------------------------------------------------------------
    public bool m_useBundlesInEditor = false;
    public string m_editorBuildPath = @"AssetBundles/";
    public bool m_bundlesBuilt = false;

    //------------------------------------------------------------------------
    private static AssetBundleManager g_instance = null;

    //------------------------------------------------------------------------
    public static AssetBundleManager Instance()
    {
        return g_instance;
    }

    //------------------------------------------------------------------------
    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
        g_instance = this;

        //Find all of the children who are SceneAssetBundles
        m_scenes = this.gameObject.GetComponentsInChildren<SceneAssetBundle>(true);
    }

    //------------------------------------------------------------------------
    public SceneAssetBundle.AsyncBundleLoad LoadLevelAdditiveAsync(string sceneName)
    {
        SceneAssetBundle bundle = FindSceneBundle(sceneName);

        // Bundles are used only once built, and in the editor only when m_useBundlesInEditor is
        // on; a scene with no matching bundle falls back to normal loading.
        if ((m_useBundlesInEditor || !Application.isEditor) && m_bundlesBuilt)
        {
            if (bundle != null)
            {
                return bundle.LoadAdditive(GetFullSceneFilePath());
            }
        }

        AsyncOperation asyncOp = Application.LoadLevelAdditiveAsync(sceneName);
        return new SceneAssetBundle.AsyncBundleLoad(asyncOp);
    }

    //------------------------------------------------------------------------
    private SceneAssetBundle FindSceneBundle(string sceneName)
    {
        foreach (SceneAssetBundle bundle in m_scenes)
        {
            if (bundle.name == sceneName)
                return bundle;
        }

        return null;
    }

    //------------------------------------------------------------------------
    private string GetFullSceneFilePath()
    {
        // With an OBB path the URL points inside that archive via jar:file; otherwise it points at
        // m_editorBuildPath beside the project's Assets folder.
        string mainObbPath = DownloadObb.Instance().GetMainObbPath();

        if (mainObbPath != null)
            return "jar:file://" + mainObbPath + "!/";
        else
            return "file://" + Application.dataPath + "/../" + m_editorBuildPath;
    }

    /// <summary>
    /// Filled in Awake; FindSceneBundle depends on Awake having run first.
    /// </summary>
    private SceneAssetBundle[] m_scenes;
}
