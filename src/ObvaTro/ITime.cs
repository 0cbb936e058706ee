/*
 * Exposes the current UTC time through an interface, letting implementations supply the clock.
 */
using System;
namespace ObvaTro
{
    public interface ITime
    {
        DateTime UtcNow { get; }
    }
}
