/*
 * Checks that Play leaves the main menu for the season selection and that the level system ends in
 * the INACTION state.
 */
using Xunit;

public class SmokeTests
{
    [Fact]
    public void PlayLoadsTheSeasonSelection()
    {
        using (World world = new World())
        {
            world.Wait(2);
            world.Click("but_play");
            world.Wait(2);
            Assert.Equal("select_season", UnityEngine.Application.loadedLevelName);
            Assert.Equal(LevelSystem.State.INACTION, LevelSystem.getInstance().getState());
        }
    }
}
