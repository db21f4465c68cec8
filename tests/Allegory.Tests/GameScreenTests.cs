/*
 * Checks a ScreenManager's transition cycle on two bare screens, fed fixed frames by hand with no
 * game loop: the top screen fades on while the one below is hidden, then it fades off and is
 * removed, and the screen below comes back active.
 */
using System;
using Microsoft.Xna.Framework;
using Xunit;

namespace Allegory.Tests
{
    public class GameScreenTests
    {
        class Screen : GameScreen
        {
        }

        [Fact]
        public void AScreenTransitionsOnOffAndIsRemoved()
        {
            using (Game game = new Game())
            {
                ScreenManager manager = new ScreenManager(game);
                Screen below = new Screen();
                Screen screen = new Screen();
                // Every Update advances 0.1 s. The asserts rely on six updates (0.6 s) being
                // enough for a full fade on and for a full fade off.
                GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.1));
                manager.AddScreen(below, null);
                manager.AddScreen(screen, null);

                manager.Update(frame);
                Assert.Equal(ScreenState.TransitionOn, screen.ScreenState);
                for (int i = 0; i < 5; i++)
                    manager.Update(frame);
                Assert.Equal(ScreenState.Active, screen.ScreenState);
                Assert.Equal(255, screen.TransitionAlpha);
                Assert.Equal(ScreenState.Hidden, below.ScreenState);

                screen.ExitScreen();
                manager.Update(frame);
                Assert.Equal(ScreenState.TransitionOff, screen.ScreenState);
                // One update into the fade off, the alpha must sit strictly between fully clear
                // and fully opaque.
                Assert.InRange(screen.TransitionAlpha, 1, 254);
                Assert.Equal(ScreenState.TransitionOn, below.ScreenState);
                for (int i = 0; i < 5; i++)
                    manager.Update(frame);
                Assert.Equal(new GameScreen[] { below }, manager.GetScreens());
                Assert.Equal(ScreenState.Active, below.ScreenState);
            }
        }
    }
}
