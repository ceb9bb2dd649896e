using System;
using System.IO;
using System.Security.Cryptography;

namespace GalveLio.Data
{
    public static class QEncryptDecrypt
    {
        /// <summary>
        /// To encrypt a file with AES: the output holds the salt (16 bytes), the IV (16 bytes), then the cipher text.
        /// The key is derived from the password and the salt with PBKDF2 (10000 iterations).
        /// </summary>
        public static void Encrypt(string strInFile, string strOutFile, string strPassword)
        {
            byte[] bytSalt = new byte[16];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytSalt);
            }
            using (Rfc2898DeriveBytes obKey = new Rfc2898DeriveBytes(strPassword ?? "", bytSalt, 10000))
            using (Aes obAes = Aes.Create())
            {
                obAes.Key = obKey.GetBytes(32);
                obAes.GenerateIV();
                using (FileStream fsOut = new FileStream(strOutFile, FileMode.Create, FileAccess.Write))
                {
                    fsOut.Write(bytSalt, 0, bytSalt.Length);
                    fsOut.Write(obAes.IV, 0, obAes.IV.Length);
                    using (CryptoStream csEncrypt = new CryptoStream(fsOut, obAes.CreateEncryptor(), CryptoStreamMode.Write))
                    using (FileStream fsIn = new FileStream(strInFile, FileMode.Open, FileAccess.Read))
                    {
                        fsIn.CopyTo(csEncrypt);
                    }
                }
            }
        }
    }
}
