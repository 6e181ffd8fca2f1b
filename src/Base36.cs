/// <summary>
/// Stage ids as share codes: digits 0-9 then A-Z, most significant first.
/// </summary>
public static class Base36
{
    private const string Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

    public static string Encode(long value)
    {
        string result = string.Empty;
        do
        {
            result = Digits[(int)(value % 36)] + result;
            value /= 36;
        }
        while (value > 0);
        return result;
    }

    public static long Decode(string value)
    {
        long result = 0;
        foreach (char c in value.ToUpper())
        {
            result = result * 36 + Digits.IndexOf(c);
        }
        return result;
    }
}
