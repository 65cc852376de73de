namespace HarborMaster
{
	/// <summary>
	/// Node contact that carries an achievement condition.
	/// </summary>
	[ContactFactory("Achievement Condition Contact")]
	public class CAchievementConditionContact : CGenericNodeContactValue<CAchievementCondition>
	{
	}
}
