/*
 * Model of the DB filter pop-up: the page its link opens.
 */
namespace CyviTec.Common.XForms.Models
{
    public class FilterDbPopupModel : MFAnimationModel
    {
        public string Url { get; set; } = "https://www.operator-de.example/de-DE/";
    }
}
