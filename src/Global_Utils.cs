/*
 * Reduces a string to a 64-bit value by hashing its UTF-16 bytes with SHA-256 and XOR-ing three
 * 8-byte slices of the digest together, so equal strings always give equal values.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace PST_RestorerLogic
{
    class Global_Utils
    {
        public long StringToUniqueInt64(string str)
        {
            return GetInt64UniqueHashCode(str);
        }

          internal long GetInt64UniqueHashCode(string strText)
        {
            // Locks on the instance, so concurrent calls through the same Global_Utils object run
            // one at a time.
            lock (this)
            {
                long hashCode = 0;


                // A null or empty string skips hashing and returns 0.
                if (!string.IsNullOrEmpty(strText))
                {
                    //Unicode Encode Covering all characterset
                    byte[] byteContents = Encoding.Unicode.GetBytes(strText);
                    using System.Security.Cryptography.SHA256 hash = new System.Security.Cryptography.SHA256CryptoServiceProvider();
                    byte[] hashText = hash.ComputeHash(byteContents);


                    //32Byte hashText separate
                    //hashCodeStart = 0~7  8Byte
                    //hashCodeMedium = 8~15 8Byte
                    //hashCodeEnd = 24~31 8Byte
                    //and Value

                    long hashCodeStart = BitConverter.ToInt64(hashText, 0);
                    long hashCodeMedium = BitConverter.ToInt64(hashText, 8);
                    long hashCodeEnd = BitConverter.ToInt64(hashText, 24);
                    hashCode = hashCodeStart ^ hashCodeMedium ^ hashCodeEnd;
                }

                return (hashCode);
            }
        }
        
    }
}
