/*
 * Derives one AES key and IV from SHA-256 hashes when the single instance is built, then turns
 * save bytes into base64 ciphertext and back with them. Instance creates that object lazily under
 * a lock, and each encrypt or decrypt call builds its own Aes object, so calls share only the
 * read-only key and IV.
 */
using System;
using System.Security.Cryptography;
using System.Text;

// Encrypts save data (AES) into a base64 string for PlayerPrefs and back. Thread safe: the game saver calls it from a worker thread.
public class Encryption
{
	private static readonly object g_lock = new object();
	private static Encryption g_instance = null;

	private readonly byte[] m_key;
	private readonly byte[] m_iv;

	public static Encryption Instance()
	{
		lock (g_lock)
		{
			if (g_instance == null)
			{
				g_instance = new Encryption();
			}
			return g_instance;
		}
	}

	private Encryption()
	{
		using (SHA256 sha = SHA256.Create())
		{
			m_key = sha.ComputeHash(Encoding.UTF8.GetBytes("GlobalOutbreak.SaveData.Key"));
			byte[] ivHash = sha.ComputeHash(Encoding.UTF8.GetBytes("GlobalOutbreak.SaveData.IV"));
			m_iv = new byte[16];
			// SHA-256 gives 32 bytes, a 256-bit AES key, but the IV is one 16-byte AES block, so
			// only the first 16 bytes of the second hash are kept.
			Array.Copy(ivHash, m_iv, m_iv.Length);
		}
	}

	public string EncryptToString(byte[] data)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = m_key;
			aes.IV = m_iv;
			using (ICryptoTransform encryptor = aes.CreateEncryptor())
			{
				return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
			}
		}
	}

	public byte[] DecryptToBytes(string encrypted)
	{
		// Text that is not base64 throws a FormatException here, before any decryption.
		byte[] data = Convert.FromBase64String(encrypted);
		using (Aes aes = Aes.Create())
		{
			aes.Key = m_key;
			aes.IV = m_iv;
			using (ICryptoTransform decryptor = aes.CreateDecryptor())
			{
				return decryptor.TransformFinalBlock(data, 0, data.Length);
			}
		}
	}
}
