/*
 * Downloads a versioned asset bundle named after this GameObject, loads the scene of the same
 * name, and unloads the bundle once a different level becomes active. Load and LoadAdditive start
 * the _Load coroutine and return an AsyncBundleLoad whose isDone follows this component's state,
 * so callers can poll it like a Unity AsyncOperation. _Load records which level owns the bundle,
 * and OnLevelWasLoaded compares that owner with each newly loaded level to decide when to release
 * it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SceneAssetBundle : MonoBehaviour 
{
    //------------------------------------------------------------------------
    // This is the number to increment to force a re-download
    // of the bundle
    public int m_versionNumber = 0;

    //------------------------------------------------------------------------
    public class AsyncBundleLoad
    {
        //------------------------------------------------------------------------
        public AsyncBundleLoad(SceneAssetBundle bundle)
        {
            m_bundle = bundle;
            m_asyncOp = null;
        }

        //------------------------------------------------------------------------
        public AsyncBundleLoad(AsyncOperation asyncOp)
        {
            m_asyncOp = asyncOp;
            m_bundle = null;
        }

        //------------------------------------------------------------------------
        public bool isDone
        {
            get
            {
                // A wrapper built around a bundle is done once that bundle reaches Success;
                // otherwise the wrapped operation decides.
                if (m_bundle != null)
                    return m_bundle.IsLoaded();
                return m_asyncOp.isDone;
            }
        }

        // Private
        private SceneAssetBundle m_bundle;
        private AsyncOperation m_asyncOp;
    }

    //------------------------------------------------------------------------
    public enum eState { InProgress, Failure, Success };

    //------------------------------------------------------------------------
    public bool IsLoaded()
    {
        return m_state == eState.Success;
    }

    public AsyncBundleLoad Load(string uri)
    {
        StartCoroutine(_Load(uri, false));
        return new AsyncBundleLoad(this);
    }

    public AsyncBundleLoad LoadAdditive(string uri)
    {
        StartCoroutine(_Load(uri, true));
        return new AsyncBundleLoad(this);
    }

    //------------------------------------------------------------------------
    void OnLevelWasLoaded(int levelIndex)
    {
        // Only a bundle that is still held, and whose owning level differs from the level just
        // loaded, is released.
        if (m_assetBundle != null && m_owningLevelName != Application.loadedLevelName)
        {
            Debug.Log("Unloading AssetBundle " + name);
            StartCoroutine(Unload());
        }
    }

    //------------------------------------------------------------------------
    private IEnumerator Unload()
    {
        // Waits out any level load still in progress; Unload(true) also destroys objects that were
        // loaded from the bundle.
        while (Application.isLoadingLevel)
            yield return 0;

        if (m_assetBundle != null)
        {
            m_assetBundle.Unload(true);
            m_assetBundle = null;
        }
    }

    //------------------------------------------------------------------------
    private IEnumerator _Load(string uri, bool additive)
    {
        // When a bundle is already held, no work is done and the state keeps its current value, so
        // the returned wrapper finishes as soon as that value is Success.
        if (m_assetBundle == null)
        {
            m_state = eState.InProgress;
            // uri must end with a separator because the file name is appended directly: "bundles/"
            // with name "Forest" gives "bundles/Forest.unity3d".
            uri = uri + name + ".unity3d";
            Debug.Log("Loading AssetBundle from " + uri);

            WWW www = WWW.LoadFromCacheOrDownload(uri, m_versionNumber);
            yield return www;

            // On a download error, the message is kept and the level named after this object is
            // still loaded. The state then ends as Success so waiting wrappers finish, while
            // m_assetBundle stays null so a later call tries the download again.
            if (www.error != null)
            {
                m_error = www.error;
                m_state = eState.Failure;
                if (additive)
                {
                    m_owningLevelName = Application.loadedLevelName;
                    yield return Application.LoadLevelAdditiveAsync(name);
                }
                else
                {
                    m_owningLevelName = name;
                    yield return Application.LoadLevelAsync(name);
                }
                m_state = eState.Success;
            }
            else
            {
                // Load asset bundle
                m_assetBundle = www.assetBundle;
                if (additive)
                {
                    // An additive load makes the current level the owner, so the bundle stays
                    // until some other level loads; a full load makes the bundle's own scene the
                    // owner.
                    m_owningLevelName = Application.loadedLevelName;
                    yield return Application.LoadLevelAdditiveAsync(name);
                }
                else
                {
                    m_owningLevelName = name;
                    yield return Application.LoadLevelAsync(name);
                }
                // Waits one more frame after the level load before reporting Success.
                yield return 0;

                m_state = eState.Success;
            }
        }
    }

    //------------------------------------------------------------------------
    private eState m_state = eState.InProgress;
    private AssetBundle m_assetBundle = null;

    // Error data
    private string m_owningLevelName = "";
    private string m_error = "";
}
