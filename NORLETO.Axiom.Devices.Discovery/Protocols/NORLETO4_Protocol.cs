/*
 * Builds and reads the version-4 discovery packet, in which every byte after a 16-byte plaintext
 * header is AES-CBC encrypted under a key derived from 4 random bytes sent in clear at offsets 16
 * to 19. GenerateCommandData calls PreProcessGenerateCommandData to lay out the plaintext fields,
 * draws the 4 key bytes from the shared Rnd, and encrypts a fixed 144-byte span with Encrypt_Aes.
 * Decrypt reverses this for received packets and drops the key bytes. The Get overrides read
 * fields from a received buffer at offsets 180 bytes past where PreProcessGenerateCommandData
 * writes them.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace NORLETO.Axiom.Devices.Discovery.Protocols
{
    class NORLETO4_Protocol : NORLETO3_Ver2_Protocol
    {
        #region Property
        /// <summary>
        /// Backing field for Rnd; being static, one generator serves every instance.
        /// </summary>
        private static Random _rnd;
        #endregion


        #region override
        /// <summary>
        /// Fixed at 168 whatever password is passed.
        /// </summary>
        protected override int Send_CommandLength(string password)
        {
            return 168;
        }

        protected override byte[] Send_BroadcastMessage()
        {
            return System.Text.Encoding.ASCII.GetBytes("NORLETO ACCESS4....");
        }

        /// <summary>
        /// For a 160-byte packet, serverData is 156 bytes: the 16-byte header followed by 140
        /// decrypted bytes, with the 4 key bytes at 16 to 19 left out.
        /// </summary>
        public override byte[] Decrypt(byte[] buffer)
        {
            byte[] serverData = new byte[buffer.Length - 4];

            //copy the header
            Array.Copy(buffer, serverData, 16);

            //grab the random key that was sent with the packet
            byte[] key = new byte[4];
            Array.Copy(buffer, 16, key, 0, key.Length);

            //grab the encrypted data
            byte[] encryptData = new byte[buffer.Length];
            // encryptData has the full buffer length, so its last 20 bytes stay zero and are
            // decrypted too; with PaddingMode.None that length must be a multiple of 16 or
            // Decrypt_Aes throws.
            Array.Copy(buffer, 20, encryptData, 0, encryptData.Length - 20);

            //decrypt 
            byte[] data = Decrypt_Aes(encryptData, key);

            //copy decrypted data into packet
            Array.Copy(data, 0, serverData, 16, encryptData.Length - 20);

            return serverData;
        }

        /// <summary>
        /// Starts from the parent's GenerateCommandData rather than its
        /// PreProcessGenerateCommandData, then adds DNS update at 108, DNS IP at 140, customer key
        /// at 144 and AES state at 148.
        /// </summary>
        public override byte[] PreProcessGenerateCommandData(IPDevice device)
        {
            byte[] buffer = base.GenerateCommandData(device);

            byte[] customerKey = Encoding.ASCII.GetBytes(device.CustomerKey);

            // These must be at most 32 and 4 bytes to stay inside their slots, which end at 140
            // and 144.
            Array.Copy(device.DnsUpdate, 0, buffer, 108, device.DnsUpdate.Length);
            Array.Copy(device.DnsIp, 0, buffer, 140, device.DnsIp.Length);

            // Written only when the key encodes to exactly 4 ASCII bytes; otherwise bytes 144 to
            // 147 keep what the parent put there.
            if (customerKey != null && customerKey.Length == 4)
                Array.Copy(customerKey, 0, buffer, 144, 4);

            buffer[148] = device.AesState;

            return buffer;
        }

        /// <summary>
        /// The result has the same length as the preprocessed buffer: header at 0 to 15, key at 16
        /// to 19, and 144 encrypted bytes at 20 to 163, so the buffer must be at least 164 bytes.
        /// </summary>
        public override byte[] GenerateCommandData(IPDevice device)
        {
            //build the data we need to send to the device
            //we MUST build everything, EXCLUDING the first 16 bytes
            byte[] buffer = PreProcessGenerateCommandData(device);

            //Need the packet separate so we encrypt properly
            byte[] totalPacket = new byte[buffer.Length];

            //generate our 4digit salt/key for custom encryption
            byte[] key = new byte[4];

            // Each byte takes the low 8 bits of Rnd.Next(), so every packet gets a new key.
            for (int x = 0; x < 4; x++)
                key[x] = (byte)Rnd.Next();

            //copy the 4 byte salt/key into the 144 byte random header
            Array.Copy(buffer, totalPacket, 16);
            // Plaintext bytes 16 to 159 are then encrypted as 144 bytes, nine whole AES blocks as
            // PaddingMode.None requires, and the ciphertext is placed 4 bytes later, after the
            // key.
            Array.Copy(key, 0, totalPacket, 16, key.Length);

            //everything except the first 16 bytes get encrypted
            byte[] totalNewBytes = new byte[10 + 134];

            //make new packet
            Array.Copy(buffer, 16, totalNewBytes, 0, totalNewBytes.Length);

            //encrypt the device command
            byte[] encrypt = Encrypt_Aes(totalNewBytes, key);

            //copy encrypted packet to total data array
            Array.Copy(encrypt, 0, totalPacket, 20, encrypt.Length);

            return totalPacket;
        }

        internal override byte[] GetDnsUpdate(byte[] buffer)
        {
            //108 to 140
            return GetBytes(buffer, 288, 32);
        }

        internal override byte[] GetDnsIp(byte[] buffer)
        {
            //140 to 144
            return GetBytes(buffer, 320, 4);
        }

        /// <summary>
        /// Reads the same 4-byte ASCII slot that PreProcessGenerateCommandData fills at 144.
        /// </summary>
        internal override string GetCustomerKey(byte[] buffer)
        {
            return Encoding.ASCII.GetString(buffer, 324, 4);
        }

        internal override byte GetAesState(byte[] buffer)
        {
            return buffer[328];
        }
        #endregion
        #region helper methods
        private byte[] GenerateKey(string key)
        {
            byte[] data = new byte[16];

            if(string.IsNullOrEmpty(key))
                return data; //all bytes to zero for unencrypted with blank password

            //look according to the document for number of padding bytes
            return null;
        }
        #endregion
        #region persistent properties
        internal static Random Rnd
        {
            get
            {
                if (_rnd == null)
                    _rnd = new Random();
                return _rnd;
            }
        }
        #endregion
        #region AES
        /// <summary>
        /// The key comes from PwEncryptor.GenerateKeyAES256 applied to the 4 random bytes, and its
        /// first 16 bytes double as the CBC IV, so the two sides need only share those 4 bytes.
        /// </summary>
        internal static byte[] Decrypt_Aes(byte[] buffer, byte[] rndKey)
        {
            byte[] hashed = PwEncryptor.GenerateKeyAES256(rndKey);
            byte[] hash = new byte[16];
            Array.Copy(hashed, hash, hash.Length);

            using (Aes aes = Aes.Create())
            {
                aes.Padding = PaddingMode.None;
                aes.Mode = CipherMode.CBC;
                aes.Key = hashed;
                aes.IV = hash;

                ICryptoTransform decryptTrans = aes.CreateDecryptor();

                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, decryptTrans, CryptoStreamMode.Write))
                    {
                        cs.Write(buffer, 0, buffer.Length);
                        // Throws if the input is not a whole number of 16-byte blocks, since no
                        // padding is expected or removed.
                        cs.FlushFinalBlock();

                        return ms.ToArray();
                    }
                }

            }
        }

        /// <summary>
        /// Derives the key and IV the same way as Decrypt_Aes, so for a given 4-byte key each
        /// reverses the other.
        /// </summary>
        internal static byte[] Encrypt_Aes(byte[] buffer, byte[] rndKey)
        {
            byte[] encrypted;
            byte[] hashed = PwEncryptor.GenerateKeyAES256(rndKey);
            byte[] hash = new byte[16];
            Array.Copy(hashed, hash, hash.Length);

            using (Aes aes = Aes.Create())
            {
                aes.Padding = PaddingMode.None;
                aes.Mode = CipherMode.CBC;
                aes.IV = hash;
                aes.Key = hashed;

                ICryptoTransform encryptTrans = aes.CreateEncryptor();

                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, encryptTrans, CryptoStreamMode.Write))
                    {
                        using (var bw = new BinaryWriter(cs))
                        {
                            bw.Write(buffer, 0, buffer.Length);
                            bw.Flush();
                        }

                        // This read must come after the BinaryWriter is disposed: disposing it
                        // closes the CryptoStream, which writes the last block, and
                        // MemoryStream.ToArray still works on a closed stream.
                        encrypted = ms.ToArray();
                    }
                }
            }

            return encrypted;
        }
        #endregion
    }
}
