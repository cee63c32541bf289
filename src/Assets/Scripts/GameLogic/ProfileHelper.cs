/*
 * Parses profile JSON into a ProfileV1 according to a version number. Private helpers hash a
 * string's UTF-8 bytes with MD5 and write the digest as lowercase hex.
 */
using System.Text;
using System.Security.Cryptography;
using MiniJSON;
using Utils;

namespace GameLogic
{
    public static class ProfileHelper
    {
        public const int ProfileVersion = 1;

        public static ProfileV1 Deserialize(string json, int version)
        {
            switch (version)
            {
                case 1:
                    return MiniJsonHelper.Deserialize(json, MiniJsonHelper.ConvertType<ProfileV1>);

                default:
                    // Any version other than 1 throws.
                    throw new ImpossibleCaseException();
            }
        }

        private static string Md5(string data)
        {
            var dataBytes = Encoding.UTF8.GetBytes(data);

            var md5Calc = new MD5CryptoServiceProvider();

            var hashBytes = md5Calc.ComputeHash(dataBytes);

            var result = string.Empty;

            foreach (var b in hashBytes)
            {
                // Each byte is split into its high and low nibble. For example, 167 gives 10 and
                // 7, written as "a7", so the 16-byte digest becomes 32 characters.
                var hi4 = b / 16;

                var lo4 = b % 16;

                result += ToHex(hi4);

                result += ToHex(lo4);
            }

            return result;
        }

        private static char ToHex(int value)
        {
            // Values 10 to 15 map to 'a' to 'f', and 0 to 9 map to '0' to '9'.
            if (value >= 10)
            {
                return (char)('a' + (value - 10));
            }

            return (char)('0' + value);
        }
    }
}
