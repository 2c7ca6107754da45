/*
 * File caching that names each cached file with a random number.
 */
namespace CyviTec.Common.XForms.Map
{
    public class RandomFileNumber : IFileCaching
    {
    }
}
