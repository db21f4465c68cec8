using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static Allegory.Tests.GameRun;

namespace Allegory.Tests
{
    public class GameplayTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder. Tests that
        /// call Play twice share the folder between both runs.
        /// </summary>
        readonly string storage = GameRun.NewStorage();

        static GameObject[] Enemies(GameplayScreen screen, Func<GameObject, bool> which)
        {
            // Only alive enemies reach the filter. The tests call an enemy settled when it is not
            // Removed and its FrameCounter is zero.
            return Field<GameObject[]>(screen, "enemies").Where(e => e.Alive && which(e)).ToArray();
        }

        static IEnumerable<int> UntilSettledEnemy(GameplayScreen screen)
        {
            // Yields one frame at a time until at least one settled enemy exists.
            while (Enemies(screen, e => !e.Removed && e.FrameCounter == 0).Length == 0)
                yield return 0;
        }

        /// <summary>
        /// Puts a settled enemy on the follower, with the shield out of its way.
        /// </summary>
        static IEnumerable<int> EnemyOnTheFollower(GameplayScreen screen)
        {
            foreach (int frames in UntilSettledEnemy(screen)) yield return frames;
            GameObject follower = Field<GameObject>(screen, "follower");
            Rectangle playfield = Field<Rectangle>(screen, "playfieldArea");
            // The shield goes to the playfield corner diagonally opposite the follower, so it
            // cannot touch the enemy placed next. For example, a follower left of and above the
            // centre puts the shield at Right, Bottom.
            Field<GameObject>(screen, "shield").Position = new Vector2(
                follower.Position.X < playfield.Center.X ? playfield.Right : playfield.Left,
                follower.Position.Y < playfield.Center.Y ? playfield.Bottom : playfield.Top);
            Enemies(screen, e => !e.Removed && e.FrameCounter == 0)[0].Position = follower.Position;
            // One frame lets the gameplay screen see the enemy overlapping the follower.
            yield return 1;
        }

        [Fact]
        public void AGameRunsFromTargetToTargetUntilAnEnemyReachesTheFollower()
        {
            // Play is true only when the script reached its end, not when the game exited before
            // it.
            Assert.True(GameRun.Play(storage, game => Game(game)));
        }

        IEnumerable<int> Game(Allegory game)
        {
            foreach (int frames in GameRun.StartGame(game)) yield return frames;
            GameplayScreen screen = Assert.IsType<GameplayScreen>(GameRun.Top(game));
            GameObject follower = Field<GameObject>(screen, "follower");
            GameObject shield = Field<GameObject>(screen, "shield");

            // Enemies fade in at the playfield's edges, then chase the follower.
            while (Enemies(screen, e => true).Length == 0)
                yield return 0;
            // New enemies must appear two pixels inside one of the four edges. With a leftEdge of
            // 10, for example, an enemy on that side has a rectangle Left of 12.
            int left = Field<int>(screen, "leftEdge"), right = Field<int>(screen, "rightEdge");
            int up = Field<int>(screen, "upEdge"), down = Field<int>(screen, "downEdge");
            foreach (GameObject enemy in Enemies(screen, e => true))
            {
                Rectangle r = enemy.getRectangle();
                Assert.True(r.Left == left + 2 || r.Top == up + 2 || r.Right == right - 2 || r.Bottom == down - 2);
            }
            foreach (int frames in UntilSettledEnemy(screen)) yield return frames;
            // An extra frame lets the settled enemies aim before the check. A dot product above
            // 0.95 means each one heads within about 18 degrees of the line to the follower.
            yield return 1;
            foreach (GameObject enemy in Enemies(screen, e => !e.Removed && e.FrameCounter == 0))
                Assert.True(Vector2.Dot(enemy.Direction, Vector2.Normalize(follower.Position - enemy.Position)) > 0.95f);

            // The shield moves with the d-pad and with the left stick.
            Vector2 start = shield.Position;
            // Ten frames of held d-pad right must carry the shield more than 20 pixels to the
            // right.
            VirtualController.Hold(Buttons.DPadRight, true);
            yield return 10;
            VirtualController.Hold(Buttons.DPadRight, false);
            Assert.True(shield.Position.X > start.X + 20);
            start = shield.Position;
            // A left stick pushed up (Y of 1) must move the shield up the screen, where Y
            // decreases.
            VirtualController.HoldSticks(new Vector2(0, 1), Vector2.Zero);
            yield return 10;
            VirtualController.HoldSticks(Vector2.Zero, Vector2.Zero);
            Assert.True(shield.Position.Y < start.Y - 20);

            // The follower travels to its target, which scores with a floating score.
            GameObject target = Field<GameObject>(screen, "target");
            // Within five frames the follower must either have closed on the target or already
            // have reached it. The test then waits for the target counter to change.
            int reached = Field<int>(screen, "targetCounter");
            float distance = Vector2.Distance(follower.Position, target.Position);
            yield return 5;
            Assert.True(Vector2.Distance(follower.Position, target.Position) < distance || Field<int>(screen, "targetCounter") > reached);
            while (Field<int>(screen, "targetCounter") == reached)
                yield return 0;
            // Reaching a target replaces the target with a new object, adds at least the first
            // level's target points, and shows a fading "500" score string.
            Assert.NotSame(target, Field<GameObject>(screen, "target"));
            Assert.True(ScoreManager.score >= ScoreManager.pointsPerTarget[0]);
            Assert.Contains(Field<MovingAlphaString[]>(screen, "scoreStringArray"), s => s.Message == "500" && s.AlphaCounter > 0);

            // An enemy the shield hits is knocked away and scores.
            foreach (int frames in UntilSettledEnemy(screen)) yield return frames;
            // The enemies standing before the hit are recorded, because the hit may knock others
            // away too.
            GameObject hit = Enemies(screen, e => !e.Removed && e.FrameCounter == 0)[0];
            GameObject[] standing = Enemies(screen, e => !e.Removed);
            int score = ScoreManager.score, targets = Field<int>(screen, "targetCounter");
            hit.Position = shield.Position;
            yield return 1;
            Assert.True(hit.Removed);
            int knocked = standing.Count(e => e.Removed);
            // The expected score adds enemyPoints[0] for each standing enemy now removed, plus the
            // target points for any target reached in the same frame. For example, two knocked and
            // no target gives score + 2 × enemyPoints[0].
            Assert.Equal(score + knocked * ScoreManager.enemyPoints[0] + (Field<int>(screen, "targetCounter") - targets) * ScoreManager.pointsPerTarget[0],
                ScoreManager.score);

            // An enemy reaching the follower ends the game.
            foreach (int frames in EnemyOnTheFollower(screen)) yield return frames;
            // A single frame with an enemy on the follower is enough to set game over.
            Assert.True(Field<bool>(screen, "gameOver"));
            Assert.Equal("Game Over", Field<string>(screen, "gameOverMessage"));
            // Thirty more frames let the game-over display run before the script ends and the game
            // exits.
            yield return 30;
        }

        [Fact]
        public void SlowdownsComeEveryThirteenthTargetAndSlowTheEnemiesWhenSpent()
        {
            Assert.True(GameRun.Play(storage, game => Slowdowns(game)));
        }

        IEnumerable<int> Slowdowns(Allegory game)
        {
            foreach (int frames in GameRun.StartGame(game)) yield return frames;
            GameplayScreen screen = (GameplayScreen)GameRun.Top(game);
            // Targets are scored by calling addTargetScore directly, without playing. Twelve give
            // no slowdown, and the thirteenth gives one and updates its label.
            while (Field<int>(screen, "targetCounter") < 12)
                screen.addTargetScore();
            Assert.Equal(0, Field<int>(screen, "slowDowns"));
            screen.addTargetScore();
            Assert.Equal(1, Field<int>(screen, "slowDowns"));
            Assert.Equal("slowdowns 1", Field<string>(screen, "slowDownString"));

            foreach (int frames in UntilSettledEnemy(screen)) yield return frames;
            // Pressing A spends the slowdown. The press itself takes frames, so the remaining
            // counter is checked against a range rather than one value.
            foreach (int frames in Press(Buttons.A)) yield return frames;
            Assert.Equal(0, Field<int>(screen, "slowDowns"));
            int slowDown = Field<int>(screen, "slowDownFrameCounter");
            Assert.InRange(slowDown, 100, 119);
            GameObject enemy = Enemies(screen, e => !e.Removed && e.FrameCounter == 0)[0];
            Vector2 before = enemy.Position;
            // Yielding 0 resumes the script on the next update, so exactly one gameplay frame
            // moves the enemy between the two positions.
            yield return 0;
            // Level 0 in Beginner: 1.1 - 0.2, less the slowdown's 0.8.
            Assert.Equal(0.1f, Vector2.Distance(before, enemy.Position), 2);

            // None left: the press changes nothing.
            foreach (int frames in Press(Buttons.LeftShoulder)) yield return frames;
            Assert.Equal(0, Field<int>(screen, "slowDowns"));
            Assert.True(Field<int>(screen, "slowDownFrameCounter") < slowDown);
        }

        [Fact]
        public void EveryTwentyTargetsRaiseTheLevelAndTheTrialEndsWithTheSecond()
        {
            // Trial mode is turned off so that forty targets can pass the second level-up. It is
            // restored in a finally block because Guide's setting is static and is used by later
            // runs.
            Guide.IsTrialMode = false;
            try
            {
                Assert.True(GameRun.Play(storage, game => Levels(game)));
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
            // The second run uses the default trial mode on the same storage folder.
            Assert.True(GameRun.Play(storage, game => TrialEnd(game)));
        }

        IEnumerable<int> Levels(Allegory game)
        {
            foreach (int frames in GameRun.StartGame(game)) yield return frames;
            GameplayScreen screen = (GameplayScreen)GameRun.Top(game);
            foreach (int frames in UntilSettledEnemy(screen)) yield return frames;
            // After nineteen targets the level is still 0, and the twentieth raises it to 1. The
            // label is one-based ("Level 2"), the target background colour moves to bgColors[1],
            // the level-up fade starts at 185, and all enemies are cleared.
            while (Field<int>(screen, "targetCounter") < 19)
                screen.addTargetScore();
            Assert.Equal(0, Field<int>(screen, "level"));
            screen.addTargetScore();
            Assert.Equal(1, Field<int>(screen, "level"));
            Assert.Equal("Level 2", Field<string>(screen, "levelString"));
            Assert.Equal(ImageManager.bgColors[1], Field<Color>(screen, "targetBGColor"));
            Assert.Equal(185, Field<byte>(screen, "levelUpAlphaCounter"));
            Assert.Empty(Enemies(screen, e => !e.Removed));
            yield return 10;
            // Forty targets outside trial mode reach level 2 without ending the game.
            while (Field<int>(screen, "targetCounter") < 40)
                screen.addTargetScore();
            Assert.Equal(2, Field<int>(screen, "level"));
            Assert.False(Field<bool>(screen, "gameOver"));
            yield return 10;
        }

        IEnumerable<int> TrialEnd(Allegory game)
        {
            foreach (int frames in GameRun.StartGame(game)) yield return frames;
            GameplayScreen screen = (GameplayScreen)GameRun.Top(game);
            // In trial mode, forty targets leave the level at 1 and end the game with the trial
            // message instead.
            while (Field<int>(screen, "targetCounter") < 40)
                screen.addTargetScore();
            Assert.Equal(1, Field<int>(screen, "level"));
            Assert.True(Field<bool>(screen, "gameOver"));
            Assert.Equal("trial mode over!", Field<string>(screen, "gameOverMessage"));
            yield return 10;
        }

        [Fact]
        public void ANewHighScoreTakesTheNameAndTheTitleShowsItsPage()
        {
            // Two lines are queued on standard input: a name containing '!' and then "Alice". The
            // test expects the first to be refused and the second stored.
            Console.SetIn(new StringReader("Al!ce\nAlice\n"));
            Assert.True(GameRun.Play(storage, game => NewHighScore(game)));
            // A second game on the same folder must still have "Alice" in the table once the title
            // is up.
            Assert.True(GameRun.Play(storage, game => HighScoreLoaded(game)));
        }

        IEnumerable<int> NewHighScore(Allegory game)
        {
            foreach (int frames in GameRun.StartGame(game)) yield return frames;
            GameplayScreen screen = (GameplayScreen)GameRun.Top(game);
            while (Field<int>(screen, "targetCounter") < 40)
                screen.addTargetScore();
            int score = ScoreManager.score;
            // The game-over counter is waited out before A is pressed to continue.
            while (Field<byte>(screen, "gameOverCounter") > 0)
                yield return 0;
            foreach (int frames in Press(Buttons.A)) yield return frames;

            // The refused name is told, then asked for again.
            while (!(GameRun.Top(game) is NoticeScreen))
                yield return 0;
            Assert.Equal(new[] { "Sorry, only letters, numbers and spaces are allowed." }, Field<string[]>(GameRun.Top(game), "message"));
            foreach (int frames in GameRun.Settle(game)) yield return frames;
            foreach (int frames in Press(Buttons.A)) yield return frames;
            // The script waits until the screens below have left and only one remains.
            while (GameRun.Screens(game).Length > 1)
                yield return 0;
            foreach (int frames in GameRun.Settle(game)) yield return frames;

            TitleScreen title = Assert.IsType<TitleScreen>(GameRun.Top(game));
            // The title opens on the first high-score page. The new score sits at index 4 of game
            // mode 0's table, and only the title music is left, since the game-over cue field is
            // null.
            Assert.Equal(0, title.hiScoresPage);
            Assert.Equal(4, ScoreManager.newHiScorePosition);
            Assert.Equal(0, ScoreManager.newHiScoreGameMode);
            Assert.Equal(score, StorageManager.highScoreData.Score[4]);
            Assert.Equal("Alice", StorageManager.highScoreData.PlayerName[4]);
            Assert.True(Music("titleCue").IsPlaying);
            Assert.Null(Music("gameOverCue"));
            yield return 10;
        }

        IEnumerable<int> HighScoreLoaded(Allegory game)
        {
            foreach (int frames in GameRun.UntilTitle(game)) yield return frames;
            Assert.Equal("Alice", StorageManager.highScoreData.PlayerName[4]);
        }

        [Fact]
        public void AScoreBelowTheTableGoesStraightBackToTheTitle()
        {
            Assert.True(GameRun.Play(storage, game => LowScore(game)));
        }

        IEnumerable<int> LowScore(Allegory game)
        {
            foreach (int frames in GameRun.StartGame(game)) yield return frames;
            GameplayScreen screen = (GameplayScreen)GameRun.Top(game);
            // An enemy on the follower right after the start gives a score too low for the table.
            foreach (int frames in EnemyOnTheFollower(screen)) yield return frames;
            while (Field<byte>(screen, "gameOverCounter") > 0)
                yield return 0;
            foreach (int frames in Press(Buttons.A)) yield return frames;
            Assert.False(Guide.IsVisible);
            // No name prompt is shown, and a scoreIndex of -1 marks that no table entry was taken.
            Assert.Equal(-1, StorageManager.scoreIndex);
            foreach (int frames in GameRun.Settle(game)) yield return frames;
            Assert.IsType<TitleScreen>(Assert.Single(GameRun.Screens(game)));
            Assert.True(Music("titleCue").IsPlaying);
        }

        [Fact]
        public void PauseOpensTheOptionsOverTheStillGame()
        {
            Assert.True(GameRun.Play(storage, game => Pause(game)));
        }

        IEnumerable<int> Pause(Allegory game)
        {
            foreach (int frames in GameRun.StartGame(game)) yield return frames;
            GameplayScreen screen = (GameplayScreen)GameRun.Top(game);
            GameObject follower = Field<GameObject>(screen, "follower");
            // Start pauses the game by opening the options menu over it.
            foreach (int frames in Press(Buttons.Start)) yield return frames;
            foreach (int frames in GameRun.Settle(game)) yield return frames;
            OptionsMenuScreen options = Assert.IsType<OptionsMenuScreen>(GameRun.Top(game));
            Assert.Equal(new[] { "Music Volume: 8", "FX Volume: 8", "Vibration Intensity: 5", "Shield Speed: Medium",
                "Shield Friction: Medium", "Background FX: 5", "How to Play", "Back", "Quit" }, Entries(options));
            // While the options are up, ten frames pass and the follower must not move.
            Vector2 still = follower.Position;
            yield return 10;
            Assert.Equal(still, follower.Position);

            for (int i = 0; i < 3; i++)
                foreach (int frames in Press(Buttons.DPadDown)) yield return frames;
            foreach (int frames in Press(Buttons.A)) yield return frames;
            foreach (int frames in Press(Buttons.A)) yield return frames;
            // Entries are indexed from zero, so entry 3 is the shield speed row that the three
            // downs reach.
            Assert.Equal("Shield Speed: High", Entries(options)[3]);
            for (int i = 0; i < 3; i++)
                foreach (int frames in Press(Buttons.X)) yield return frames;
            // The stored shield speed of 0 is the setting the menu shows as "Low".
            Assert.Equal(0, StorageManager.settings.shieldSpeed);
            Assert.Equal("Shield Speed: Low", Entries(options)[3]);
            foreach (int frames in Press(Buttons.DPadDown)) yield return frames;
            foreach (int frames in Press(Buttons.A)) yield return frames;
            Assert.Equal("Shield Friction: High", Entries(options)[4]);
            foreach (int frames in Press(Buttons.DPadDown)) yield return frames;
            foreach (int frames in Press(Buttons.X)) yield return frames;
            // X on Background FX lowers it from 5 to 4.
            Assert.Equal(4, StorageManager.settings.bgEffect);

            foreach (int frames in Press(Buttons.DPadDown)) yield return frames;
            foreach (int frames in Press(Buttons.A)) yield return frames;
            foreach (int frames in GameRun.Settle(game)) yield return frames;
            Assert.IsType<InstructionScreen>(GameRun.Top(game));
            foreach (int frames in Press(Buttons.B)) yield return frames;
            foreach (int frames in GameRun.Settle(game)) yield return frames;
            // Backing out of the instructions returns to the same options screen instance.
            Assert.Same(options, GameRun.Top(game));

            // Back returns to the game, which moves on.
            foreach (int frames in Press(Buttons.DPadDown)) yield return frames;
            foreach (int frames in Press(Buttons.A)) yield return frames;
            foreach (int frames in GameRun.Settle(game)) yield return frames;
            Assert.Same(screen, GameRun.Top(game));
            // Once the options close, the game resumes and the follower moves again.
            Assert.NotEqual(still, follower.Position);

            // Quit, once confirmed, goes back to the title.
            foreach (int frames in Press(Buttons.Back)) yield return frames;
            foreach (int frames in GameRun.Settle(game)) yield return frames;
            foreach (int frames in Press(Buttons.DPadUp)) yield return frames;
            foreach (int frames in Press(Buttons.A)) yield return frames;
            foreach (int frames in GameRun.Settle(game)) yield return frames;
            Assert.Equal("Return to title screen ?", Field<string>(GameRun.Top(game), "message"));
            foreach (int frames in Press(Buttons.A)) yield return frames;
            foreach (int frames in GameRun.Settle(game)) yield return frames;
            Assert.IsType<TitleScreen>(Assert.Single(GameRun.Screens(game)));
            Assert.True(Music("titleCue").IsPlaying);
        }

        [Fact]
        public void ShieldSpeedAndFrictionChangeHowFarTheShieldMoves()
        {
            Assert.True(GameRun.Play(storage, game => Shield(game)));
        }

        IEnumerable<int> Shield(Allegory game)
        {
            foreach (int frames in GameRun.StartGame(game)) yield return frames;
            GameplayScreen screen = (GameplayScreen)GameRun.Top(game);
            GameObject shield = Field<GameObject>(screen, "shield");
            // This gamepad state holds only d-pad right. The GamePadDPad arguments run up, down,
            // left, right.
            GamePadState right = new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(),
                new GamePadDPad(ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Pressed));
            // Each call resets the shield to the left edge with zero velocity, sets both settings,
            // and calls the private moveShield ten times directly with no frames between. It
            // returns how far the shield went.
            Func<int, int, float> travel = (speed, friction) =>
            {
                StorageManager.settings.shieldSpeed = speed;
                StorageManager.settings.shieldFriction = friction;
                shield.Position = new Vector2(Field<int>(screen, "leftEdge"), 300);
                GameRun.SetField(screen, "shieldVelocity", Vector2.Zero);
                for (int i = 0; i < 10; i++)
                    typeof(GameplayScreen).GetMethod("moveShield", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(screen, new object[] { right });
                return shield.Position.X - Field<int>(screen, "leftEdge");
            };
            // A higher speed setting must travel further. A higher friction setting must travel
            // less.
            Assert.True(travel(0, 0) < travel(1, 0));
            Assert.True(travel(1, 0) < travel(2, 0));
            Assert.True(travel(0, 2) < travel(0, 1));
            Assert.True(travel(0, 1) < travel(0, 0));
            // One frame lets the script end inside the running game.
            yield return 1;
        }

        [Fact]
        public void ALostStorageDeviceIsToldOnceAndNothingMoreIsWritten()
        {
            Assert.True(GameRun.Play(storage, game => StorageLost(game)));
        }

        IEnumerable<int> StorageLost(Allegory game)
        {
            foreach (int frames in GameRun.UntilTitle(game)) yield return frames;
            // Deleting the folder while the title is up must bring a device-disconnected notice.
            Directory.Delete(storage, true);
            foreach (int frames in GameRun.Settle(game)) yield return frames;
            NoticeScreen notice = Assert.IsType<NoticeScreen>(GameRun.Top(game));
            Assert.Equal("The selected device has been disconnected.", Field<string[]>(notice, "message")[0]);
            foreach (int frames in Press(Buttons.A)) yield return frames;
            foreach (int frames in GameRun.Settle(game)) yield return frames;
            // After the notice is dismissed and ten more frames pass, only the title remains.
            yield return 10;
            Assert.IsType<TitleScreen>(Assert.Single(GameRun.Screens(game)));

            // Saving settings afterwards must not create the folder again.
            StorageManager.SaveSettings();
            Assert.False(Directory.Exists(storage));
        }

        [Fact]
        public void EveryLevelsBeatAndEnemySoundsPlayFromTheBanks()
        {
            Assert.True(GameRun.Play(storage, game => Sounds(game)));
        }

        IEnumerable<int> Sounds(Allegory game)
        {
            foreach (int frames in GameRun.StartGame(game)) yield return frames;
            GameplayScreen screen = (GameplayScreen)GameRun.Top(game);
            int[] levelFrames = Field<int[]>(screen, "levelFrames");
            for (int level = 0; level < levelFrames.Length; level++)
            {
                // For every level, each frame of that level's cycle is set with playRemoved on,
                // and updateAudio is called. Then that level's new-enemy sound is played.
                for (int frame = 0; frame < levelFrames[level]; frame++)
                {
                    GameRun.SetField(screen, "frameCounter", frame);
                    GameRun.SetField(screen, "playRemoved", true);
                    screen.updateAudio(level);
                }
                screen.newEnemyAudio(level);
                // Five frames pass for each level so that the cues can start before the next
                // level.
                yield return 5;
            }
        }
    }
}
