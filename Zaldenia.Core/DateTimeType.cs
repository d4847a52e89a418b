/*
 * Selects date and time, date only, or time only.
 */
using System;
namespace Zaldenia.Core
{
    public enum DateTimeType
    {
        DateTime,
        Date,
        Time
    }
}
