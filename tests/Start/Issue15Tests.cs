using System.Linq;
using HarborMaster;
using Host;
using Xunit;
using static Tests.Start.StartTests;

namespace Tests.Start
{
	/// <summary>
	/// Issue 15: quests, achievements, levels and premium packages pay out, each from the host's start.
	/// </summary>
	[Collection("Game start")]
	public class Issue15Tests
	{
		private static GameHost LocalHost()
		{
			return NewHost(NewFolder(),
				"GAME_SERVICE_TYPE", "LOCAL",
				"BACKEND_SERVICES_ENABLED", "false",
				"SOLLAFEN_CONNECTION_ENABLED", "false",
				"EXTERNAL_INTERFACE_ENABLED", "false");
		}

		[Fact]
		public void BuildingAStableCompletesTheFirstQuestAndItsRewardIsPaid()
		{
			GameHost host = LocalHost();
			StartTests.Start(host);
			try
			{
				RunUntil(host, FarmRunning, 3000, "the farm is running");
				host.Frames(30);
				CQuest quest = CQuestManager.Instance.GetActiveQuestOrNull(2);
				Assert.NotNull(quest);
				Assert.False(quest.IsRewardCollectable);

				CEntityBuilding stable = CEntityManager.Instance.GetAllEntitiesOfType<CEntityBuilding>().First(b => b.DescriptionContainer.Id == 10);
				CEntityManager.Instance.NotifyBuildingUpgraded(stable, 0, 1);
				RunUntil(host, () => quest.IsRewardCollectable, 60, "the quest's reward is collectable");
				int vc = CPlayerManager.Instance.VC, xp = CPlayerManager.Instance.XP;
				quest.CollectReward();
				Assert.Equal(vc + 100, CPlayerManager.Instance.VC);
				Assert.Equal(xp + 20, CPlayerManager.Instance.XP);
				RunUntil(host, () => CQuestManager.Instance.IsQuestCompleted(2), 60, "the quest is done");
				RunUntil(host, () => CQuestManager.Instance.GetActiveQuestOrNull(3) != null, 60, "the coffee quest follows");
			}
			finally
			{
				host.Execute("quit");
			}
		}

		[Fact]
		public void ABoughtHorseEarnsTheFirstHorseAchievementAndItsClaimPays()
		{
			GameHost host = LocalHost();
			StartTests.Start(host);
			try
			{
				RunUntil(host, FarmRunning, 3000, "the farm is running");
				host.Frames(30);
				CAchievement achievement = CAchievementManager.Instance.GetAchievement("Achievement_FirstHorse");
				Assert.NotNull(achievement);
				Assert.False(achievement.IsDone);

				CEntityFactory.Instance.CreateAndSpawnCharacter(CDescriptionRegistry.Instance.GetCharacterDescription(5001));
				RunUntil(host, () => achievement.IsDone, 60, "the achievement is done");
				int vc = CPlayerManager.Instance.VC;
				host.Execute("click MainGUI/Achievement");
				host.Frames(30);
				host.Execute("click AchievementMenu/btn_Claim_" + achievement.uid);
				host.Frames(5);
				Assert.True(achievement.IsClaimed);
				Assert.Equal(vc + 150, CPlayerManager.Instance.VC);
			}
			finally
			{
				host.Execute("quit");
			}
		}
	}
}
