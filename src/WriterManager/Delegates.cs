/*
 * Generic delegate taking one T argument and returning TResult.
 */
using System;

namespace WriterManager
{
    public delegate TResult Func<T, TResult>(T arg);
}
