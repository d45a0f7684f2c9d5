using System.Collections.Generic;
using System.Linq;

namespace AlvaRo;

public static class BufferExtensions
{
    /// <summary>
    /// Takes a buffer and turns it into an enumerable of multiple buffers, using a separator as a clipping signal
    /// </summary>
    /// <param name="buffer"></param>
    /// <param name="separator"></param>
    /// <returns></returns>
    public static IEnumerable<byte[]> Split(this byte[] buffer, params byte[] separator)
    {
        int bytesToSkip = 0;
        int currentIterator = 0;
        int bytesToTakeBeforeSeparator = 0;
        int index = 0;
        while (index < buffer.Length)
        {
            bytesToTakeBeforeSeparator++;
            if (buffer[index] == separator[currentIterator])
            {
                currentIterator++;
                //clipped, return
                if (currentIterator == separator.Length)
                {
                    var bytesToCut = buffer.Take(index + 1).Skip(bytesToSkip).ToList();
                    byte[] toReturn = bytesToCut.Take(bytesToCut.Count - separator.Length).ToArray();
                    yield return toReturn;

                    bytesToTakeBeforeSeparator = 0;
                    bytesToSkip = bytesToSkip + bytesToCut.Count;
                    currentIterator = 0;
                }
            }
            else
            {
                index -= currentIterator;
                currentIterator = 0;
            }

            index++;
        }

        var restOfArray = buffer.Skip(bytesToSkip).ToArray();
        if(restOfArray.Length > 0)
        {
            yield return restOfArray;
        }
    }

    /// <summary>
    /// Takes bytes from a buffer, until the last bytes are appearing, the search is case sensitive
    /// if not found, return buffer
    /// </summary>
    /// <param name="buffer"></param>
    /// <param name="lastBytes"></param>
    /// <returns></returns>
    public static byte[] TakeUntil(this byte[] buffer, byte[] lastBytes)
    {
        byte match = 0;
        int index = 0;
        while (index < buffer.Length)
        {
            var currentByte = buffer[index];
            if (match == lastBytes.Length)
            {
                var bytesToCut = buffer.Take(index).ToList();
                return bytesToCut.Take(bytesToCut.Count - lastBytes.Length).ToArray();
            }

            if (currentByte == lastBytes[match])
                match++;
            else
            {
                index -= match;
                match = 0;
            }

            index++;
        }

        if (match == lastBytes.Length && buffer.Length >= lastBytes.Length)
            return buffer.Take(buffer.Length - lastBytes.Length).ToArray();

        return buffer;
    }

    /// <summary>
    /// Checks if two byte arrays have the same elements and order
    /// </summary>
    /// <param name="buffer"></param>
    /// <param name="secondBuffer"></param>
    /// <returns></returns>
    public static bool HasSameElements(this byte[] buffer, byte[] secondBuffer)
    {
        if (buffer.Length != secondBuffer.Length)
            return false;
        for (int i = 0; i < buffer.Length; i++)
        {
            if (buffer[i] != secondBuffer[i])
            {
                return false;
            }
        }
        return true;
    }
}
