/*
 * Stand-in for the PCLCrypto package, which no registry serves: only the members TalraNix.Core's
 * EncryptionHelper calls (random bytes, PBKDF2 key derivation, AES-CBC with PKCS7 padding), handed
 * on to System.Security.Cryptography.
 */
using System.Security.Cryptography;

namespace PCLCrypto
{
    public enum SymmetricAlgorithm
    {
        AesCbcPkcs7
    }

    public interface ICryptographicBuffer
    {
        byte[] GenerateRandom(int length);
    }

    public interface IDeriveBytes
    {
        byte[] GetBytes(string password, byte[] salt, int iterations, int countBytes);
    }

    /// <summary>
    /// Empty here, while PCLCrypto's key also reports its KeySize and can be exported.
    /// </summary>
    public interface ICryptographicKey
    {
    }

    public interface ISymmetricKeyAlgorithmProvider
    {
        ICryptographicKey CreateSymmetricKey(byte[] keyMaterial);
    }

    public interface ISymmetricKeyAlgorithmProviderFactory
    {
        ISymmetricKeyAlgorithmProvider OpenAlgorithm(SymmetricAlgorithm algorithm);
    }

    public interface ICryptographicEngine
    {
        byte[] Encrypt(ICryptographicKey key, byte[] data, byte[] iv = null);
        byte[] Decrypt(ICryptographicKey key, byte[] data, byte[] iv = null);
    }

    public static class WinRTCrypto
    {
        public static ICryptographicBuffer CryptographicBuffer { get; } = new Buffer();
        public static ISymmetricKeyAlgorithmProviderFactory SymmetricKeyAlgorithmProvider { get; } = new ProviderFactory();
        public static ICryptographicEngine CryptographicEngine { get; } = new Engine();

        private class Buffer : ICryptographicBuffer
        {
            public byte[] GenerateRandom(int length)
            {
                var bytes = new byte[length];
                using (var rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(bytes);
                }
                return bytes;
            }
        }

        private class AesKey : ICryptographicKey
        {
            public byte[] Material;
        }

        private class Provider : ISymmetricKeyAlgorithmProvider
        {
            public ICryptographicKey CreateSymmetricKey(byte[] keyMaterial)
            {
                return new AesKey { Material = (byte[])keyMaterial.Clone() };
            }
        }

        private class ProviderFactory : ISymmetricKeyAlgorithmProviderFactory
        {
            /// <summary>
            /// The algorithm argument is not read, so every call gives the same AES-CBC-PKCS7
            /// provider, where PCLCrypto opens the algorithm it is given.
            /// </summary>
            public ISymmetricKeyAlgorithmProvider OpenAlgorithm(SymmetricAlgorithm algorithm)
            {
                return new Provider();
            }
        }

        private class Engine : ICryptographicEngine
        {
            public byte[] Encrypt(ICryptographicKey key, byte[] data, byte[] iv = null)
            {
                using (var aes = Create(key, iv))
                using (var encryptor = aes.CreateEncryptor())
                {
                    return encryptor.TransformFinalBlock(data, 0, data.Length);
                }
            }

            public byte[] Decrypt(ICryptographicKey key, byte[] data, byte[] iv = null)
            {
                using (var aes = Create(key, iv))
                using (var decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(data, 0, data.Length);
                }
            }

            // Without an IV the cipher starts from a zero block, as the original package does.
            private static Aes Create(ICryptographicKey key, byte[] iv)
            {
                var aes = Aes.Create();
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = ((AesKey)key).Material;
                aes.IV = iv ?? new byte[aes.BlockSize / 8];
                return aes;
            }
        }
    }

    public static class NetFxCrypto
    {
        public static IDeriveBytes DeriveBytes { get; } = new Pbkdf2();

        private class Pbkdf2 : IDeriveBytes
        {
            public byte[] GetBytes(string password, byte[] salt, int iterations, int countBytes)
            {
                using (var derive = new Rfc2898DeriveBytes(password, salt, iterations))
                {
                    return derive.GetBytes(countBytes);
                }
            }
        }
    }
}
