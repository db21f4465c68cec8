/*
 * Checks three game rules without a running game: when ScoreManager.checkLevelUp reports a new
 * level, how GameObject.updatePosition moves an object along its direction and reflects it at its
 * limits, and how updateFrameCounter fires once as its count runs out. Each test builds its
 * objects directly and asserts on the return values and on the changed Position and Direction.
 */
using System;
using Microsoft.Xna.Framework;
using Xunit;

namespace Allegory.Tests
{
    public class RulesTests
    {
        [Fact]
        public void TheLevelRisesAtEachTwentiethTargetUntilTheLast()
        {
            // checkLevelUp takes a target count and the current level and is true only when the
            // count equals twenty times the next level: 20 at level 0, 40 at level 1, 180 at level
            // 8, but not 19, 21, or 20 at level 1.
            Assert.False(ScoreManager.checkLevelUp(19, 0));
            Assert.True(ScoreManager.checkLevelUp(20, 0));
            Assert.False(ScoreManager.checkLevelUp(21, 0));
            Assert.False(ScoreManager.checkLevelUp(20, 1));
            Assert.True(ScoreManager.checkLevelUp(40, 1));
            Assert.True(ScoreManager.checkLevelUp(180, 8));
            // Level 9 is the last: 200 would be twenty times level 10, yet the result is false, so
            // no rise follows level 9.
            Assert.False(ScoreManager.checkLevelUp(200, 9));
        }

        [Fact]
        public void AGameObjectMovesAlongItsAngleAndBouncesInsideItsLimits()
        {
            // Angle 0 heads up the screen; limits: left 0, right 100, up 10, down 100.
            GameObject item = new GameObject(new Vector2(50, 12), 0f, 0, 10, 10, 0, 100, 10, 100, Color.White, 0, 0);
            // One unit up from Y 12 reaches Y 11, still below the upper limit of 10, so no bounce
            // is reported.
            Assert.False(item.updatePosition(1, true));
            Assert.Equal(new Vector2(50, 11), item.Position);

            // Two more units would reach Y 9; the object is held at the limit Y 10, the call
            // returns true and the vertical direction flips to point down (+1).
            Assert.True(item.updatePosition(2, true));
            Assert.Equal(10, item.Position.Y);
            Assert.Equal(1, item.Direction.Y, 3);

            // Angle PiOver2 turns the heading to the right, so Direction.X starts near +1.
            item = new GameObject(new Vector2(85, 50), MathHelper.PiOver2, 0, 10, 10, 0, 100, 10, 100, Color.White, 0, 0);
            Assert.True(item.Direction.X > 0.99f);
            Assert.True(item.updatePosition(10, true));
            // From X 85 a step of 10 would reach 95, but the object stops at X 90, ten short of
            // the right limit of 100, and its heading reverses.
            Assert.Equal(90, item.Position.X);
            Assert.True(item.Direction.X < -0.99f);

            item.Position = new Vector2(2, 95);
            item.Direction = Vector2.Normalize(new Vector2(-1, 1));
            // Direction is set by hand here, and setAngle is called so the stored angle matches it
            // before the next move.
            item.setAngle();
            // Five units down-left from (2, 95) crosses the left limit and passes Y 90, so both
            // axes are held, at (0, 90), and both direction components reverse.
            Assert.True(item.updatePosition(5, true));
            Assert.Equal(new Vector2(0, 90), item.Position);
            Assert.True(item.Direction.X > 0 && item.Direction.Y < 0);
        }

        [Fact]
        public void TheFrameCounterFiresOnceWhenItRunsOut()
        {
            // This object gets 2 as its third constructor argument where the others get 0; with it
            // the calls return false, then true, then false, so the counter fires once rather than
            // on every later call.
            GameObject item = new GameObject(Vector2.Zero, 0f, 2, 10, 10, 0, 100, 0, 100, Color.White, 0, 0);
            Assert.False(item.updateFrameCounter());
            Assert.True(item.updateFrameCounter());
            Assert.False(item.updateFrameCounter());
        }
    }
}
