/*
 * Three health levels, Green 1, Yellow 2, Red 3; 0 matches none.
 */
namespace Evvovik.SystemHealth.Contracts {

    public enum EnumSystemHealthState {
        Green = 1,
        Yellow,
        Red
    }
}
