using UnityEngine;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Ionic.Zlib;

// This class stores small amouts of global state data
// Like the music & sound settings
public class GlobalSettings : MonoBehaviour 
{
    static GlobalSettings   g_instance;
	public float m_musicVolume = 1.0f;		// Linear vol from 0.0f->1.0f
	public float m_sfxVolume = 1.0f;
	public string[] m_profileNames = { "Empty", "Empty", "Empty" };
	
	public GlobalSettings() {}
	
	static string m_filename = "Settings.sav";	

    void Awake()
    {
        g_instance = this;

        // We don't want to be destroyed, we are the only instance you know
        DontDestroyOnLoad(this.gameObject);

	    m_filename = Path.Combine(Application.persistentDataPath, m_filename);

        // Load any settings we may have
	    Load();
    }

	public void Save()
	{
		SettingsData settingsData = new SettingsData();  
		
		// open destination save file
		Stream stream = File.Open(m_filename, FileMode.OpenOrCreate);	
		
		// save our serialisation data to file
		BinaryFormatter serializer = new BinaryFormatter();
        serializer.Binder = new VersionDeserializationBinder();
		serializer.Serialize(stream, settingsData);
		
		// close stream
		stream.Close();
	}
	
	public bool Load()
	{
		// If no file exists, don't try and load it. 
		if(File.Exists(m_filename))
		{
			// Load the serial file
			SettingsData settingsData = new SettingsData();
			
			Stream stream = File.Open(m_filename, FileMode.Open);	
			
			BinaryFormatter deserializer = new BinaryFormatter();
            deserializer.Binder = new VersionDeserializationBinder();
			settingsData = (SettingsData)deserializer.Deserialize(stream);
			
			stream.Close();
			
			// Verify we loaded something sensible...
			if (settingsData != null)
			{
				// Clamp sound / music values
				m_sfxVolume = Mathf.Clamp(m_sfxVolume, 0.0f, 1.0f);
				m_musicVolume = Mathf.Clamp(m_musicVolume, 0.0f, 1.0f);
			}

			// Check if we need to reset our setting
			if( settingsData.IsDataCorrupt() )
			{
				Debug.Log("Settings corrupt or out of date - overwriting");
				Save();
                return false;
			}
		}
		else
		{
			// Create a settings file
			Save();
		}

        // No errors encountered on load
        return true;
	}
	
	public void OnLoadProfile(SerializationInfo info)
	{
		m_musicVolume = (float)info.GetValue("MusicVolume", typeof(float));
		m_sfxVolume = (float)info.GetValue("SfxVolume", typeof(float));
		m_profileNames[0] = (string)info.GetValue("ProfileName1", typeof(string));
		m_profileNames[1] = (string)info.GetValue("ProfileName2", typeof(string));
		m_profileNames[2] = (string)info.GetValue("ProfileName3", typeof(string));	
	}
	
	public void OnSaveProfile(SerializationInfo info)
	{
		info.AddValue ("MusicVolume", m_musicVolume);
		info.AddValue ("SfxVolume", m_sfxVolume);
		info.AddValue ("ProfileName1", m_profileNames[0]);
		info.AddValue ("ProfileName2", m_profileNames[1]);
		info.AddValue ("ProfileName3", m_profileNames[2]);
	}

    public static GlobalSettings Instance()
    {
        return g_instance;
    }
}
