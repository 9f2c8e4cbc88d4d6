using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization;

// This class is in charge of keeping track of the version numbers
// for each tweak file. 
// This keeps track of just the revision number

// this class is used for when a user presses the "update" button 
// so that it can be guaranteed that all the scripts have most recent files. 



public class OnlineTweakFileVersionController: MonoBehaviour
{
	private bool m_dirty;

	// version number for each tweak file
	private Dictionary<string, int> m_fileVersions = new Dictionary<string, int>(32);

	private static OnlineTweakFileVersionController g_instance = null;
	
	public static OnlineTweakFileVersionController Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;


		// look for local file
		string localFile = GetFullFileLocalPath();
		
		if (File.Exists(localFile))
		{
			// kick off load
			DataSerialisationTool.Load(localFile, LoadCallback);			
		}	

		Debug.Log("LOADING TWEAK VERSIONS");
		foreach(KeyValuePair<string,int> version in m_fileVersions)
		{
			Debug.Log(version.Key + " version=" + version.Value);
		}
	}



    // returns the version of the tweak file with this name
    // 0 = no version = revert to local file
    public int GetVersionNumber(string filename)
    {
        int version;

        if (m_fileVersions.TryGetValue(filename, out version))
        {
            return version;
        }

        return 0;
    }


	// Registers the provided tweak file revision in the lookup table
	public void SetVersionNumber(string filename, int version)
	{
		Debug.Log(filename + " version set to " + version);
		m_fileVersions[filename] = version;
		m_dirty = true;
	}


    void OnApplicationPause(bool pause)
    {
        if (m_dirty)
        {
			Debug.Log("Saving tweak versions");
			string localFile = GetFullFileLocalPath();
            DataSerialisationTool.Save(localFile, SaveCallback);
            m_dirty = false;
        }
    }

    void OnApplicationQuit()
    {
        if (m_dirty)
        {
			Debug.Log("Saving tweak versions");
			string localFile = GetFullFileLocalPath();
            DataSerialisationTool.Save(localFile, SaveCallback);
            m_dirty = false;
        }
    }	

    // SERIALISATION / DESERIALISATION
    // LOAD STATE
	// loads all settings from disk
    bool LoadCallback(SerializationInfo info)
    {
        LoadProfileUtil loader = new LoadProfileUtil(info);

        loader.SerialiseValue("m_fileVersions", ref m_fileVersions);

        return true;
    }

    // SAVE STATE
	// writes out all settings to disk
    bool SaveCallback(SerializationInfo info)
    {
		SaveProfileUtil saver = new SaveProfileUtil(info);

      	// Do serialisation here...
		saver.SerialiseValue("m_fileVersions", ref m_fileVersions);

        return true;
    }	

    //UTILITY FUNCTIONS

    // Path of the local version file
    private string GetFullFileLocalPath()
    {
        return Path.Combine(Application.persistentDataPath, "Versions.bin");
    }
}
