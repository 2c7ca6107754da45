/*
 * Optional connectivity probe; DataManager calls its service only when this returns true.
 */
using System.Threading.Tasks;

namespace TalraNix.Core.Interfaces
{
    public interface IConnectedWithPing
    {
        Task<bool> IsConnectedWithPing();
    }
}
