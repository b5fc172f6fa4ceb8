/*
 * Static helpers for the online layer: hex digests (MD5, SHA-256, HMAC-SHA256), rebuilding secrets
 * from int arrays in OnlineConstants, and signing payloads as "base64.checksum". The checksum is
 * the SHA-256 hex of the base64 text, a dot and a secret, so DecodeSignedData recomputes it with
 * the same secret and returns the decoded text only when it matches.
 */
using System;
using System.IO;
using UnityEngine;
using System.Text;
using System.Security.Cryptography;
using UnityEngine.Networking;

namespace PrivoTro.DragonFire
{
	public class OnlineChecksum
	{
		public OnlineChecksum()
		{
		}

		public static string MD5(string data)
		{
			UTF8Encoding encoding = new UTF8Encoding();
			byte[] bytes = encoding.GetBytes(data);
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			byte[] hash = md5.ComputeHash(bytes);
			string hex = string.Empty;
			// "{0:x2}" writes each byte as two lowercase hex digits, so byte 0x0A becomes "0a" and
			// a 16-byte digest becomes 32 characters.
			foreach (byte b in hash)
			{
				hex += string.Format("{0:x2}", b);
			}
			return hex.PadLeft(32, '0');
		}

		public static string Sha256(string data)
		{
			byte[] bytes = System.Text.Encoding.ASCII.GetBytes(data);
			SHA256Managed sha = new SHA256Managed();
			byte[] hash = sha.ComputeHash(bytes);
			string hex = string.Empty;
			foreach (byte b in hash)
			{
				hex += string.Format("{0:x2}", b);
			}
			return hex;
		}

		public static string HMACSha256(string data, string secret)
		{
			byte[] bytes = System.Text.Encoding.ASCII.GetBytes(data);
			HMACSHA256 hmac = new HMACSHA256(System.Text.Encoding.ASCII.GetBytes(secret));
			byte[] hash = hmac.ComputeHash(bytes);
			string hex = string.Empty;
			foreach (byte b in hash)
			{
				hex += string.Format("{0:x2}", b);
			}
			return hex;
		}
		
		/// <summary>
		/// Multiplication binds tighter than XOR, so each int is XORed with 70 times its 1-based
		/// position: 70 for the first entry, 140 for the second, and so on. Each result is then
		/// cast to a char.
		/// </summary>
		private static string DecodeSecrect(int[] bytes)
		{
			string secret = string.Empty;
			for (int i = 0; i < bytes.Length; i++)
			{
				int encoded = bytes[i];
				char c = (char)((encoded ^ 70 * (i + 1)));
				secret += c;
			}
			return secret;
		}

		public static string GetBattleSecret()
		{
        
			return DecodeSecrect(OnlineConstants.BattleSecretBytes);
		}

		public static string GetGenericSecret()
		{
			
			return DecodeSecrect(OnlineConstants.GenericSecretBytes);
		}

		/// <summary>
		/// Standard base64 has no '.' character, so the single dot added here is the only one in
		/// the result. DecodeSignedData relies on that when it splits the string into exactly two
		/// parts.
		/// </summary>
		public static string SignJSonData(string data, string secret)
		{
			byte[] dataBytes = Encoding.UTF8.GetBytes(data);
			string base64Data = System.Convert.ToBase64String(dataBytes);
			string checksum = OnlineChecksum.Sha256(base64Data + "." + secret);
			return base64Data + "." + checksum;
		}

		/// <summary>
		/// Returns null when the input does not split into exactly two parts or when the recomputed
		/// checksum differs from the second part. The comparison is case-sensitive against the
		/// lowercase hex that Sha256 produces.
		/// </summary>
		public static string DecodeSignedData(string data, string secret)
		{
			string[] split = data.Split('.');
			if (split.Length == 2)
			{
				string checksum = OnlineChecksum.Sha256(split[0] + "." + secret);
				if (checksum.Equals(split[1]))
				{
					byte[] valueBytes = System.Convert.FromBase64String(split[0]);
					string value = Encoding.UTF8.GetString(valueBytes);
					return value;
				}
			}
			return null;
		}
		
		public static string GetLootAdRewardCheckSum(string seed)
		{
			// Concatenating with String.Empty turns a null seed into an empty string before
			// hashing. The key is the generic secret.
			return OnlineChecksum.HMACSha256(String.Empty + seed, OnlineChecksum.GetGenericSecret());
		}
	}
	
	public class OnlineRequestLogger
	{
		static System.IO.StreamWriter logFile = null;
		static System.IO.StreamWriter logRDVFile = null;

		
		static OnlineRequestLogger()
		{
		}

		~OnlineRequestLogger()
		{
		}
		
		public static void LogRequest(UnityWebRequest request, float deltaTime)
		{
		}

		public static void LogRequestToFile(string url, string method, string data, int responseStatus, string responseData, float deltaTime)
		{
		}
		
		public static void LogRequestToRDVFile(string url, string method, string data, int responseStatus, string responseData, float deltaTime)
		{
		}
	}	
}
