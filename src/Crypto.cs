using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace eNet
{
    // the profile database file's encoding: the file holds the XML text (UTF-8),
    // encrypted with AES (CBC, PKCS#7 padding) under the key and IV below, and nothing else
    class Crypto
    {
        private static readonly byte[] m_pKey =
        {
            0x5a, 0x5b, 0x91, 0x18, 0xc4, 0xf5, 0x69, 0x81, 0xaa, 0x99, 0xe8, 0x14, 0x24, 0x66, 0x6c, 0x31,
            0xf2, 0x95, 0x43, 0xae, 0xd2, 0x27, 0xea, 0xd4, 0x33, 0xcb, 0x4c, 0x21, 0xcb, 0x49, 0x75, 0xe8
        };
        private static readonly byte[] m_pIV =
        {
            0x15, 0x9c, 0xed, 0x4b, 0xa3, 0x78, 0xe6, 0x98, 0x16, 0x31, 0x7b, 0x93, 0x9f, 0xd1, 0xbf, 0x66
        };

        // returns the XML text of an encoded file; throws when the file wasn't encoded this way
        public string Decode(string szFileName)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = m_pKey;
                return Encoding.UTF8.GetString(aes.DecryptCbc(File.ReadAllBytes(szFileName), m_pIV));
            }
        }

        // writes the text, encoded, to the file
        public void EncryptFileW(string szText, string szFileName)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = m_pKey;
                File.WriteAllBytes(szFileName, aes.EncryptCbc(Encoding.UTF8.GetBytes(szText), m_pIV));
            }
        }
    }
}
