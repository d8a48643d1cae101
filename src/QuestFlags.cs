/*
 * Reads and writes quest progress flags on the current save session, and reports the first unlock
 * of each flag to Metrics and the HUD. SetUnlocked passes each newly set flag through four
 * category checks (mystery, clue, puzzle, weather/time condition) before storing it. It sends a
 * generic event for a flag that no check claims. The checks read the stored value themselves, so
 * they must run before SetQuestFlag writes the new one. PuzzlesSolved and the two clue counters
 * derive progress numbers from the stored flags, giving each mystery a found-versus-total clue
 * pair.
 */
using UnityEngine;

public class QuestFlags
{
	/// <summary>
	/// Reads from whichever session SaveManager.CurrentSession resolves to, so the result follows
	/// the active slot.
	/// </summary>
	public static bool Unlocked( QuestFlag flag )
	{
		return SaveManager.Singleton.CurrentSession.GetQuestFlag(flag);
	}

	public static void SetUnlocked(QuestFlag flag, bool unlocked)
	{
		// Captured before anything is written; the early return below depends on this stored
		// state.
		bool was_already_set = Unlocked(flag);

		// A repeat unlock sends no metrics but still runs the puzzle check. For gargoyle, organ,
		// windmill and ships-wheel that raises the HUD puzzle notice again, while tower and bird
		// stay silent because their notice needs a first unlock. The value is already true, so
		// nothing is rewritten.
		if (was_already_set && unlocked)
		{
			CheckForPuzzleSolved(flag);
			return;
		}

		// Clearing a flag (unlocked false) skips every check and only stores false.
		if (unlocked)
		{
			bool detected_flag_was_found = false;

			// Each check sits in its own if, not else-if, so every category sees the flag; a flag
			// listed in none leaves detected_flag_was_found false.
			if (CheckForMysteryFound(flag))
				detected_flag_was_found = true;
			if (CheckForClueFound(flag))
				detected_flag_was_found = true;
			if (CheckForPuzzleSolved(flag))
				detected_flag_was_found = true;
			if (CheckForConditionPlayed(flag))
				detected_flag_was_found = true;

			if (!was_already_set && !detected_flag_was_found)
			{
				// fail-safe for any flags we forgot to check above for metrics.
				Metrics.SendEvent("QuestFlagUnlocked:" + flag.ToString());
			}
		}

		// Written last, so the checks above still saw the old value and could tell a first unlock
		// from a repeat.
		SaveManager.Singleton.CurrentSession.SetQuestFlag(flag, unlocked);
	}

	/// <summary>
	/// Counts seven puzzle flags, the well included, so the result runs from 0 to 7.
	/// </summary>
	public static int PuzzlesSolved()
	{
		int num_puzzles = 0;

		if (QuestFlags.Unlocked(QuestFlag.PUZZLE_GARGOYLE_SOLVED))
			num_puzzles++;
		if (QuestFlags.Unlocked(QuestFlag.PUZZLE_TOP_OF_TOWER_SOLVED))
			num_puzzles++;
		if (QuestFlags.Unlocked(QuestFlag.PUZZLE_ORGAN_SOLVED))
			num_puzzles++;
		if (QuestFlags.Unlocked(QuestFlag.PUZZLE_WINDMILL_SOLVED))
			num_puzzles++;
		if (QuestFlags.Unlocked(QuestFlag.PUZZLE_BIRD_SOLVED))
			num_puzzles++;
		if (QuestFlags.Unlocked(QuestFlag.PUZZLE_SHIPS_WHEEL_SOLVED))
			num_puzzles++;
		if (QuestFlags.Unlocked(QuestFlag.PUZZLE_WELL_SOLVED))
			num_puzzles++;

		return num_puzzles;
	}

	/// <summary>
	/// Fixed clue totals per mystery; any flag that is not one of the seven mysteries gives 0.
	/// </summary>
	public static int TotalCluesForFoundMystery(QuestFlag mystery)
	{
		int total_clues = 0;

		if (mystery == QuestFlag.FOUND_MYSTERY_ORGAN)
		{
			total_clues = 3;
		}
		if (mystery == QuestFlag.FOUND_MYSTERY_WINDMILL)
		{
			total_clues = 3;
		}
		if (mystery == QuestFlag.FOUND_MYSTERY_BIRD)
		{
			total_clues = 3;
		}
		if (mystery == QuestFlag.FOUND_MYSTERY_GARGOYLE)
		{
			total_clues = 4;
		}
		if (mystery == QuestFlag.FOUND_MYSTERY_TOP_OF_TOWER)
		{
			total_clues = 2;
		}
		if (mystery == QuestFlag.FOUND_MYSTERY_SHIPS_WHEEL)
		{
			total_clues = 2;
		}
		if (mystery == QuestFlag.FOUND_MYSTERY_WELL)
		{
			total_clues = 6;
		}

		return total_clues;
	}

	/// <summary>
	/// Counts which of a mystery's own clue flags are set, matching the totals above. For example,
	/// organ with sheet music and organ found gives 2 of 3; a non-mystery flag gives 0.
	/// </summary>
	public static int CluesFoundForFoundMystery(QuestFlag mystery)
	{
		int clues_found = 0;

		if (mystery == QuestFlag.FOUND_MYSTERY_ORGAN)
		{
			if (QuestFlags.Unlocked(QuestFlag.FOUND_CLUE_SHEET_MUSIC))
			{
				clues_found++;
			}

			if (QuestFlags.Unlocked(QuestFlag.FOUND_CLUE_MUSICBOX))
			{
				clues_found++;
			}

			if (QuestFlags.Unlocked(QuestFlag.FOUND_CLUE_ORGAN))
			{
				clues_found++;
			}
		}
		else if (mystery == QuestFlag.FOUND_MYSTERY_WINDMILL)
		{
			if (QuestFlags.Unlocked(QuestFlag.FOUND_CLUE_CIPHER_PLATE))
			{
				clues_found++;
			}

			if (QuestFlags.Unlocked(QuestFlag.FOUND_CLUE_CIPHER_HUB))
			{
				clues_found++;
			}

			if (QuestFlags.Unlocked(QuestFlag.FOUND_CLUE_WINDMILL_LEVERS))
			{
				clues_found++;
			}
		}
		else if (mystery == QuestFlag.FOUND_MYSTERY_BIRD)
		{
			if (QuestFlags.Unlocked(QuestFlag.FOUND_CLUE_BIRD_DRAWINGS))
			{
				clues_found++;
			}

			if (QuestFlags.Unlocked(QuestFlag.FOUND_CLUE_MAGNIFIED_BOOK))
			{
				clues_found++;
			}

			if (QuestFlags.Unlocked(QuestFlag.FOUND_CLUE_MECHANICAL_BIRD))
			{
				clues_found++;
			}
		}
		else if (mystery == QuestFlag.FOUND_MYSTERY_GARGOYLE)
		{
			if (QuestFlags.Unlocked(QuestFlag.FOUND_CLUE_CEILING_MOTIF))
			{
				clues_found++;
			}

			if (QuestFlags.Unlocked(QuestFlag.FOUND_CLUE_BLOCKING_GEARS))
			{
				clues_found++;
			}

			if (QuestFlags.Unlocked(QuestFlag.FOUND_CLUE_GARGOYLE_BOX))
			{
				clues_found++;
			}

			if (QuestFlags.Unlocked(QuestFlag.FOUND_CLUE_BROKEN_ARM))
			{
				clues_found++;
			}
		}
		else if (mystery == QuestFlag.FOUND_MYSTERY_TOP_OF_TOWER)
		{
			if (QuestFlags.Unlocked(QuestFlag.FOUND_CLUE_LIGHTNING_ROD))
			{
				clues_found++;
			}

			if (QuestFlags.Unlocked(QuestFlag.FOUND_CLUE_BREAKERS))
			{
				clues_found++;
			}
		}
		else if (mystery == QuestFlag.FOUND_MYSTERY_SHIPS_WHEEL)
		{
			if (QuestFlags.Unlocked(QuestFlag.FOUND_CLUE_COMBO_1ST_HALF))
			{
				clues_found++;
			}

			if (QuestFlags.Unlocked(QuestFlag.FOUND_CLUE_COMBO_2ND_HALF))
			{
				clues_found++;
			}
		}
		else if (mystery == QuestFlag.FOUND_MYSTERY_WELL)
		{
			// The well has no clue flags of its own; its clues are solved puzzles, clamped to its
			// total of 6. With all seven puzzles solved, PuzzlesSolved returns 7 and this clamps
			// it to 6.
			clues_found = PuzzlesSolved();
			
			if (clues_found > 6)
			{
				clues_found = 6;
			}
		}
		return clues_found;
	}

	/// <summary>
	/// True for the four weather/time condition flags, with a ConditionPlayed event only on first
	/// unlock; any other flag returns false with no side effect.
	/// </summary>
	static bool CheckForConditionPlayed(QuestFlag flag)
	{
		bool was_already_found = Unlocked(flag);

		switch (flag)
		{
			case QuestFlag.PLAYED_CLEAR_DAY:
			case QuestFlag.PLAYED_CLEAR_NIGHT:
			case QuestFlag.PLAYED_RAINY_DAY:
			case QuestFlag.PLAYED_RAINY_NIGHT:
			{
				if (!was_already_found)
					Metrics.SendEvent("ConditionPlayed:" + flag.ToString());
				return true;
			}

			default:
			{
				return false;
			}
		}
	}

	/// <summary>
	/// True for the seventeen clue flags; the event is sent only on first unlock, but the HUD clue
	/// notice fires on every call with a clue flag.
	/// </summary>
	static bool CheckForClueFound(QuestFlag flag)
	{
		bool was_already_found = Unlocked(flag);

		switch (flag)
		{
			case QuestFlag.FOUND_CLUE_MUSICBOX:
			case QuestFlag.FOUND_CLUE_ORGAN:
			case QuestFlag.FOUND_CLUE_CIPHER_PLATE:
			case QuestFlag.FOUND_CLUE_CIPHER_HUB:
			case QuestFlag.FOUND_CLUE_WINDMILL_LEVERS:
			case QuestFlag.FOUND_CLUE_CEILING_MOTIF:
			case QuestFlag.FOUND_CLUE_BLOCKING_GEARS:
			case QuestFlag.FOUND_CLUE_GARGOYLE_BOX:
			case QuestFlag.FOUND_CLUE_BROKEN_ARM:
			case QuestFlag.FOUND_CLUE_BIRD_DRAWINGS:
			case QuestFlag.FOUND_CLUE_MAGNIFIED_BOOK:
			case QuestFlag.FOUND_CLUE_MECHANICAL_BIRD:
			case QuestFlag.FOUND_CLUE_LIGHTNING_ROD:
			case QuestFlag.FOUND_CLUE_BREAKERS:
			case QuestFlag.FOUND_CLUE_COMBO_1ST_HALF:
			case QuestFlag.FOUND_CLUE_COMBO_2ND_HALF:
			case QuestFlag.FOUND_CLUE_SHEET_MUSIC:
			{
				if (!was_already_found)
					Metrics.SendEvent("ClueFound:" + flag.ToString());

				HUDManager.Singleton.NotifyClueFound();

				return true;			
			}

			default:
			{
				return false;
			}
		}
	}

	/// <summary>
	/// True for the seven mystery flags; sends a first-unlock event only, with no HUD notice.
	/// </summary>
	static bool CheckForMysteryFound(QuestFlag flag)
	{
		bool was_already_found = Unlocked(flag);

		switch (flag)
		{
			case QuestFlag.FOUND_MYSTERY_ORGAN:
			case QuestFlag.FOUND_MYSTERY_WINDMILL:
			case QuestFlag.FOUND_MYSTERY_BIRD:
			case QuestFlag.FOUND_MYSTERY_GARGOYLE:
			case QuestFlag.FOUND_MYSTERY_TOP_OF_TOWER:
			case QuestFlag.FOUND_MYSTERY_SHIPS_WHEEL:
			case QuestFlag.FOUND_MYSTERY_WELL:
			{
				if (!was_already_found)
					Metrics.SendEvent("MysteryFound:" + flag.ToString());

				return true;
			}

			default:
			{
				return false;
			}
		}
	}

	/// <summary>
	/// Puzzle flags fall into two groups. Five send the event once and notify the HUD on every
	/// call, except the well, which never notifies. Tower and bird send both the event and the
	/// notice only on first unlock.
	/// </summary>
	static bool CheckForPuzzleSolved(QuestFlag flag)
	{
		bool was_already_found = Unlocked(flag);

		switch (flag)
		{
			case QuestFlag.PUZZLE_GARGOYLE_SOLVED:
			case QuestFlag.PUZZLE_ORGAN_SOLVED:
			case QuestFlag.PUZZLE_WINDMILL_SOLVED:
			case QuestFlag.PUZZLE_SHIPS_WHEEL_SOLVED:
			case QuestFlag.PUZZLE_WELL_SOLVED:
			{
				if (!was_already_found)
          Metrics.SendEvent("PuzzleSolved:" + flag.ToString());

				if (flag != QuestFlag.PUZZLE_WELL_SOLVED)
				  HUDManager.Singleton.NotifyPuzzleSolved();

				return true;
			}

			case QuestFlag.PUZZLE_TOP_OF_TOWER_SOLVED:
			case QuestFlag.PUZZLE_BIRD_SOLVED:
			{
				if (!was_already_found)
				{
					Metrics.SendEvent("PuzzleSolved:" + flag.ToString());

					HUDManager.Singleton.NotifyPuzzleSolved();
				}

				return true;
			}

			default:
			{
				return false;
			}
		}
	}
}
