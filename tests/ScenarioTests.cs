/*
 * Checks that ChooseScenario picks only among scenarios with a nonzero chance, by setting the
 * manager's private chance fields through reflection (A 0, C 0.25, E 0.75) and drawing 200 times.
 * CurrentScenario is cleared before each call, so every call makes a fresh pick.
 */
using MazeGame.Managers;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Tests
{
    public class ScenarioTests : GameTest
    {
        [Fact]
        public void ANewUserIsGivenOnlyAScenarioThatHasAChance()
        {
            WorldLevelDefinitionManager manager = new GameObject("Levels").AddComponent<WorldLevelDefinitionManager>();
            Inspector.Set(manager, "_chanceToGetScenarioAInPercentage", 0d);
            Inspector.Set(manager, "_chanceToGetScenarioCInPercentage", 0.25d);
            Inspector.Set(manager, "_chanceToGetScenarioEInPercentage", 0.75d);

            int[] picks = new int[2];
            for (int i = 0; i < 200; i++)
            {
                UserDataManager.CurrentScenario = string.Empty;
                manager.ChooseScenario();
                Assert.Contains(UserDataManager.CurrentScenario, new[] { "scenarioC", "scenarioE" });
                picks[UserDataManager.CurrentScenario == "scenarioC" ? 0 : 1]++;
            }
            // At 0.25, about 50 of the 200 picks should be C; the range 25 to 75 leaves room for
            // chance.
            Assert.InRange(picks[0], 25, 75);
        }
    }
}
