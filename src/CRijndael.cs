using System;
using System.IO;
using System.Security.Cryptography;

namespace IxneFen.Classes
{
	/// <summary>
	/// Rijndael (AES) encryption of the licence, program and veil keys. A key of any length is
	/// hashed into a 256-bit cipher key and a 128-bit initialisation vector, so the same key always
	/// gives the same result. Decrypting data that this key did not encrypt throws.
	/// </summary>
	public class CRijndael
	{
		public byte[] EncryptData(byte[] data, byte[] key)
		{
			return Transform(data, key, true);
		}

		public byte[] DecryptData(byte[] data, byte[] key)
		{
			return Transform(data, key, false);
		}

		static byte[] Transform(byte[] data, byte[] key, bool encrypt)
		{
			using (RijndaelManaged rijndael = new RijndaelManaged())
			using (SHA256 sha = SHA256.Create())
			using (MD5 md5 = MD5.Create())
			{
				rijndael.Key = sha.ComputeHash(key);
				rijndael.IV = md5.ComputeHash(key);
				ICryptoTransform transform = encrypt ? rijndael.CreateEncryptor() : rijndael.CreateDecryptor();
				using (MemoryStream ms = new MemoryStream())
				{
					using (CryptoStream cs = new CryptoStream(ms, transform, CryptoStreamMode.Write))
					{
						cs.Write(data, 0, data.Length);
					}
					return ms.ToArray();
				}
			}
		}
	}
}
