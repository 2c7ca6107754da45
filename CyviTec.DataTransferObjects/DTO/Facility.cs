/*
 * Describes a facility by id, code, ISO, image name and translated Name, plus a checkbox state.
 */
using TalraNix.Infrastructure.Classes;
using Newtonsoft.Json;

namespace CyviTec.DataTransferObjects.DTO
{
    public class Facility : NotifyPropertyChangedViewModel
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string ISO { get; set; }
        public string ImageName { get; set; }
        public Translation Name { get; set; }

        private bool _isChecked;
        /// <summary>
        /// Excluded from JSON, so a checked state is never sent and is false after deserialization.
        /// </summary>
        [JsonIgnore]
        public bool IsChecked
        {
            get { return _isChecked; }
            set { SetField(ref _isChecked, value); }
        }
    }
}
