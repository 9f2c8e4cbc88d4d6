using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Ionic.Zlib;
using System.Threading;


public class AsyncGameSaver : MonoBehaviour 
{

    // inner class to hold our save data. 
    class SaveData
    {
        public string   name = string.Empty;
        public MemoryStream source = null;
        public string dest = null;
    };

    /// <summary>
    /// Set for the whole run of DoSave, including the frames it spends waiting, so Save refuses to
    /// start a second run.
    /// </summary>
    volatile bool m_isBusy = false;

    // save data for persistant object
    List<SaveData> m_saveData = new List<SaveData>();

    // Kick off the process of saving. This could take some time if there are a lot of persistant objects
    // any old save progress will be discarded. 
    public bool Save(bool async)
    {
		if( !m_isBusy )
		{
	        StartCoroutine(DoSave(async));
			return true;	// Success
		}
		else
		{
			return false;	// Fail
		}
    }

    public bool IsBusy()
    {
        return m_isBusy;
    }    

	// Worker method to kick off the process of going through our children and getting stuff serialised
	IEnumerator DoSave(bool async)
	{
		// StartCoroutine runs this synchronously up to the first yield, so the flag is already set
		// when Save returns true.
		m_isBusy = true;

        m_saveData.Clear();

        // grab all the persistant objects under us        
        PersistantGameObject[] persistantG0s = gameObject.GetComponentsInChildren<PersistantGameObject>();


        foreach (PersistantGameObject pgo in persistantG0s)
        {
            if (pgo != null)
            {
                // Get all of this object's data into a stream
                SaveData data = new SaveData();
                data.name = pgo.gameObject.name;
                // All streams are gathered here on the main thread before any worker starts; the
                // worker then only reads and fills m_saveData.
                data.source = pgo.GetSaveStream();

                m_saveData.Add(data);

            }

        }
        

        // With no persistent objects nothing is written: no entries, no version number and no
        // PlayerPrefs.Save.
        if (m_saveData.Count > 0)
        {
            // Now process all of the streams on a background thread
            // Loop until it's done

            if (async)
            {
                Thread processStringThread = new Thread(ProcessSaveData);
                processStringThread.Start();

                // Polled once per frame; the main thread does not touch m_saveData again until the
                // worker has ended.
                while (processStringThread.IsAlive)
                {
                    yield return 0;
                }
            }
            else
            {
                ProcessSaveData();
            }

            // PlayerPrefs is written only here, on the main thread, after processing has finished.
            foreach (SaveData data in m_saveData)
            {
                // An object whose stream was null gets no dest, so its earlier stored entry is
                // left as it was.
                if (data.dest != null)
                {
                    PlayerPrefs.SetString(data.name, data.dest);
                }
            }

            // save version number
            PlayerPrefs.SetInt("SaveGameVersion", 1);


            // Finially, flush our write buffers to disk!
            PlayerPrefs.Save();

            Debug.Log("Game data saved");
        }

        m_saveData.Clear();

		// Done
		m_isBusy = false;
	}

	// Compress each save stream, then store it encrypted as a string.
	// This can be done in a background thread    
	void ProcessSaveData()
	{
        foreach (SaveData data in m_saveData)
        {
            if (data.source != null)
            {
                MemoryStream memOut = new MemoryStream();

                // Disposing the compressor flushes its final block before ToArray runs, and
                // ToArray still works on the MemoryStream after it is closed.
                using (Ionic.Zlib.ZlibStream compressor = new Ionic.Zlib.ZlibStream(memOut, Ionic.Zlib.CompressionMode.Compress, Ionic.Zlib.CompressionLevel.BestCompression))
                {
                    // WriteTo copies the whole buffer whatever the stream's Position is.
                    data.source.WriteTo(compressor);
                }

                data.dest = Encryption.Instance().EncryptToString(memOut.ToArray());
            }
        }
 	}

}
