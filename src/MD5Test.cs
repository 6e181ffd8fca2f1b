using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The lower-case hex MD5 of a string, used to sign server requests.
/// </summary>
public class MD5Test
{
    public static string Md5Sum(string strToEncrypt)
    {
        byte[] hashBytes = MD5.HashData(Encoding.UTF8.GetBytes(strToEncrypt));
        StringBuilder hash = new StringBuilder();
        for (int i = 0; i < hashBytes.Length; i++)
        {
            hash.Append(hashBytes[i].ToString("x2"));
        }
        return hash.ToString();
    }
}
