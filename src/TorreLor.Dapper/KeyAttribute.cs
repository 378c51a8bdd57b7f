using System;

namespace TorreLor.Dapper
{
    /// <summary>
    /// Marks the property Update/UpdateBatch find the row by; Auto = filled in by the database (left out of INSERT).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class KeyAttribute : Attribute
    {
        public bool Auto { get; set; }
    }
}
