/*
 * Saves and restores a GameObject hierarchy's state in PlayerPrefs under the object's name. Saving
 * walks the transform tree depth-first and sends each node "OnSaveProfile" with a shared profile.
 * The results are binary-serialized, zlib-compressed and encrypted to a string. Reading reverses
 * this and sends each node "OnLoadProfile". The static g_callback points at SaveCallback or
 * LoadCallback only while serialization runs.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public class PersistantGameObject : MonoBehaviour
{
	/// <summary>
	/// When false, only the root object gets the save or load message, not its descendants.
	/// </summary>
	public bool m_recursive = true;

	public MemoryStream GetSaveStream()
	{
		// SerialisedData reads this static callback, so it must be set before the object is built
		// and serialized.
		DataSerialisationTool.SerialisedData.g_callback = 
			this.SaveCallback;

		DataSerialisationTool.SerialisedData data = 
			new DataSerialisationTool.SerialisedData();

		MemoryStream memoryStream = new MemoryStream();
		BinaryFormatter bf = new BinaryFormatter();
		bf.Serialize(memoryStream, data);
		DataSerialisationTool.SerialisedData.g_callback = null;

		return memoryStream;
	}

	public void Write()
	{
		// The key is the GameObject's name, so Read only finds this data on an object with the
		// same name.
		byte[] rawdata = GetSaveData();
		string base64Encoded_Encryptedrawdata = Encryption.Instance().EncryptToString(rawdata);
		PlayerPrefs.SetString(gameObject.name, base64Encoded_Encryptedrawdata);
		DataSerialisationTool.SerialisedData.g_callback = null;
	}

	private byte[] GetSaveData()
	{
		DataSerialisationTool.SerialisedData.g_callback = 
			this.SaveCallback;

		DataSerialisationTool.SerialisedData data = 
			new DataSerialisationTool.SerialisedData();

		MemoryStream memoryStream = new MemoryStream();

		// Leaving the using block flushes the remaining compressed bytes before ToArray reads the
		// buffer.
		using (Ionic.Zlib.ZlibStream ZlibStream = new Ionic.Zlib.ZlibStream(memoryStream, Ionic.Zlib.CompressionMode.Compress, Ionic.Zlib.CompressionLevel.BestCompression))
		{
			BinaryFormatter bf = new BinaryFormatter();
			bf.Serialize(ZlibStream, data);
		}
		return memoryStream.ToArray();
	}

	private bool SaveCallback(SerializationInfo info)
	{
		SaveProfileUtil profile = new SaveProfileUtil(info);
		// Passes the profile to every node, so each node's data lands in the same
		// SerializationInfo.
		SaveProfileRecursive(transform, profile);
		return true;
	}

	private void SaveProfileRecursive(Transform root, SaveProfileUtil profile)
	{
		if (root != null)
		{
			// Push and pop bracket each node, so the profile's path follows the node's place in
			// the tree.
			profile.PushPath(root.name);

			if (root.gameObject != null)
			{
				root.gameObject.SendMessage("OnSaveProfile", profile, SendMessageOptions.DontRequireReceiver);
			}

			if (m_recursive)
			{
				for (int child = 0; child < root.GetChildCount(); ++child)
				{
					SaveProfileRecursive(root.GetChild(child), profile);
				}
			}
			profile.PopPath();

		}
	}

	public void Read()
	{
		if (PlayerPrefs.HasKey(gameObject.name))
		{
			string base64Encoded_Encryptedrawdata = PlayerPrefs.GetString(gameObject.name);
			if (!string.IsNullOrEmpty(base64Encoded_Encryptedrawdata))
			{
				byte[] rawrawdata = Encryption.Instance().DecryptToBytes(base64Encoded_Encryptedrawdata);
				MemoryStream m_LoadMemoryStream = new MemoryStream(rawrawdata);

				DataSerialisationTool.SerialisedData.g_callback =
					this.LoadCallback;

				using (Ionic.Zlib.ZlibStream ZlibStream = new Ionic.Zlib.ZlibStream(m_LoadMemoryStream, Ionic.Zlib.CompressionMode.Decompress))
				{
					BinaryFormatter bf = new BinaryFormatter();
					// Uses a custom binder to resolve the serialized types while reading.
					bf.Binder = new DataSerialisationTool.VersionDeserializationBinder2();
					bf.Deserialize(ZlibStream);
				}

				m_LoadMemoryStream.Close();

				// Clears the callback so a later serialization does not call back into this
				// object.
				DataSerialisationTool.SerialisedData.g_callback = null;


				Debug.Log("LOADED V1 " + name);
			}
			else
			{
				Debug.Log("No data in " + gameObject.gameObject);
			}
		}
		else
		{
			Debug.LogWarning("No Key for " + gameObject.name, gameObject);
		}
	}

	private bool LoadCallback(SerializationInfo info)
	{
		LoadProfileUtil profile = new LoadProfileUtil(info);
		LoadProfileRecursive(transform, profile);
		return true;
	}

	private void LoadProfileRecursive(Transform root, LoadProfileUtil profile)
	{
		profile.PushPath(root.name);

		root.gameObject.SendMessage("OnLoadProfile", profile, SendMessageOptions.DontRequireReceiver);

		if (m_recursive)
		{
			for (int child = 0; child < root.GetChildCount(); ++child)
			{
				LoadProfileRecursive(root.GetChild(child), profile);
			}
		}
		profile.PopPath();
	}
}
