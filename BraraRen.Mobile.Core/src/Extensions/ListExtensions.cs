namespace BraraRen.Mobile.Core.Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// Adds the items in order, e.g. several children to a layout at once.
        /// </summary>
        public static void AddRange<T>(this IList<T> list, params T[] items)
        {
            foreach (var item in items)
            {
                list.Add(item);
            }
        }
    }
}
