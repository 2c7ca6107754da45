/*
 * Extension methods on non-generic sequences.
 */
namespace TalraNix.UI.ExtensionMethods
{
    using System.Collections;

    public static class EnumerableExtensions
    {
        /// <summary>
        /// Position of the first element equal to item, or -1 when there is none.
        /// </summary>
        public static int IndexOf(this IEnumerable source, object item)
        {
            int index = 0;
            foreach (var element in source)
            {
                if (Equals(element, item))
                {
                    return index;
                }
                index++;
            }
            return -1;
        }
    }
}
