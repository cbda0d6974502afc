/// <summary>
/// Game-wide enums for board shapes, clear goals, bubble kinds and states, popup results,
/// directions, shooter and pump phases, object recycling and generator packages. Several enums skip
/// values or give one value two names. Any stored or compared integers must therefore match these
/// exact numbers, not the order of declaration.
/// </summary>
public enum BOARD_SHAPE
{
    CUSTOM,
    HEXAGON,
    TRIANGLE,
    STAR,
    CIRCLE,
    DIAMOND,
    PARALLELOGRAM,
    RECTANGLE,
    /// <summary>
    /// A count sentinel equal to the number of real shapes, 8, rather than a shape.
    /// </summary>
    MAX_COUNT
}

public enum EditClearType
{
    AllBurst,
    CollectRubberDuck,
    Spinner
}

public enum BallChangeState
{
    None,
    Change
}

public enum BubbleItems
{
    None = 0,
    Rainbow = 1,
    Bomb = 2,
    Lightning = 3,
    /// <summary>
    /// Value 4 has no name here, so casting 4 gives an unnamed BubbleItems value.
    /// </summary>
    Rocket = 5,
}

public enum BubbleState
{
    Stay = 0,
    Match = 1,
    Lightning = 2,
    Bomb = 3,
    Rainbow = 4,
    Drop = 5,
    Spike = 6,
    LightningMatch = 7,
    BombMatch = 8,
    RainbowMatch = 9,
    Copy = 10,
    Cloud = 11,
    Wood = 12,
    Link = 13,
    Unlink = 14,
    Rocket = 15,
    RocketMatch = 16,
    WaterBomb = 17,
    WaterBombMatch = 18,
    Beachball = 19,
    Pinata = 20,
    Fly = 21,
}

/// <summary>
/// Explicit values with gaps, plus aliases further down that reuse earlier values. A switch cannot
/// list both names of a pair as cases, and ToString returns only one of the two names.
/// </summary>
public enum BubbleType
{
    Normal = 0,
    Lego = 1,
    Copy = 2,
    Spike = 3,
    Morph = 4,
    Lightning = 5,
    Bomb = 7,
    Rainbow = 8,
    Cloud = 9,
    Wood = 10,
    Fusion = 11,
    Rocket = 12,
    Honey = 13,
    Beachball = 14,
    Pinata = 15,
    Rope = 16,
    FrogOpen = 17,
    FrogClose = 18,
    Leaves = 19,
    GhostEnable = 20,
    GhostDisable = 21,
    WaterBomb = 22,
    Wing = 23,
    PlusTurn = 24,
    MinusTurn = 25,
    Bee = 26,
    Ladybird = 27,
    SpikeEnable = 30,
    SpikeDisable = 31,
    Waterballoon = 32,
    Event = 50,
    Plus = 60,
    Minus = 61,
    Paint = 62,
    RubberDuck = 1000,
    Wolf = 1100,
    WolfNeighbor = 1101,
    Carrot = 1200,
    Spinner = 1300,
    /// <summary>
    /// From here on, entries either alias an earlier member, as BeachBall equals Beachball at 14,
    /// or take a new value of 2003 or above.
    /// </summary>
    BeachBall = Beachball,
    BlockClose = MinusTurn,
    BlockOpen = PlusTurn,
    CloudBubble = 2003,
    DeadlySpike = SpikeEnable,
    DeadlySpikeDisable = SpikeDisable,
    Ghost = 2006,
    GhostSpike = 2007,
    GrassCover = 2008,
    HoneyComb = 2009,
    Insect_Bag = 2010,
    Insect_Bush = 2011,
    LadyBug = Ladybird,
    Magician = 2013,
    MinusOne = 2014,
    MinusTwo = 2015,
    MOMDUCK = Spinner,
    MorphingBubble = 2017,
    Mud = 2018,
    PlusOne = 2019,
    PlusPlus = 2020,
    PlusTwo = 2021,
    RandomFusion = Fusion,
    RUBBERDUCK = RubberDuck,
    Star = 2024,
    Stone = 2025,
    Wall = 2026,
    WaterBall = 2027,
    /// <summary>
    /// WaterBalloon aliases WaterBomb at 22 and differs from Waterballoon at 32 only by letter
    /// case.
    /// </summary>
    WaterBalloon = WaterBomb,
};

public enum FAILPOPUP_RESULT
{
    ADDROCKET,
    RETRY,
    STOP,
}

/// <summary>
/// NONE is 0, so an unset DIRECTION reads as NONE.
/// </summary>
public enum DIRECTION
{
    NONE,
    UP,
    DOWN,
    LEFT,
    RIGHT,
    RANDOM,
}

public enum ShooterState
{
    Stay,
    Move,
    Park,
    None,
    Settup,
}

public enum PUMP_STATE
{
    PLAY,
    IDLE,
    WAIT,
    DROP,
    MATCH,
    CLOUD,
    CREATE,
    END,
    CLEAR,
    FAIL,
}

/// <summary>
/// ABANDONED is 0, so a default RECYCLE_STATE is ABANDONED.
/// </summary>
public enum RECYCLE_STATE
{
    ABANDONED,
    PREPARED,
    OCCUPIED
}

/// <summary>
/// Plain sequential values, not flags: ALL, then four single packages and all six pairings of them.
/// </summary>
public enum GENERATOR_PACKAGE_NAME
{
    ALL,
    HEXA,
    QUAD,
    TRI,
    VER,
    HEXA_QUAD,
    HEXA_TRI,
    HEXA_VER,
    QUAD_TRI,
    QUAD_VER,
    TRI_VER,
}
