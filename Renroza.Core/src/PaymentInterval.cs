/*
 * Three billing intervals: OneTime 0, Monthly 1 and Annual 2.
 */
namespace Renroza.Core
{
    public enum PaymentInterval
    {
        OneTime,
        Monthly,
        Annual
    }
}
