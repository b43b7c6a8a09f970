using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;
using Dorretra.Config;

namespace Dorretra.Util
{
	/// <summary>
	/// App version and store page, the hashes and ciphers the server protocol asks for, and UI positions.
	/// </summary>
	public class Util
	{
		public static string GetAppVersion()
		{
			return Application.version;
		}

		/// <summary>
		/// The App Store page on iOS (by the config's iOSAppID), the Play Store app on Android, and the
		/// Play Store web page elsewhere.
		/// </summary>
		public static string GetAppStoreUrl()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.IPhonePlayer:
					DorretraSDKConfig config = Singleton<DorretraConfigManager>.Instance.config;
					return "itms-apps://itunes.apple.com/app/id" + (config != null ? config.iOSAppID : string.Empty);
				case RuntimePlatform.Android:
					return "market://details?id=" + Application.identifier;
				default:
					return "https://play.google.com/store/apps/details?id=" + Application.identifier;
			}
		}

		/// <summary>
		/// Lowercase hex MD5 of the UTF-8 bytes, e.g. "abc" gives "900150983cd24fb0d6963f7d28e17f72".
		/// </summary>
		public static string MD5(string text)
		{
			using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
			{
				byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
				StringBuilder sb = new StringBuilder(hash.Length * 2);
				foreach (byte b in hash)
				{
					sb.Append(b.ToString("x2"));
				}
				return sb.ToString();
			}
		}

		/// <summary>
		/// Rijndael with 128-bit blocks (AES): the 16-character key and iv give AES-128 in CBC mode with
		/// PKCS7 padding; the cipher text is returned in Base64 to travel in a form field.
		/// </summary>
		public static string EncryptRJ128(string plainText, string key, string iv)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Mode = CipherMode.CBC;
				aes.Padding = PaddingMode.PKCS7;
				aes.Key = Encoding.UTF8.GetBytes(key);
				aes.IV = Encoding.UTF8.GetBytes(iv);
				using (ICryptoTransform encryptor = aes.CreateEncryptor())
				{
					byte[] data = Encoding.UTF8.GetBytes(plainText ?? string.Empty);
					return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
				}
			}
		}

		/// <summary>
		/// Where a point of a UI element lies in its root canvas, as an anchored position there. The ratio
		/// picks the point inside the element's rect: (0, 0) its lower left corner, (1, 1) its upper right.
		/// </summary>
		public static Vector2 GetCanvasPosition(RectTransform rectTransform, Vector2 ratio)
		{
			Rect rect = rectTransform.rect;
			Vector3 world = rectTransform.TransformPoint(new Vector3(rect.x + rect.width * ratio.x, rect.y + rect.height * ratio.y, 0f));

			Canvas canvas = rectTransform.GetComponentInParent<Canvas>();
			while (canvas != null && !canvas.isRootCanvas)
			{
				canvas = canvas.transform.parent.GetComponentInParent<Canvas>();
			}
			if (canvas == null)
			{
				return new Vector2(world.x, world.y);
			}
			Vector3 local = canvas.transform.InverseTransformPoint(world);
			return new Vector2(local.x, local.y);
		}
	}
}
