// Stand-in for PCLCrypto: PBKDF2-SHA1 key derivation and AES-CBC with PKCS7 from System.Security.Cryptography.
using System.Security.Cryptography;

namespace PCLCrypto
{
	public enum SymmetricAlgorithm
	{
		AesCbcPkcs7
	}

	public class CryptographicKey
	{
		internal byte[] Key;
	}

	public static class NetFxCrypto
	{
		public static class DeriveBytes
		{
			public static byte[] GetBytes(string password, byte[] salt, int iterations, int cb)
			{
				using (var kdf = new Rfc2898DeriveBytes(password, salt, iterations))
					return kdf.GetBytes(cb);
			}
		}
	}

	public static class WinRTCrypto
	{
		public static class CryptographicBuffer
		{
			public static byte[] GenerateRandom(int length)
			{
				var bytes = new byte[length];
				using (var rng = RandomNumberGenerator.Create())
					rng.GetBytes(bytes);
				return bytes;
			}
		}

		public class SymmetricKeyAlgorithmProvider
		{
			/// <summary>
			/// The algorithm argument is ignored and every key is used for AES-CBC with PKCS7,
			/// unlike PCLCrypto, which opens the algorithm it is given.
			/// </summary>
			public static SymmetricKeyAlgorithmProvider OpenAlgorithm(SymmetricAlgorithm algorithm) => new SymmetricKeyAlgorithmProvider();

			public CryptographicKey CreateSymmetricKey(byte[] keyMaterial) => new CryptographicKey { Key = keyMaterial };
		}

		/// <summary>A null iv means a zero IV.</summary>
		public static class CryptographicEngine
		{
			public static byte[] Encrypt(CryptographicKey key, byte[] data, byte[] iv)
			{
				using (var aes = Create(key, iv))
				using (var t = aes.CreateEncryptor())
					return t.TransformFinalBlock(data, 0, data.Length);
			}

			public static byte[] Decrypt(CryptographicKey key, byte[] data, byte[] iv)
			{
				using (var aes = Create(key, iv))
				using (var t = aes.CreateDecryptor())
					return t.TransformFinalBlock(data, 0, data.Length);
			}

			static Aes Create(CryptographicKey key, byte[] iv)
			{
				var aes = Aes.Create();
				aes.Mode = CipherMode.CBC;
				aes.Padding = PaddingMode.PKCS7;
				aes.Key = key.Key;
				aes.IV = iv ?? new byte[16];
				return aes;
			}
		}
	}
}
