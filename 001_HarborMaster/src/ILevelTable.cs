/// <summary>
/// Maps XP to levels and back, and reports the level and XP limits.
/// </summary>
public interface ILevelTable
{
	int GetLevelByXP(int _xp);
	int GetMaxPlayableLevel();
	int GetNumDefinedLevels();
	int GetMaxXP();

	int GetXPRequiredForLevel(int _level);
}
