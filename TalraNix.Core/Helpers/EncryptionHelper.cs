/*
 * Encrypts and decrypts strings with AES in CBC mode with PKCS7 padding, producing and accepting
 * Base64 text. The key is derived from a constant password and a 32-byte salt that is generated
 * once and kept in the property store under "EncryptionSalt". Encryption and decryption on the
 * same store therefore derive matching keys.
 */
using TalraNix.Core.Interfaces;
using PCLCrypto;
using System;
using System.Text;
using System.Threading.Tasks;

namespace TalraNix.Core.Helpers
{
    public static class EncryptionHelper
    {
        private const string SYMMETRICKEY = "YOUR_SYMMETRIC_KEY";
        /// <summary>
        /// Shared across calls and reloaded from the store by every encrypt and decrypt.
        /// </summary>
        private static byte[] _salt;

        public static byte[] CreateSalt(int lengthInBytes)
        {
            return WinRTCrypto.CryptographicBuffer.GenerateRandom(lengthInBytes);
        }

        public static byte[] CreateDerivedKey(string password, byte[] salt,
                                              int keyLengthInBytes = 32, int iterations = 1000)
        {
            // The defaults give a 32-byte (AES-256) key from 1000 derivation iterations.
            return NetFxCrypto.DeriveBytes.GetBytes(password, salt, iterations, keyLengthInBytes);
        }

        public static async Task<string> EncryptString(this string data, IPersistentDataManager shellViewModel)
        {
            // Null and empty input both give null, so an empty string does not round-trip.
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }
            await InitSalt(shellViewModel);

            var derivedKey = CreateDerivedKey(SYMMETRICKEY, _salt);
            var algorithm = WinRTCrypto.SymmetricKeyAlgorithmProvider
                                       .OpenAlgorithm(SymmetricAlgorithm.AesCbcPkcs7);
            var key = algorithm.CreateSymmetricKey(derivedKey);
            var cipherBytes = WinRTCrypto.CryptographicEngine.Encrypt(key, Encoding.UTF8.GetBytes(data));
            return Convert.ToBase64String(cipherBytes);
        }

        public static async Task<string> DecryptString(this string data, IPersistentDataManager shellViewModel)
        {
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }
            await InitSalt(shellViewModel);
            var derivedKey = CreateDerivedKey(SYMMETRICKEY, _salt);
            var algorithm = WinRTCrypto.SymmetricKeyAlgorithmProvider
                                       .OpenAlgorithm(SymmetricAlgorithm.AesCbcPkcs7);
            var key = algorithm.CreateSymmetricKey(derivedKey);
            // Text that is not valid Base64 throws FormatException here.
            var bytes = Convert.FromBase64String(data);
            var plainTextBytes = WinRTCrypto.CryptographicEngine.Decrypt(key, bytes);
            return Encoding.UTF8.GetString(plainTextBytes, 0, plainTextBytes.Length);
        }

        private static async Task InitSalt(IPersistentDataManager shellViewModel)
        {
            _salt = await shellViewModel.LoadPersistentPropertyAsync<byte[]>("EncryptionSalt", null);
            // On first use of a store, a fresh salt is created and persisted. If the stored salt
            // is later lost, earlier ciphertext no longer decrypts.
            if (_salt == null)
            {
                _salt = CreateSalt(32);
                await shellViewModel.SavePersistentPropertyAsync("EncryptionSalt", _salt);
            }
        }
    }
}
