using System;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Renroza;

/// <summary>
/// Stores dates as UTC and reads them back marked as UTC (SQLite keeps no kind).
/// </summary>
public class UtcDateTimeConverter : ValueConverter<DateTime, DateTime>
{
    public UtcDateTimeConverter()
        : base(
            v => v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v,
            v => DateTime.SpecifyKind(v, DateTimeKind.Utc))
    {
    }
}
