using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using UnityEngine;
using Ionic.Zlib;

public class DataSerialisationTool
{
    // Loading and saving will be done through a delegate
    public delegate bool SerialiseDataCallback(SerializationInfo info);

    [Serializable]
    public class SerialisedData : ISerializable
    {
        public static bool g_lastOperationSuccessful = true;

        public static SerialiseDataCallback g_callback;

        public SerialisedData() {}

        public SerialisedData(SerializationInfo info, StreamingContext ctxt)
        {
            // when class is instantiated, it's because it has been serialised
            // so trigger the deserialisation data callback
            g_lastOperationSuccessful = g_callback(info);
        }

        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            // class is serialised in order to be saved to disk, trigger the callback
            // to serialise the data into the stream
            g_lastOperationSuccessful = g_callback(info);
        }
    }

    public static bool Save(string fileName, SerialiseDataCallback saveCallback)
    {
        try
        {
            if (SerialisedData.g_callback == null)
            {
                SerialisedData.g_callback = saveCallback;

                SerialisedData data = new SerialisedData();

                RijndaelManaged rijndael = new RijndaelManaged();

                using (Stream stream = File.Create(fileName))
                {
                    using (CryptoStream cryptoStream = new CryptoStream(stream, rijndael.CreateEncryptor(KEY, IV), CryptoStreamMode.Write))
                    {
                        using (ZlibStream zipStream = new ZlibStream(cryptoStream, Ionic.Zlib.CompressionMode.Compress, CompressionLevel.BestCompression))
                        {
                            BinaryFormatter serializer = new BinaryFormatter();

                            serializer.Serialize(zipStream, data);
                        }
                    }
                }  

                SerialisedData.g_callback = null;

                return SerialisedData.g_lastOperationSuccessful;
                 
            }

            // If we were already busy then we could not do the save
            return false;
        }
        catch (Exception ex)
        {
            Debug.LogWarning("Exception caught while trying to save game " + ex.ToString());
            SerialisedData.g_callback = null;
            return false;
        }
    }



    public sealed class VersionDeserializationBinder2 : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(typeName))
            {
                Type typeToDeserialize = null;

                assemblyName = System.Reflection.Assembly.GetExecutingAssembly().FullName;

                // The following line of code returns the type.
                typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));

                return typeToDeserialize;
            }

            return null;
        }
    }

    // Restore Data from a stream
    public static bool Load(Stream stream, SerialiseDataCallback loadCallback)
    {
        try
        {
            if (SerialisedData.g_callback == null)
            {
                SerialisedData.g_callback = loadCallback;


                RijndaelManaged rijndael = new RijndaelManaged();

                using (CryptoStream cryptoStream = new CryptoStream(stream, rijndael.CreateDecryptor(KEY, IV), CryptoStreamMode.Read))
                {
                    using (ZlibStream uncompressionStream = new ZlibStream(cryptoStream, Ionic.Zlib.CompressionMode.Decompress))
                    {
                        BinaryFormatter formatter = new BinaryFormatter();
                        // this binder is useful when deserilaising data between different assemblies of the same code
                        // even though filename and code would be exactly the same, a new hash identifer is created each 
                        // compilation. This "version deserialisation binder" BindToType function checks for this
                        // and deserialises correctly
                        formatter.Binder = new VersionDeserializationBinder2();
                        formatter.Deserialize(uncompressionStream);
                    }
                }


                stream.Close();

                // clear the callback, really not needed as class will get destroyed but there were exceptins in the past
                // so i'm keeping it extra safe
                SerialisedData.g_callback = null;

                return SerialisedData.g_lastOperationSuccessful;
                
            }

            // The load process was already busy!
            return false;
        }
        catch (System.Exception ex)
        {
            Debug.LogWarning("Exception caught while trying to load game " + ex.ToString());
            SerialisedData.g_callback = null;
            return false;
        }        
    }


    // Restore Data from a file
    public static bool Load(string fileName, SerialiseDataCallback loadCallback)
    {
        try
        {
            FileStream fileStream = File.Open(fileName, FileMode.Open);

            return Load(fileStream, loadCallback);
        }
        catch (System.Exception ex)
        {
            Debug.LogWarning("Exception caught while trying to load game " + ex.ToString());

            SerialisedData.g_callback = null;
            return false;
        }
    }

    static byte[] KEY = new byte[32];
    static byte[] IV = new byte[16];
}
