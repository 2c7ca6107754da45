/*
 * Model of the P-card filter pop-up: its translated title and text, its height (Size), and whether
 * it shows the link to the P-card page (Url).
 */
namespace CyviTec.Common.XForms.Models
{
    public class FilterPCardPopUpModel : MFAnimationModel
    {
        private string _title;
        public string Title
        {
            get { return _title; }
            set { SetField(ref _title, value); }
        }

        private string _content;
        public string Content
        {
            get { return _content; }
            set { SetField(ref _content, value); }
        }

        private bool _showUrl;
        public bool ShowUrl
        {
            get { return _showUrl; }
            set { SetField(ref _showUrl, value); }
        }

        private int _size = 300;
        public int Size
        {
            get { return _size; }
            set { SetField(ref _size, value); }
        }

        public string Url { get; set; } = "https://www.subscribe-de.example/p-card";
    }
}
