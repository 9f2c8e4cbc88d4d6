using UnityEngine;
using System.IO;
using System.Collections;
using System.Runtime.Serialization;

public class OnlineTweakedGameObject : MonoBehaviour
{
	// set to true when serialising, so we don't access the file while using it
	// this could be done due to possible double click on save button etc.
    bool						m_accessingFile = false;

    R2TweakFileDownloader m_downloader = null;

    // values filled out in editor
    public string m_url = "http://www.games.example/GlobalOutbreak/";	// Url to download file from
    public string m_savePath = "TweakFiles/";                                 // Path to download file to
    public string m_fileName = "Data.bin";                                    // File name
    public string m_saveMessage = "OnSaveTweaks";                             // Component method that sends serialisation data to tweak file
	public string m_loadMessage = "OnLoadTweaks";							  // Component method that reads serialisation data to tweak file
	public bool	  m_recursive = true;										  // when sending save & load messages, should it traverse the hierarchy

	void Start ()
	{
        // try and add our serialisation data downloader to 
        m_downloader = gameObject.AddComponent<R2TweakFileDownloader>();  


        // load from server is we are a release or we are not in editor
        // the check for release build is just in case the ShowFeatures is enabled and we're in editor
        if (!Application.isEditor && BuildSettings.IsRelease()) 
        {
            LoadFromServer();            
        }
	}

	public void LoadFromServer()
	{
        if (enabled && gameObject.active)
		{
			// first load local
			StartCoroutine(LoadTweakFile());

		}
	}

	IEnumerator LoadTweakFile()
    {
        // check if local file exists already and deserialise the data into the object
        if (FileExistsLocally())
        {
            LoadLocal();
        }

        // get the loacal file version and request URL
        int version = OnlineTweakFileVersionController.Instance().GetVersionNumber(m_fileName);

        m_downloader.DownloadTweakFile(m_fileName, version, OnFileDownloaded);
        yield break;        
        
    }

    // Called after file has download from server. 
    void OnFileDownloaded(byte[] bytes, int newVersionNumber)
    {
        // get current version of tweak file
        int prevVersionNumber = OnlineTweakFileVersionController.Instance().GetVersionNumber(m_fileName);

        File.WriteAllBytes(GetFullFileLocalPath(), bytes);                       

        // reload data onto the object
        if (LoadLocal())
        {
            OnlineTweakFileVersionController.Instance().SetVersionNumber(m_fileName, newVersionNumber);
        }

        Debug.Log("Download file " + m_fileName + " previousVersion=" + prevVersionNumber + " new version=" + newVersionNumber);
    }

    // Called from the editor to save tweaks
    public void Save(string segmentation)
    {
        if (!Application.isEditor)
        {
            Debug.LogError("Can't save params on " + Application.platform);
            return;
        }
		
		if(m_accessingFile)
		{
			return;
		}

		m_accessingFile = true;

		// Backup and save old file to editor dir
		int extensionIndex = m_fileName.LastIndexOf(".");
		string backupFileName = m_fileName.Substring(0, m_fileName.LastIndexOf("."));
		backupFileName += segmentation + m_fileName.Substring(extensionIndex, m_fileName.Length - extensionIndex);

		Debug.Log("Saving " + backupFileName);

		DataSerialisationTool.Save(Path.Combine("TweakFiles/", backupFileName), SaveCallback);
		
        m_accessingFile = false;      
    }

	// Load local file
    // Returns false if the file could not be loaded
	public bool LoadLocal()
    {
        // don't need to do any thing for these cases
        if( (Application.platform == RuntimePlatform.OSXEditor)
            || (Application.platform == RuntimePlatform.WindowsEditor)
        )
        {
            return true;
        }


        Debug.Log("Loading local " + m_fileName);
        string fullFile = GetFullFileLocalPath();
        
        if (File.Exists(fullFile))
        {
            if(m_accessingFile)
            {
                Debug.LogWarning("File already open " + m_fileName);
                return false;
            }

            m_accessingFile = true;

            if (!DataSerialisationTool.Load(fullFile, LoadCallback))
            {
                Debug.LogWarning("Failed to load " + m_fileName);
                m_accessingFile = false;
                return false;
            }

            m_accessingFile = false;
        }
        else
        { 
            Debug.LogWarning("Failed to find " + m_fileName);
        }

        return true;
    }

    // SERIALISATION / DESERIALISATION
    // SAVE STATE
    bool SaveCallback(SerializationInfo info)
    {
        SaveProfileUtil saver = new SaveProfileUtil(info);

        // recurse hierarchy
        SaveRecursive(transform, saver);
        return true;
    }

    // traverse the object's hierarchy and call the save message component method
    // this allows componenets to save their state by filling out the provided serialisation data object
    void SaveRecursive(Transform root, SaveProfileUtil profile)
    {			
		// write out any data under the new path
        profile.PushPath(root.name);	// Add this gameobjects name to the path
        root.gameObject.SendMessage(m_saveMessage, profile, SendMessageOptions.DontRequireReceiver);

        // are we to do our messaging recursively ?
        if (m_recursive)
        {
            for (int i = 0; i < root.GetChildCount(); ++i)
            {
                Transform child = root.GetChild(i);

                // We don't really want to save nested profiles either...
                if (child.GetComponent<OnlineTweakedGameObject>() == null)
                    SaveRecursive(child, profile);
            }
        }

		profile.PopPath();
    }

    // LOAD STATE
    bool LoadCallback(SerializationInfo info)
    {
        LoadProfileUtil loader = new LoadProfileUtil(info);
        try
        {
            // recurse game object hierarchy
            LoadRecursive(transform, loader);
        }
        catch (System.Exception)
        {
            Debug.LogWarning("Sorry, your file is corrupt :(" + m_fileName);
            return false;
        }

        return true;
    }

    void LoadRecursive(Transform root, LoadProfileUtil profile)
    {
		profile.PushPath(root.name);		// Add this gameobjects name to the path
        root.gameObject.SendMessage(m_loadMessage, profile, SendMessageOptions.DontRequireReceiver);

        // are we to do our messaging recursively ?
        if (m_recursive)
        {
            for (int i = 0; i < root.GetChildCount(); ++i)
            {
                Transform child = root.GetChild(i);

                // We don't really want to save nested profiles either...
                if (child.GetComponent<OnlineTweakedGameObject>() == null)
                    LoadRecursive(child, profile);
            }
        }
		
		profile.PopPath();   
    }

	public bool FileExistsLocally()
	{	
		return File.Exists(GetFullFileLocalPath());
	}
	
    public string GetFullFileSavePath()
    {
        return Path.Combine(m_savePath, m_fileName);
    }

    public string GetFullFileLocalPath()
    {
        return Path.Combine(Application.persistentDataPath, m_fileName);
    }
}
