/*
 * Holds two lookup tables of point values per bubble type, one for bubbles cleared by a match and
 * one for bubbles that drop. Both list the same 39 types, and the values differ between tables:
 * Normal is 10 matched and 20 dropped, Carrot 510 and 50, Cloud 50 and 10.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tables are public, static and not readonly, so any code can reassign them or change entries,
/// and the change is seen everywhere. Both are built by collection initializers that call Add, so
/// listing a type twice throws a TypeInitializationException when the class is first used. Reading
/// a type missing from a table through the indexer throws KeyNotFoundException, whereas TryGetValue
/// returns false; a type mapped to 0, such as Honey, Rope or Bee in both tables, is present and
/// simply scores nothing.
/// </summary>
public class BubbleScore
{
	// score-------------------------------------------------- matchScore
	public static Dictionary<BubbleType, int> matchScore = new Dictionary<BubbleType, int>
	{
		{ BubbleType.Normal,		10 },
		{ BubbleType.Lego,          0 },
		{ BubbleType.Copy,			10 },
		{ BubbleType.Honey,			0 },
		{ BubbleType.Spike,			0 },
		{ BubbleType.Morph,			10 },
		{ BubbleType.Lightning,		10 },
		{ BubbleType.Bomb,			10 },
		{ BubbleType.Rainbow,		10 },
		{ BubbleType.Rocket,        10 },
		{ BubbleType.RubberDuck,    50 },
		{ BubbleType.Wolf,			500 },
		{ BubbleType.WolfNeighbor,	0 },
		{ BubbleType.Carrot,		510 },
		{ BubbleType.Cloud,         50 },
		{ BubbleType.Wood,          10 },
        { BubbleType.SpikeEnable,   50 },
        { BubbleType.SpikeDisable,  50 },
        { BubbleType.GhostEnable,   50 },
        { BubbleType.GhostDisable,  50 },
        { BubbleType.Event,			10 },
		{ BubbleType.Plus,			10 },
		{ BubbleType.Minus,			10 },
		{ BubbleType.Fusion,		10 },
		{ BubbleType.Paint,			10 },
		{ BubbleType.WaterBomb,     10 },
        { BubbleType.Waterballoon,  10 },
		{ BubbleType.Spinner,       500 },
        { BubbleType.Beachball,     10 },
        { BubbleType.Pinata,        10 },
        { BubbleType.Rope,          0 },
        { BubbleType.FrogOpen,      0 },
        { BubbleType.FrogClose,     0 },
        { BubbleType.Leaves,        0 },
        { BubbleType.Wing,          0 },
        { BubbleType.PlusTurn,      10 },
        { BubbleType.MinusTurn,     10 },
        { BubbleType.Bee,           0 },
        { BubbleType.Ladybird,      0 },
    };

	// score-------------------------------------------------- dropScore
	public static Dictionary<BubbleType, int> dropScore = new Dictionary<BubbleType, int>
	{
		{ BubbleType.Normal,		20 },
		{ BubbleType.Lego,          50 },
		{ BubbleType.Copy,			50 },
		{ BubbleType.Honey,			0 },
		{ BubbleType.Spike,			50 },
		{ BubbleType.Morph,			20 },
		{ BubbleType.Lightning,		20 },
		{ BubbleType.Bomb,			20 },
		{ BubbleType.Rainbow,		20 }, 
        { BubbleType.Rocket,        20 },
        { BubbleType.RubberDuck,    100 },
        { BubbleType.Wolf,			500 },
		{ BubbleType.WolfNeighbor,	0 },
		{ BubbleType.Carrot,		50 },
		{ BubbleType.Cloud,			10 },
        { BubbleType.Wood,          50 },
        { BubbleType.SpikeEnable,   50 },
        { BubbleType.SpikeDisable,  50 },
        { BubbleType.GhostEnable,   50 },
        { BubbleType.GhostDisable,  50 },
        { BubbleType.Event,			20 },
		{ BubbleType.Plus,			20 }, 
		{ BubbleType.Minus,			20 },
		{ BubbleType.Fusion,		20 },
		{ BubbleType.Paint,			50 },
		{ BubbleType.WaterBomb,     20 },
        { BubbleType.Waterballoon,  20 },
		{ BubbleType.Spinner,       500 },
        { BubbleType.Beachball,     20 },
        { BubbleType.Pinata,        20 },
        { BubbleType.Rope,          0 },
        { BubbleType.FrogOpen,      0 },
        { BubbleType.FrogClose,     0 },
        { BubbleType.Leaves,        0 },
        { BubbleType.Wing,          0 },
        { BubbleType.PlusTurn,      20 },
        { BubbleType.MinusTurn,     20 },
        { BubbleType.Bee,           0 },
        { BubbleType.Ladybird,      0 },
    };
}
