namespace Platform.Extensions
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// Rotates all elements of an array by the given number of positions.
        /// </summary>
        public static T[] Shift<T>(this T[] source,int count)
        {
            if (source.Length == 0)
            {
                return new T[0];
            }
            count %= source.Length;
            T[] shifted = new T[source.Length];
            for (int i = 0; i < source.Length; i++)
            {
                // After the modulo, count may be negative; adding Length keeps the index
                // non-negative. For length 5 and count -7: -2, so element 0 lands at 3.
                shifted[((i + count) + source.Length) % source.Length] = source[i];
            }

            return shifted;
        }
    }
}
