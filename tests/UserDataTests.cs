/*
 * Checks that lists stored by UserDataManager in PlayerPrefs read back unchanged. An unset list
 * returns null, and an int list and a string list with dashes and semicolons keep their order and
 * content.
 */
using System.Collections.Generic;
using MazeGame.Managers;
using Xunit;

namespace Tests
{
    public class UserDataTests : GameTest
    {
        [Fact]
        public void ListsKeptInPlayerPrefsComeBackAsStored()
        {
            Assert.Null(UserDataManager.SkippedLevels);

            UserDataManager.SkippedLevels = new List<int> { 3, 12 };
            UserDataManager.SolutionsBoughtForLevels = new List<string> { "1-4", "bonus;2" };

            Assert.Equal(new List<int> { 3, 12 }, UserDataManager.SkippedLevels);
            Assert.Equal(new List<string> { "1-4", "bonus;2" }, UserDataManager.SolutionsBoughtForLevels);
        }
    }
}
