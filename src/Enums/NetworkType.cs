/*
 * Names three network environments, numbered 0 to 2 in declared order.
 */
namespace Common.Enums
{
    public enum NetworkType
    {
        Production,
        Pilot,
        Lab
    }
}
