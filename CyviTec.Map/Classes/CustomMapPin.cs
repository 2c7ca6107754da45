/*
 * Map pin that adds two per-pin flags on top of the TK.CustomMap pin.
 */
using TK.CustomMap;

namespace CyviTec.Map.Classes
{
    public class CustomMapPin : TKCustomMapPin
    {

        public bool HasSpecificImage { get; set; }

        public bool HasSavedLocationCar { get; set; }
    }

}
