namespace ZendeRio;

internal static class ArrayExtensions
{
    /// <summary>
    /// Copy of length items of the array from index.
    /// </summary>
    internal static T[] SubArray<T>(this T[] data, int index, int length)
    {
        var result = new T[length];
        Array.Copy(data, index, result, 0, length);
        return result;
    }
}
