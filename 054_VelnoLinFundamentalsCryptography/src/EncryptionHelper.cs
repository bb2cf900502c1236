using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using VelnoLin.Fundamentals.Cryptography.Types;

namespace VelnoLin.Fundamentals.Cryptography
{
    public static class EncryptionHelper
    {
        public static string EncryptWithScrambledPlainText(
           string idTag,
           string plainText)
        {
            try
            {
                var encryptionKey = Convert.ToBase64String(ComputeHashBytes(idTag));

                var stringList = plainText?.Length > 1 ? plainText.SplitString(2) : new List<string> { plainText };

                var randomIndex = stringList.Count == 1 ? 0 : ThreadLocalRandom.Instance.Next(0, stringList.Count) % (stringList.Count - 1);

                stringList.Insert(randomIndex, idTag);

                var randomString = CreateRandomString(stringList);

                return EncryptInternal(encryptionKey, randomString);
            }
            catch (EncryptionParameterException)
            {
                throw;
            }
            catch (Exception)
            {
                throw new EncryptionProcessException();
            }           
        }

        public static string Encrypt(
            string idTag,
            string plainText)
        {
            try
            {
                return EncryptInternal(
                    Convert.ToBase64String(ComputeHashBytes(idTag)),
                    plainText);
            }
            catch (EncryptionParameterException)
            {
                throw;
            }
            catch (Exception)
            {
                throw new EncryptionProcessException();
            }
        }

        private static List<string> SplitString(
                this string stringToSplit,
                int minTokenLength = 1,
                int? numberOfTokens = null)
        {
            var lengthToSplit = stringToSplit.Length;
            numberOfTokens = numberOfTokens ?? ((Int32)((double)lengthToSplit / (double)minTokenLength));

            var tokenLength = Math.Max((Int32)Math.Floor((double)(Int32)(double)lengthToSplit / numberOfTokens.Value), minTokenLength);

            var stringList = new List<string>();
            var index = 0;
            var token = string.Empty;
            int i = 0;
            for (; i < numberOfTokens - 1; ++i)
            {
                token = stringToSplit.Substring(index, tokenLength);
                stringList.Add(token);

                index = index + minTokenLength;
            }

            token = stringToSplit.Substring(index, lengthToSplit - index);
            stringList.Add(token);
            return stringList;
        }

        private static string CreateRandomString(List<string> stringList)
        {
            var randomIndex = stringList.Count == 1 ? 0 : ThreadLocalRandom.Instance.Next(0, stringList.Count) % (stringList.Count - 1);

            var token = stringList[randomIndex];
            stringList.RemoveAt(randomIndex);
            return token + (stringList.Count == 0 ? string.Empty : CreateRandomString(stringList));
        }

        private static string EncryptInternal(string encryptionKey, string clearText)
        {
            byte[] clearBytes = UnicodeEncoding.Unicode.GetBytes(clearText);
            using (Aes encryptor = Aes.Create())
            {
                Rfc2898DeriveBytes kdv =
                    new Rfc2898DeriveBytes(
                        encryptionKey,
                        Encoding.ASCII.GetBytes("Jonas Berglund"));

                encryptor.Key = kdv.GetBytes(32);
                encryptor.IV = kdv.GetBytes(16);
                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, encryptor.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(clearBytes, 0, clearBytes.Length);
                        cs.Close();
                    }

                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        private static byte[] ComputeHashBytes(string message)
        {
            using (var sha256 = SHA256.Create())
            {
                return sha256.ComputeHash(Encoding.UTF8.GetBytes(message));
            }
        }
    }
}
