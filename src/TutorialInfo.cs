/*
 * Holds fixed tables of tutorial popups for game levels and finds one by level number and step.
 * GetTutorial picks one of four static arrays from the postfix string that
 * DataContainer<Data.Root> reports. It then searches that array for the first entry whose num and
 * step both match. Entries are built once by the static initializers and returned by reference, so
 * every caller sees the same objects. A null result means the chosen table has no popup for that
 * level and step.
 */
using UnityEngine;

/// <summary>
/// The class holds only static state and a nested type, so it is used through
/// TutorialInfo.GetTutorial and the four public arrays rather than through instances.
/// </summary>
public class TutorialInfo {
	/// <summary>
	/// One instance describes one popup. The only constructor sets every field, so the field
	/// initializers below never decide a value in practice.
	/// </summary>
	public class Tutorial {
		/// <summary>
		/// Together with step, this forms the lookup key that GetTutorial matches exactly.
		/// </summary>
		public int num;							//level number
		/// <summary>
		/// A step has to match exactly, and there is no fallback to a nearby step. For example,
		/// level 14 in tutorialsA has steps 0, 5 and 6, so step 3 returns null.
		/// </summary>
		public int step;						//step

		/// <summary>
		/// The tables use "full" and "small". Full entries carry an "img_tuto_" sprite and a title,
		/// while small entries leave both empty and rely on message and arrowType.
		/// </summary>
		public string popupType = "full";
		/// <summary>
		/// This is empty for every small entry in the tables, so readers should not expect a usable
		/// sprite name unless popupType is "full".
		/// </summary>
		public string spriteName = "level_1";	//sprite name
		public string title = "";				//title
		public string message = "";				//message
		/// <summary>
		/// Table entries use names such as "guide", "point", "shooter" or an item name. Most full
		/// entries hold the literal text "null", which is a real string and compares unequal to a
		/// null reference.
		/// </summary>
		public string arrowType = "none";       //arrow sprite name
		/// <summary>
		/// The tables use None, Down and LeftUp. Down goes with the bomb, rocket, rainbow and
		/// lightning entries, and LeftUp only with the starbox entry.
		/// </summary>
		public ArrowDirection arrowDirection = ArrowDirection.None;
		/// <summary>
		/// Only the "guide", "guide2" and "switch" entries set this to true in the tables.
		/// </summary>
		public bool isFinger = false;			//show hand icon?
		/// <summary>
		/// Only the "point" entries set this, with one to three Point values each. Every other
		/// entry passes null, so code that reads it must check for null before iterating.
		/// </summary>
		public Point[] points;
		/// <summary>
		/// In the tables this is false for every full entry and for the guide and guide2 entries,
		/// and true for the other small entries.
		/// </summary>
		public bool isMask = false;				//show mask object?
		/// <summary>
		/// The tables use values from 1 to 4. For example, 1 appears on full entries, 2 on point
		/// and item-unlock entries, 3 on bomb, rocket, shooter and starbox entries, and 4 on the
		/// switch entry.
		/// </summary>
		public int maskSize = 1;				//mask size
		/// <summary>
		/// Only the guide and guide2 entries turn this off, and they are also the ones that keep
		/// posY at 5.5.
		/// </summary>
		public bool isShowBg = true;			//show background?
		/// <summary>
		/// Values in the tables depend on the kind of entry: 5.5 for the guide entries, 0 for full
		/// entries, 2 or 3 for most small entries, and -2 for point entries.
		/// </summary>
		public float posY = 5.5f;				//y position

		/// <summary>
		/// Arguments are positional and several neighbours share a type, such as title and message,
		/// or isMask and isShowBg. Swapping two of them still compiles and silently changes the
		/// popup.
		/// </summary>
		public Tutorial(int _num, int _step, string _popupType, string _spriteName, string _title, string _message, string _arrowType, ArrowDirection _arrowDirection, bool _isFinger, Point[] _points, bool _isMask, int _maskSize, bool _isShowBg, float _posY) {
			num = _num;
			step = _step;
			popupType = _popupType;
			spriteName = _spriteName;
			title = _title;
			message = _message;
			arrowType = _arrowType;
			arrowDirection = _arrowDirection;
			isFinger = _isFinger;
			// Only the array reference is stored, so the Tutorial and its table share the same
			// Point[] object.
			points = _points;
			isMask = _isMask;
			maskSize = _maskSize;
			isShowBg = _isShowBg;
			posY = _posY;
		}
	}

	/// <summary>
	/// Returns the entry for level _num and step _step from the table chosen by the current
	/// postfix, or null if that table has none. Because the arrays differ, the same key can succeed
	/// under one postfix and fail under another. For example, (2, 0) finds the "guide2" entry in
	/// tutorialsA but returns null under "B", where level 2 only has steps 1 and 2.
	/// </summary>
	public static Tutorial GetTutorial(int _num, int _step){
		// Set by exactly one branch below, so the search always runs on one of the four arrays.
		Tutorial[] tutorials;
		// The postfix is compared by value and is case-sensitive, so "d" does not select
		// tutorialsD. GetPostfix may be called up to three times here, which assumes it returns
		// the same value each time.
		if (DataContainer<Data.Root>.GetPostfix () == "D") {
			tutorials = TutorialInfo.tutorialsD;
		} else if (DataContainer<Data.Root>.GetPostfix () == "C") {
			// Reached only when the first call did not return "D".
			tutorials = TutorialInfo.tutorialsC;
		} else if (DataContainer<Data.Root>.GetPostfix () == "B") {
			// Reached only when neither "D" nor "C" matched.
			tutorials = TutorialInfo.tutorialsB;
		} else {
			// Any other value, including "A", null or an empty string, falls back to tutorialsA.
			tutorials = TutorialInfo.tutorialsA;
		}

		// Array.FindIndex scans from index 0 and stops at the first entry where both num and step
		// match, returning -1 if none does. The arrays are listed in ascending level order, but
		// the scan does not rely on that. For example, under "B" the key (2, 1) stops at index 1.
		int i = System.Array.FindIndex(tutorials, item => item.num == _num && item.step == _step);
		if (i >= 0){
			// Returns the table's own instance rather than a copy. Changing its fields changes
			// what every later lookup for that key returns.
			return tutorials[i];
		}
		// Null signals that no popup is defined for this level and step, so callers must check for
		// it before using the result.
		return null;
	}

	/// <summary>
	/// Used for postfix "A" and for any postfix other than "B", "C" or "D". Early levels mix small
	/// hint popups with multi-step item introductions. From level 22 on, it has only full popups,
	/// each introducing a new bubble type.
	/// </summary>
	public static Tutorial[] tutorialsA = new Tutorial[]{
		new Tutorial(1,  0, "small", "", "", "Drag to aim,\nRelease to shoot!",  "guide", ArrowDirection.None, true, null, false, 2, false, 5.5f),
		new Tutorial(1, 10, "small", "", "", "Collect 20 Stars to open\nStar Box!", "starbox", ArrowDirection.LeftUp, false, null, true, 3, true, 3),
		new Tutorial(2,  0, "small", "", "", "Bounce off walls\nto drop bubbles!", "guide2", ArrowDirection.None, true, null, false, 2, false, 5.5f),
		new Tutorial(3,  0, "small", "", "", "Tap here to switch\nbubbles!", "switch",   ArrowDirection.None, true, null,  true, 4, true, 2),

		new Tutorial(4,  0, "full",  "img_tuto_waterbomb", "Check It!", "When Water Bombs popped,\nthey explode surrounding\nbubbles.", "null",   ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(5,  0, "small", "", "", "Save Rubber Ducks\nby popping same bubbles!", "point",   ArrowDirection.None, false, new Point[]{new Point(5,6), new Point(1,11), new Point(8,11)},  true, 2, true, -2f),
		new Tutorial(7,  0, "small", "", "", "If you dropped\n20+ bubbles,\nyou can get the Bomb!", "bomb",   ArrowDirection.Down, false,  null,  true, 3, true, 2),
		new Tutorial(7,  2, "small", "", "", "Bomb explodes\nnearby bubbles!", "shooter",   ArrowDirection.None, false,  null,  true, 3, true, 2),
		new Tutorial(10,  0, "small", "", "", "Save a Mom Duck\nby popping bubbles\naround it!", "point",   ArrowDirection.None, false, new Point[]{new Point(9,10)}, true, 2, true, -2f),
		new Tutorial(11,  0, "small", "", "", "If you popped 7 times\nin a row,\nyou can get the Rocket!", "rocket",   ArrowDirection.Down, false,  null,  true, 3, true, 2),
		new Tutorial(11,  4, "small", "", "", "Rocket blasts\neverything in its way", "shooter",   ArrowDirection.None, false,  null,  true, 3, true, 2),

		new Tutorial(12,  0, "full",   "img_tuto_copybubble", "Check It!", "White Bubbles copy\nthe color of nearby matches.", "null", ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(14,  0, "small",   "", "", "Rainbow is unlocked.\nUnlimited use\non this level only.",  "rainbow",   ArrowDirection.Down, false,  null,  true, 2, true, 2),
		new Tutorial(14,  5, "full",   "img_tuto_rainbow", "New item!", "Rainbow Bubbles can be\nmatched with any color!", "null",   ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(14,  6, "small",   "", "", "Don't forget\nto use the item!",  "rainbow",   ArrowDirection.Down, false,  null,  true, 2, true, 2),

		new Tutorial(17,  0, "full",   "img_tuto_ball", "Check It!", "Hit Balls with any bubble\nto break them.", "null", ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(19,  0, "small",   "", "", "Lightning is unlocked.\nUnlimited use\non this level only.",  "lightning",   ArrowDirection.Down, false,  null,  true, 2, true, 2),
		new Tutorial(19,  5, "full",   "img_tuto_lightning", "New item!", "Lightning Bubbles remove\na row of bubbles!", "lightning",   ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(19,  6, "small",   "", "", "Don't forget\nto use the item!",  "lightning",   ArrowDirection.Down, false,  null,  true, 2, true, 2),

		new Tutorial(22,  0, "full",   "img_tuto_brick", "Check It!", "Bricks can't be popped.\nTry to drop them!", "null", ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(31,  0, "full",   "img_tuto_rope", "Check It!", "Ropes can hold up other\nbubbles. Pop the center\nbubble of the Rope!", "null", ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(51,  0, "full",   "img_tuto_spike", "Check It!", "Pink Spikes will pop\nany unmatched bubbles\nthat touch them.", "null", ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(71,  0, "full",   "img_tuto_fusionbubble", "Check It!", "Fusion Bubbles must be\nmatched twice.", "null", ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(91,  0, "full",   "img_tuto_honey", "Check It!", "Honey can be removed\nwith the same color.", "null", ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(111,  0, "full",   "img_tuto_sleepyspike", "Check It!", "When Sleepy Spikes awoke,\nthey pop any unmatched\nbubbles that touch them.", "null", ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(131,  0, "full",   "img_tuto_morphbubble", "Check It!", "Morph Bubbles change\ncolor every move.", "null", ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(151,  0, "full",   "img_tuto_toad", "Check It!", "When Toads closed their\nmouth, you can't match.", "null", ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(171,  0, "full",   "img_tuto_leaves", "Check It!", "Hit or match around Leaves\nto reveal what's behind.", "null", ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(191,  0, "full",   "img_tuto_wing", "Check It!", "When Wings dropped,\nthey fly to another place.\nTry to pop them!", "null", ArrowDirection.None, false,  null, false, 1, true, 0),
	};

	/// <summary>
	/// Used for postfix "B". The Bomb hints sit at level 2, steps 1 and 2, and the Rocket hints at
	/// level 6, steps 3 and 4, so step 0 of those levels returns null. The table ends with the
	/// level 131 entry.
	/// </summary>
	public static Tutorial[] tutorialsB = new Tutorial[]{
		new Tutorial(1,  0, "small", "", "", "Drag to aim,\nRelease to shoot!",  "guide", ArrowDirection.None, true, null, false, 2, false, 5.5f),
		new Tutorial(2,  1, "small", "", "", "If you dropped\n20+ bubbles,\nyou can get the Bomb!", "bomb",   ArrowDirection.Down, false,  null,  true, 3, true, 2),
		new Tutorial(2,  2, "small", "", "", "Bomb explodes\nnearby bubbles!", "shooter",   ArrowDirection.None, false,  null,  true, 3, true, 2),
		new Tutorial(3,  0, "small", "", "", "Tap here to switch\nbubbles!", "switch",   ArrowDirection.None, true, null,  true, 4, true, 2),
		new Tutorial(4,  0, "small", "", "", "Bounce off walls\nto drop bubbles!", "guide2", ArrowDirection.None, true, null, false, 2, false, 5.5f),

		new Tutorial(6,  3, "small", "", "", "If you popped 7 times\nin a row,\nyou can get the Rocket!", "rocket",   ArrowDirection.Down, false,  null,  true, 3, true, 2),
		new Tutorial(6,  4, "small", "", "", "Rocket blasts\neverything in its way", "shooter",   ArrowDirection.None, false,  null,  true, 3, true, 2),

		new Tutorial(11,  0, "full",   "img_tuto_brick", "Check It!", "Bricks can't be popped.\nTry to drop them!", "null", ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(12,  0, "small",   "", "", "Rainbow is unlocked.\nUnlimited use\non this level only.",  "rainbow",   ArrowDirection.Down, false,  null,  true, 2, true, 2),
		new Tutorial(12,  5, "full",   "img_tuto_rainbow", "New item!", "Rainbow Bubbles can be\nmatched with any color!", "null",   ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(12,  6, "small",   "", "", "Don't forget\nto use the item!",  "rainbow",   ArrowDirection.Down, false,  null,  true, 2, true, 2),
		new Tutorial(19,  0, "small",   "", "", "Lightning is unlocked.\nUnlimited use\non this level only.",  "lightning",   ArrowDirection.Down, false,  null,  true, 2, true, 2),
		new Tutorial(19,  5, "full",   "img_tuto_lightning", "New item!", "Lightning Bubbles remove\na row of bubbles!", "lightning",   ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(19,  6, "small",   "", "", "Don't forget\nto use the item!",  "lightning",   ArrowDirection.Down, false,  null,  true, 2, true, 2),

		new Tutorial(31,  0, "full",   "img_tuto_copybubble", "Check It!", "White Bubbles copy\nthe color of nearby matches.", "null", ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(71,  0, "full",   "img_tuto_spike", "Check It!", "Pink Spikes will pop\nany unmatched bubbles\nthat touch them.", "null", ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(131,  0, "full",   "img_tuto_morphbubble", "Check It!", "Morph Bubbles change\ncolor every move.", "null", ArrowDirection.None, false,  null, false, 1, true, 0)
	};

	/// <summary>
	/// Used for postfix "C". It has more "point" entries than the other tables, at levels 2, 13, 18
	/// and 20, each with its own Point list and the same mask and position settings.
	/// </summary>
	public static Tutorial[] tutorialsC = new Tutorial[]{
		new Tutorial(1,  0, "small", "", "", "Drag to aim,\nRelease to shoot!",  "guide", ArrowDirection.None, true, null, false, 2, false, 5.5f),
		new Tutorial(1, 10, "small", "", "", "Collect 20 Stars to open\nStar Box!", "starbox", ArrowDirection.LeftUp, false, null, true, 3, true, 3),
		new Tutorial(2,  0, "small", "", "", "Save Rubber Ducks\nby popping same bubbles!", "point",   ArrowDirection.None, false, new Point[]{new Point(1,5), new Point(9,8), new Point(4,11)},  true, 2, true, -2f),
		new Tutorial(3,  0, "small", "", "", "Tap here to switch\nbubbles!", "switch",   ArrowDirection.None, true, null,  true, 4, true, 2),
		new Tutorial(5,  0, "small", "", "", "Bounce off walls\nto drop bubbles!", "guide2", ArrowDirection.None, true, null, false, 2, false, 5.5f),

		new Tutorial(11,  0, "full",   "img_tuto_brick", "Check It!", "Bricks can't be popped.\nTry to drop them!", "null", ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(12,  0, "small",   "", "", "Rainbow is unlocked.\nUnlimited use\non this level only.",  "rainbow",   ArrowDirection.Down, false,  null,  true, 2, true, 2),
		new Tutorial(12,  5, "full",   "img_tuto_rainbow", "New item!", "Rainbow Bubbles can be\nmatched with any color!", "null",   ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(12,  6, "small",   "", "", "Don't forget\nto use the item!",  "rainbow",   ArrowDirection.Down, false,  null,  true, 2, true, 2),

		new Tutorial(13, 0, "small", "", "", "Bomb explodes\nnearby bubbles!", "point",   ArrowDirection.None, false, new Point[]{new Point(2,10), new Point(8,10), new Point(5,14)},  true, 2, true, -2f),
		new Tutorial(14,  0, "small", "", "", "If you dropped\n20+ bubbles,\nyou can get the Bomb!", "bomb",   ArrowDirection.Down, false,  null,  true, 3, true, 2),
		new Tutorial(14,  2, "small", "", "", "Bomb explodes\nnearby bubbles!", "shooter",   ArrowDirection.None, false,  null,  true, 3, true, 2),

		new Tutorial(18,  0, "small", "", "", "Lightning Bubbles remove\na row of bubbles!", "point",   ArrowDirection.None, false, new Point[]{new Point(5,17)},  true, 2, true, -2f),
		new Tutorial(19,  0, "small",   "", "", "Lightning is unlocked.\nUnlimited use\non this level only.",  "lightning",   ArrowDirection.Down, false,  null,  true, 2, true, 2),
		new Tutorial(19,  5, "full",   "img_tuto_lightning", "New item!", "Lightning Bubbles remove\na row of bubbles!", "lightning",   ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(19,  6, "small",   "", "", "Don't forget\nto use the item!",  "lightning",   ArrowDirection.Down, false,  null,  true, 2, true, 2),

		new Tutorial(20,  0, "small", "", "", "Save a Mom Duck\nby popping bubbles\naround it!", "point",   ArrowDirection.None, false, new Point[]{new Point(9,10)}, true, 2, true, -2f),
		new Tutorial(21,  0, "small", "", "", "If you popped 7 times\nin a row,\nyou can get the Rocket!", "rocket",   ArrowDirection.Down, false,  null,  true, 3, true, 2),
		new Tutorial(21,  4, "small", "", "", "Rocket blasts\neverything in its way", "shooter",   ArrowDirection.None, false,  null,  true, 3, true, 2),

		new Tutorial(31,  0, "full",   "img_tuto_copybubble", "Check It!", "White Bubbles copy\nthe color of nearby matches.", "null", ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(71,  0, "full",   "img_tuto_spike", "Check It!", "Pink Spikes will pop\nany unmatched bubbles\nthat touch them.", "null", ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(131,  0, "full",   "img_tuto_morphbubble", "Check It!", "Morph Bubbles change\ncolor every move.", "null", ArrowDirection.None, false,  null, false, 1, true, 0)
	};

	/// <summary>
	/// Used for postfix "D". Its first five entries and its level 6 Rocket steps match tutorialsB,
	/// while its later full popups follow the same sequence as tutorialsA but at different levels
	/// for rope and ball.
	/// </summary>
	public static Tutorial[] tutorialsD = new Tutorial[]{
		new Tutorial(1,  0, "small", "", "", "Drag to aim,\nRelease to shoot!",  "guide", ArrowDirection.None, true, null, false, 2, false, 5.5f),
		new Tutorial(2,  1, "small", "", "", "If you dropped\n20+ bubbles,\nyou can get the Bomb!", "bomb",   ArrowDirection.Down, false,  null,  true, 3, true, 2),
		new Tutorial(2,  2, "small", "", "", "Bomb explodes\nnearby bubbles!", "shooter",   ArrowDirection.None, false,  null,  true, 3, true, 2),
		new Tutorial(3,  0, "small", "", "", "Tap here to switch\nbubbles!", "switch",   ArrowDirection.None, true, null,  true, 4, true, 2),
		new Tutorial(4,  0, "small", "", "", "Bounce off walls\nto drop bubbles!", "guide2", ArrowDirection.None, true, null, false, 2, false, 5.5f),

		new Tutorial(5,  0, "small", "", "", "Save Rubber Ducks\nby popping same bubbles!", "point",   ArrowDirection.None, false, new Point[]{new Point(5,6), new Point(1,11), new Point(8,11)},  true, 2, true, -2f),
		new Tutorial(6,  3, "small", "", "", "If you popped 7 times\nin a row,\nyou can get the Rocket!", "rocket",   ArrowDirection.Down, false,  null,  true, 3, true, 2),
		new Tutorial(6,  4, "small", "", "", "Rocket blasts\neverything in its way", "shooter",   ArrowDirection.None, false,  null,  true, 3, true, 2),
		new Tutorial(10,  0, "small", "", "", "Save a Mom Duck\nby popping bubbles\naround it!", "point",   ArrowDirection.None, false, new Point[]{new Point(9,10)}, true, 2, true, -2f),
		new Tutorial(11,  0, "full",   "img_tuto_brick", "Check It!", "Bricks can't be popped.\nTry to drop them!", "null", ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(12,  0, "small",   "", "", "Rainbow is unlocked.\nUnlimited use\non this level only.",  "rainbow",   ArrowDirection.Down, false,  null,  true, 2, true, 2),
		new Tutorial(12,  5, "full",   "img_tuto_rainbow", "New item!", "Rainbow Bubbles can be\nmatched with any color!", "null",   ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(12,  6, "small",   "", "", "Don't forget\nto use the item!",  "rainbow",   ArrowDirection.Down, false,  null,  true, 2, true, 2),
		new Tutorial(19,  0, "small",   "", "", "Lightning is unlocked.\nUnlimited use\non this level only.",  "lightning",   ArrowDirection.Down, false,  null,  true, 2, true, 2),
		new Tutorial(19,  5, "full",   "img_tuto_lightning", "New item!", "Lightning Bubbles remove\na row of bubbles!", "lightning",   ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(19,  6, "small",   "", "", "Don't forget\nto use the item!",  "lightning",   ArrowDirection.Down, false,  null,  true, 2, true, 2),

		new Tutorial(31,  0, "full",   "img_tuto_copybubble", "Check It!", "White Bubbles copy\nthe color of nearby matches.", "null", ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(51,  0, "full",   "img_tuto_spike", "Check It!", "Pink Spikes will pop\nany unmatched bubbles\nthat touch them.", "null", ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(53,  0, "full",   "img_tuto_rope", "Check It!", "Ropes can hold up other\nbubbles. Pop the center\nbubble of the Rope!", "null", ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(56,  0, "full",   "img_tuto_ball", "Check It!", "Hit Balls with any bubble\nto break them.", "null", ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(71,  0, "full",   "img_tuto_fusionbubble", "Check It!", "Fusion Bubbles must be\nmatched twice.", "null", ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(91,  0, "full",   "img_tuto_honey", "Check It!", "Honey can be removed\nwith the same color.", "null", ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(111,  0, "full",   "img_tuto_sleepyspike", "Check It!", "When Sleepy Spikes awoke,\nthey pop any unmatched\nbubbles that touch them.", "null", ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(131,  0, "full",   "img_tuto_morphbubble", "Check It!", "Morph Bubbles change\ncolor every move.", "null", ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(151,  0, "full",   "img_tuto_toad", "Check It!", "When Toads closed their\nmouth, you can't match.", "null", ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(171,  0, "full",   "img_tuto_leaves", "Check It!", "Hit or match around Leaves\nto reveal what's behind.", "null", ArrowDirection.None, false,  null, false, 1, true, 0),
		new Tutorial(191,  0, "full",   "img_tuto_wing", "Check It!", "When Wings dropped,\nthey fly to another place.\nTry to pop them!", "null", ArrowDirection.None, false,  null, false, 1, true, 0),
	};
}
