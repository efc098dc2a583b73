/*
 * Lists runway designators, track event kinds and runway surface types as numbered enums.
 */
namespace BelriVik
{
    /// <summary>
    /// Airport.RwyAdd casts raw designator numbers to this enum, so the implicit values 0 to 7 must
    /// keep this order.
    /// </summary>
    public enum Designators
    {
        NONE,
        L,
        R,
        C,
        WATER,
        A,
        B,
        LAST
    };

    /// <summary>
    /// None is 0, so a TrackPoint whose Event is never set reports None.
    /// </summary>
    public enum TrackEvent
    {
        None,
        Departure,
        Arrival,
        Slewt,
        EngineOn,
        EngineOff,
        Timeshift,
        Ground,
        Crash,
        Refuel,
        Pause,
        ConnectionLost,
        TaskStart,
        TaskFinish,
        TaskTooHigh,
        TaskTooLow,
        TaskWP
    }

    /// <summary>
    /// Surface numbers are also cast from raw data; values without a name here print as their
    /// digits.
    /// </summary>
    public enum Surfaces
    {
        CONCRETE,
        GRASS,
        WATER_FSX,
        GRASS_BUMPY,
        ASPHALT,
        SHORT_GRASS,
        LONG_GRASS,
        HARD_TURF,
        SNOW,
        ICE,
        URBAN,
        FOREST,
        DIRT,
        CORAL,
        GRAVEL,
        OIL_TREATED,
        STEEL_MATS,
        BITUMINUS,
        BRICK,
        MACADAM,
        PLANKS,
        SAND,
        SHALE,
        TARMAC,
        WRIGHT_FLYER_TRACK,
        OCEAN = 26, //Added by FSX for MSFS2020
        WATER = 27,
        POND = 28,
        LAKE = 29,
        RIVER = 30,
        PAINT = 32,
        UNKNOWN = 254,
        UNDEFINED = 255
    }
}
