using System;
using System.Security.Cryptography;
using System.Text;

public static class Encryption
{
	// AES-CBC with key SHA256(pass) and IV MD5(pass): the same text and pass always give the same result
	public static string EncryptString(string text, string pass)
	{
		byte[] passBytes = Encoding.UTF8.GetBytes(pass);
		byte[] data = Encoding.UTF8.GetBytes(text);
		using (SHA256 sha = SHA256.Create())
		using (MD5 md5 = MD5.Create())
		using (Aes aes = Aes.Create())
		{
			aes.Key = sha.ComputeHash(passBytes);
			aes.IV = md5.ComputeHash(passBytes);
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			using (ICryptoTransform encryptor = aes.CreateEncryptor())
			{
				return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
			}
		}
	}
}
