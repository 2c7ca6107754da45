/*
 * Key-value storage with two load/save pairs. DataManager uses the file-based pair for cached
 * data, and EncryptionHelper uses the property pair for its salt. The flags request encryption or
 * decryption.
 */
using System.Threading.Tasks;

namespace TalraNix.Core.Interfaces
{
    public interface IPersistentDataManager
    {
        Task<T> LoadPersistentPropertyAsync<T>(string key, T defaultValue = default(T), bool mustDecrypt = false);

        Task SavePersistentPropertyAsync(string key, object value, bool mustEncrypt = false);

        Task<T> LoadPersistentPropertyFromFileAsync<T>(string key, T defaultValue = default(T), bool mustDecrypt = false);

        Task SavePersistentPropertyFromFileAsync(string key, object value, bool mustEncrypt = false);
    }
}
