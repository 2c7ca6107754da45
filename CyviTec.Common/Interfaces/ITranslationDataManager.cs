/*
 * Implemented by the application: the data manager of the server's interface texts, which the
 * translator reads.
 */
using System.Collections.Generic;
using CyviTec.DataTransferObjects.DTO;
using TalraNix.Core.Classes;

namespace CyviTec.Common.Interfaces
{
    public interface ITranslationDataManager
    {
        DataManager<IList<TranslationNonContent>> TranslationDataManager { get; set; }
    }
}
