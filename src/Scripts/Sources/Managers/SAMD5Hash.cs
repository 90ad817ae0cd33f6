/*
 * Turns a string's UTF-8 bytes into an MD5 digest written as lowercase hex.
 */
using System.Security.Cryptography;
using System.Text;

public static class SAMD5Hash
{
	public static string GetMd5Hash(MD5 md5Hash, string input)
	{
		byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));
		StringBuilder sBuilder = new StringBuilder();
		// Format x2 gives two digits for each byte, so 10 becomes 0a and 16 bytes make 32
		// characters.
		for (int i = 0; i < data.Length; i++)
			sBuilder.Append(data[i].ToString("x2"));
		return sBuilder.ToString();
	}
}
