/*
 * Exception type carrying only a caller-supplied message and no extra data.
 */
using System;

namespace DrataRaMySql.Exceptions;
public class TooManyAdminException : Exception
{

    public TooManyAdminException(string message) : base(message)
    {
    }
}
