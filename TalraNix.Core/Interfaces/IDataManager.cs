/*
 * Contract for a cached value backed by a service. DataManager implements it, and its RefreshData
 * forces a waited service call and save.
 */
using System;
using System.Threading.Tasks;

namespace TalraNix.Core.Interfaces
{
    public interface IDataManager<T>
    {
        Task<T> GetData(bool mustWaitServiceCall, bool mustWaitSave, Action<Exception> serviceCallTaskExceptionAction = null, bool mustRefreshIfDataAlready = true);

        Task SaveData(T data);

        Task ResetData();

        Task RefreshData();
    }
}
