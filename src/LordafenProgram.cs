/*
 * Command-line tool that takes up to three arguments: an input, a mode or key, and an output path.
 * CRC32 hashes the input file's bytes with the nested Crc32 class, and SHA3512 hashes the file's
 * text as UTF-8 with SHA3-512. Any other second argument is used as a key to decrypt the first
 * argument, read as Base64, with Rijndael in ECB mode. Each branch writes one result string to the
 * output path, replacing any existing file, and any exception is appended to a log file in the
 * working directory.
 */
using SHA3.Net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace qualeno
{
    class LordafenProgram
    {
        static void Main(string[] args)
        {
            try
            {
                // Missing arguments stay empty, and an empty output path makes the FileStream
                // constructor throw, so the failure lands in the log.
                string sadatbejov = "";
                string sakulcs = "";
                string cel = "";
                if (args.Length != 0) sadatbejov = args[0];
                if (args.Length > 1) sakulcs = args[1];
                if (args.Length > 2) cel = args[2];


                // Matching ignores case, so "crc32" also selects this branch; anything matching
                // neither keyword falls through to decryption.
                if (sakulcs.ToUpper() == "CRC32")
                {
                    Crc32 CRC32 = new Crc32();
                    String hash = String.Empty;

                    // Each of the four digest bytes becomes two lowercase hex digits, giving an
                    // 8-character string.
                    using (FileStream fs = File.Open(sadatbejov, FileMode.Open, FileAccess.Read, FileShare.Read))
                        foreach (byte b in CRC32.ComputeHash(fs)) 
                            hash += b.ToString("x2");

                    FileStream sfl;
                    StreamWriter sw;
                    sfl = new FileStream(cel,
                    FileMode.Create, FileAccess.Write, FileShare.None);
                    sw = new StreamWriter(sfl);
                    sw.Write(hash);
                    sw.Close();
                    sfl.Close();
                }
                else
                {
                    if (sakulcs.ToUpper() == "SHA3512")
                    {
                        string shahash = "";
                        string forrasfájltartalma = "";
                        // A failed read is swallowed and replaced by empty text, so a missing
                        // input still yields a digest of zero bytes instead of a logged error.
                        try { forrasfájltartalma = File.ReadAllText(sadatbejov); } catch { forrasfájltartalma = ""; }
                        using (var sha3Hash = Sha3.Sha3512())
                        {
                            var digestValue = sha3Hash.ComputeHash(Encoding.UTF8.GetBytes(forrasfájltartalma));
                            var stringBuilder = new StringBuilder(digestValue.Length * 2);
                            foreach (var number in digestValue)
                            {
                                stringBuilder.AppendFormat("{0:x2}", number);
                            }

                            // Unlike the CRC32 branch, the hex here is uppercased: 128 characters
                            // for the 64-byte digest.
                            shahash = stringBuilder.ToString().ToUpper();
                        }

                        //--- FÁJLBA ÍRJA
                        FileStream sfl;
                        StreamWriter sw;
                        sfl = new FileStream(cel,
                        FileMode.Create, FileAccess.Write, FileShare.None);
                        sw = new StreamWriter(sfl);
                        sw.Write(shahash);
                        sw.Close();
                        sfl.Close();
                    }
                    else
                    {
                        // Here the first argument is the Base64 ciphertext itself, not a file
                        // path.
                        string visszafejtettszöveg = Decrypt(sadatbejov, sakulcs);
                        FileStream sfl;
                        StreamWriter sw;
                        sfl = new FileStream(cel,
                        FileMode.Create, FileAccess.Write, FileShare.None);
                        sw = new StreamWriter(sfl);
                        sw.Write(visszafejtettszöveg);
                        sw.Close();
                        sfl.Close();
                    }
                }

            }
            catch (Exception ex)
            {
                // Logging has its own try, so a failure while writing the log is dropped and
                // cannot escape Main.
                try
                {
                    FileStream sfl2;
                    StreamWriter sw2;

                    // Append mode keeps earlier entries, and each new entry ends with two blank
                    // lines.
                    sfl2 = new FileStream("ifoxtitkositas.txt",
                    FileMode.Append, FileAccess.Write, FileShare.None);
                    sw2 = new StreamWriter(sfl2);

                    sw2.WriteLine(DateTime.Now.ToString());
                    sw2.WriteLine("==============================================");
                    sw2.WriteLine(ex.Message);
                    sw2.WriteLine("----------");
                    sw2.WriteLine(ex.Source.ToString());
                    sw2.WriteLine("----------");
                    sw2.WriteLine(ex.ToString());
                    sw2.WriteLine("");
                    sw2.WriteLine("");
                    sw2.Close();
                    sfl2.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        public static string Decrypt(string toDecrypt, string theKey)
        {
            return Decrypt(toDecrypt, theKey, PaddingMode.PKCS7);
        }

        public static string Decrypt(string toDecrypt, string theKey, PaddingMode paddingMode)
        {
            // setup cipher input bytes
            byte[] keyArray = Encoding.UTF8.GetBytes(theKey);
            byte[] toDecryptArray = Convert.FromBase64String(toDecrypt);
            // configure cipher algorithm
            var cipher = new RijndaelManaged();

            // The key is the raw UTF-8 bytes of the text, so it must be 16, 24 or 32 bytes or this
            // setter throws; "abcdefghijklmnop" gives 16 bytes.
            cipher.Key = keyArray;
            cipher.Mode = CipherMode.ECB;
            cipher.Padding = paddingMode;
            // decrypt data
            ICryptoTransform cTransform = cipher.CreateDecryptor();
            // The whole buffer is decrypted at once and the padding is stripped. A wrong key can
            // surface here as a padding exception.
            byte[] resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
            // return decrypted data

            return Encoding.UTF8.GetString(resultArray);
        }


        /// <summary>
        /// Computes CRC-32 as a HashAlgorithm. The field hash carries the running register across
        /// HashCore calls, HashFinal inverts it, and Initialize restores the seed so the instance
        /// can be reused.
        /// </summary>
        public sealed class Crc32 : HashAlgorithm
        {
            #region Constructors

            // ReSharper disable once RedundantBaseQualifier
            public Crc32(uint polynomial, uint seed)
                : base()
            {
                this.table = InitializeTable(polynomial);
                this.seed = this.hash = seed;
            }

            public Crc32()
                : this(DefaultPolynomial, DefaultSeed)
            {
            }

            #endregion

            #region Public Methods

            public static uint Compute(byte[] buffer)
            {
                return Compute(DefaultSeed, buffer);
            }

            public static uint Compute(uint seed, byte[] buffer)
            {
                return Compute(DefaultPolynomial, seed, buffer);
            }

            public static uint Compute(uint polynomial, uint seed, byte[] buffer)
            {
                // Skips the instance and applies the final inversion directly, returning the CRC
                // as a number.
                return ~CalculateHash(InitializeTable(polynomial), seed, buffer, 0, buffer.Length);
            }

            public override int HashSize
            {
                get { return 32; }
            }

            public override void Initialize()
            {
                this.hash = this.seed;
            }

            #endregion

            #region Protected Methods

            protected override void HashCore(byte[] array, int ibStart, int cbSize)
            {
                this.hash = CalculateHash(this.table, this.hash, array, ibStart, cbSize);
            }

            protected override byte[] HashFinal()
            {
                var hashBuffer = UInt32ToBigEndianBytes(~this.hash);
                this.HashValue = hashBuffer;
                return hashBuffer;
            }
            #endregion

            #region Private Methods

            private static uint[] InitializeTable(uint polynomial)
            {
                // The default table is cached in a static field after its first build; other
                // polynomials get a fresh table on each call.
                if (polynomial == DefaultPolynomial && defaultTable != null) return defaultTable;
                var createTable = new uint[256];
                for (int index = 0; index < 256; index++)
                {
                    uint item = (uint)index;
                    // Each byte is shifted right eight times, XORing in the polynomial whenever
                    // the bit shifted out is 1.
                    for (int bit = 0; bit < 8; bit++) item = ((item & 1) == 1) ? (item >> 1) ^ polynomial : item >> 1;
                    createTable[index] = item;
                }
                if (polynomial == DefaultPolynomial) defaultTable = createTable;
                return createTable;
            }
            private static uint CalculateHash(uint[] table, uint seed, IList<byte> buffer, int start, int size)
            {
                uint crc = seed;
                for (int i = start; i < start + size; i++)
                    unchecked
                    {
                        // Because & binds tighter than ^, the index is buffer[i] ^ (crc & 0xFF),
                        // which is always 0–255. The entry it selects is XORed into the register
                        // shifted right by 8.
                        crc = (crc >> 8) ^ table[buffer[i] ^ crc & 0xFF];
                    }
                return crc;
            }

            private static byte[] UInt32ToBigEndianBytes(uint uint32)
            {
                // Reversing on little-endian hosts makes the output big-endian everywhere, so
                // 0x12345678 always becomes the bytes 12 34 56 78.
                var result = BitConverter.GetBytes(uint32);

                if (BitConverter.IsLittleEndian)
                    Array.Reverse(result);

                return result;
            }
            #endregion
            #region Private Container

            private readonly uint seed;
            public const uint DefaultPolynomial = 0xedb88320;
            /// <summary>
            /// Starting from all ones, with a final inversion, makes leading zero bytes change the
            /// result.
            /// </summary>
            public const uint DefaultSeed = 0xffffffff;
            private static uint[] defaultTable;
            private readonly uint[] table;
            private uint hash;
            #endregion
        }
    }
}
