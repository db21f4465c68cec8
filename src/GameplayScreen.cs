/*
 * Runs one round of the game: each frame, Update advances the timers, spins the follower and moves
 * it toward the current target, spawns enemies in pairs on a beat, and steers live enemies at the
 * follower. HandleInput drives a shield that knocks enemies away, and it spends slowdowns. A
 * shared frameCounter cycles through levelFrames[level] frames. It times the enemy spawns, the
 * drum and instrument cues in updateAudio, the follower spin, and the pulsing of the targets and
 * connecting lines. Reaching a target scores, promotes the queued nextTarget and may raise the
 * level, which flings every live enemy away and cross-fades the background. An enemy touching the
 * follower ends the round, after which input runs the high-score save flow and finally exits the
 * screen; Draw only reads the state these methods leave behind.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Allegory
{
    /// <summary>
    /// This screen implements the actual game logic.
    /// </summary>
    class GameplayScreen : GameScreen
    {
        /// <summary>
        /// Size of the reusable pool of floating score popups; a popup only appears when some slot
        /// has faded to an AlphaCounter of 0.
        /// </summary>
        private const int SCORE_STRINGS = 30;
        /// <summary>
        /// Subtracted from the enemy speed while slowDownFrameCounter is positive; at level 0 in a
        /// mode whose modeSpeed is 0, the speed 1.1 drops to 0.3.
        /// </summary>
        private const float SLOW_DOWN = 0.8f;
        /// <summary>
        /// Length of one slowdown in frames, and also the start value of gameOverCounter, which
        /// Update lowers by two per frame, so the game-over fade-in lasts 60 frames.
        /// </summary>
        private const int SLOW_DOWN_FRAMES = 120;
        /// <summary>
        /// Start value of levelUpAlphaCounter; Update lowers it by two per frame, so the banner
        /// lasts about 93 frames, and the fade maths in Draw is built around this value.
        /// </summary>
        private const byte LEVEL_UP_ALPHA_FRAMES = 185;
        /// <summary>
        /// shaderCounter moves by this step each active frame between the bottom and top bounds, so
        /// one sweep takes (0.285 - 0.025) / 0.0004 = 650 frames.
        /// </summary>
        private const float SHADER_COUNTER_DELTA = 0.0004f;
        /// <summary>
        /// The direction flips only after shaderCounter has crossed a bound, so it can end up one
        /// step beyond either limit.
        /// </summary>
        private const float SHADER_COUNTER_BOTTOM = 0.025f;
        private const float SHADER_COUNTER_TOP = 0.285f;
        private const int INIT_LEVEL = 0;
        /// <summary>
        /// Base follower speed; Update adds modeSpeed for the chosen game mode, giving 2.0 in mode
        /// 0 and 2.4 in mode 2.
        /// </summary>
        private const float FOLLOWER_SPEED = 2.2f;
        /// <summary>
        /// Speed given to enemies flagged Removed, both when the shield knocks them and when a
        /// level-up clears the field.
        /// </summary>
        private const float REMOVED_ENEMY_SPEED = 6.5f;
        /// <summary>
        /// Starting value of a removed enemy's RemovedCounter; Draw divides the counter by this
        /// value for both alpha and scale, so the enemy shrinks and fades to nothing.
        /// </summary>
        private const int REMOVE_COUNTER = 22;
        /// <summary>
        /// Frames between two decrements of RemovedCounter; see updateEnemies for the full fade
        /// timing this produces.
        /// </summary>
        private const int REMOVE_COUNTER_FRAMES = 2;
        /// <summary>
        /// Fixed enemy pool size; addNewEnemy reuses the first slot that is not Alive and adds
        /// nothing when all 50 are alive.
        /// </summary>
        private const int ENEMIES = 50;
        /// <summary>
        /// Vertex count for the connecting lines: slots 0-7 are inset corners of target and
        /// nextTarget, and slots 8-15 are inset corners of oldTarget (or the playfield centre) and
        /// target.
        /// </summary>
        private const int points = 16;
        /// <summary>
        /// Targets reached this game; it feeds the slowdown reward and ScoreManager.checkLevelUp.
        /// </summary>
        private int targetCounter;
        /// <summary>
        /// Position inside the current beat cycle, kept between 0 and levelFrames[level] - 1; a
        /// level-up resets it to 0 so the new cycle starts on beat zero.
        /// </summary>
        private int frameCounter;
        /// <summary>
        /// Ramps from 0 to 255 across one cycle; frame 45 of a 90-frame cycle gives 127.
        /// </summary>
        private int pointFrameValue;
        private string levelString;
        private string levelUpString = "Level Up!";
        private string slowDownString;
        private string scoreString;
        /// <summary>
        /// Only measured, never drawn: its fixed seven-digit width anchors the right-aligned score
        /// so the label does not shift as digits change.
        /// </summary>
        private string scoreStringFormat = "Score 0000000";
        /// <summary>
        /// Message shown in a NoticeScreen when StorageManager reports the entered name as not
        /// allowed.
        /// </summary>
        private string[] formatMessage = new string[] { "Sorry, only letters, numbers and spaces are allowed." };
        /// <summary>
        /// Set by toGameOver; it stops the gameplay branch of Update and switches HandleInput to
        /// the save flow.
        /// </summary>
        private bool gameOver;
        /// <summary>
        /// True from toGameOver until the player confirms the game-over dialog with A.
        /// </summary>
        private bool gameOverWait;
        /// <summary>
        /// Counts down the game-over fade; Draw uses 255 minus it as the message alpha and shows
        /// the hint only at 0.
        /// </summary>
        private byte gameOverCounter;
        // gameover strings
        private string trialModeOverString="trial mode over!";
        /// <summary>
        /// Message for an enemy reaching the follower; the trial ending uses trialModeOverString
        /// instead.
        /// </summary>
        private string gameOverString = "Game Over";
        /// <summary>
        /// Text of the game-over dialog, set by toGameOver and measured by Draw to size the box.
        /// </summary>
        private string gameOverMessage;
        private string pressAString = "press A to continue";
        /// <summary>
        /// The blank run in the middle leaves room for the controller glyph that Draw prints over
        /// it.
        /// </summary>
        private string hintString = "press      to continue";
        // remove enemy audio
        private string cMajString = "cmaj";
        /// <summary>
        /// Set when the shield hits an enemy; updateAudio plays the level's removal sound at the
        /// next multiple of remLen[level] and clears the flag, so several hits in that window sound
        /// only once.
        /// </summary>
        private Boolean playRemoved;
        // shield data
        private Vector2 shieldVelocity;
        /// <summary>
        /// The thumbstick Y axis points up while screen Y grows downward, so stick input is
        /// multiplied by this to negate its Y.
        /// </summary>
        private Vector2 flipY = new Vector2(1, -1);
        /// <summary>
        /// Per-level base red for spawned enemies, indexed by level like the other nine- or
        /// ten-entry arrays here.
        /// </summary>
        private byte[] enemyRed = new byte[] { 0, 0, 0, 30, 120, 60, 0, 90, 170, 200 };
        /// <summary>
        /// Per-level base green for spawned enemies.
        /// </summary>
        private byte[] enemyGreen = new byte[] { 150, 90, 150, 150, 180, 120, 150, 110, 130, 200 };
        /// <summary>
        /// Per-level base blue for spawned enemies.
        /// </summary>
        private byte[] enemyBlue = new byte[] { 110, 120, 160, 160, 100, 100, 190, 160, 40, 120 };
        /// <summary>
        /// When a flag is set, addNewEnemy adds a random amount below 255 minus the base to that
        /// channel, so the sum stays within a byte.
        /// </summary>
        private bool[] randEnemyRed = new bool[] { false, false, false, false, false, false, false, false, false, false };
        /// <summary>
        /// Per-level flags enabling a random green offset.
        /// </summary>
        private bool[] randEnemyGreen = new bool[] { true, true, false, true, false, false, true, false, true, false };
        /// <summary>
        /// Per-level flags enabling a random blue offset.
        /// </summary>
        private bool[] randEnemyBlue = new bool[] { true, false, true, false, true, true, true, true, false, true };
        /// <summary>
        /// Frames of the intro, during which the follower assembles from four quarters and input is
        /// ignored.
        /// </summary>
        private int INTRO_FRAMES = 45;
        /// <summary>
        /// Length of the shield flash after it knocks an enemy.
        /// </summary>
        private int ENEMY_HIT_FRAMES = 30;
        /// <summary>
        /// Frames a target takes to grow in, and an old target to shrink out.
        /// </summary>
        private int TARGET_FRAMES = 25;
        /// <summary>
        /// Indexed by StorageManager.settings.gameMode and added to both follower and enemy speed,
        /// so the mode shifts the overall pace.
        /// </summary>
        private float[] modeSpeed = new float[] { -0.2f, 0, 0.2f, 0, 0.2f };
        /// <summary>
        /// Per-level spawn-in time: a new enemy fades and grows in over this many frames, and it
        /// neither moves nor collides until its FrameCounter reaches 0.
        /// </summary>
        private int[] newEnemyFrames = new int[] { 120, 115, 110, 105, 100, 95, 90, 85, 80, 78 };
        /// <summary>
        /// Per-level enemy chase speed, before modeSpeed and the slowdown are applied.
        /// </summary>
        private float[] enemySpeed = new float[] { 1.1f, 1.15f, 1.2f, 1.25f, 1.3f, 1.35f, 1.4f, 1.45f, 1.50f, 1.55f };
        /// <summary>
        /// Frames left in the active slowdown; while positive, enemies move slower and are drawn
        /// with a red tint.
        /// </summary>
        private int slowDownFrameCounter;
        /// <summary>
        /// Per-level beat cycle length; two enemies spawn at its start and two at its midpoint, so
        /// level 0 adds four enemies every 90 frames.
        /// </summary>
        private int[] levelFrames = new int[] { 90, 84, 80, 75, 70, 64, 60, 56, 50, 45 };
        /// <summary>
        /// Fades the new level's background in toward bgEffect / 10; Draw uses it only while the
        /// old background is still fading.
        /// </summary>
        private float levelAlpha;
        /// <summary>
        /// Alpha of the previous level's background during a cross-fade; while it is above 0, Draw
        /// draws both backgrounds.
        /// </summary>
        private float oldLevelAlpha;
        /// <summary>
        /// Frames left in the intro; 0 means play has started.
        /// </summary>
        private int introFrames;
        /// <summary>
        /// Frames left in the shield flash.
        /// </summary>
        private int enemyHitFrames;
        /// <summary>
        /// Oscillating value passed to the background shader; see drawBGBitmap for how it is
        /// scaled.
        /// </summary>
        private float shaderCounter;
        private bool shaderCounterDir;
        /// <summary>
        /// Remaining frames of motor rumble; updateVibration turns them into motor levels and
        /// counts them down.
        /// </summary>
        private int lowFreqVibrationFrames;
        private int highFreqVibrationFrames;
        // colors
        private Color bgColor;
        private Color targetBGColor;
        /// <summary>
        /// Level-up banner timer, also used to tint the level label.
        /// </summary>
        private byte levelUpAlphaCounter;
        /// <summary>
        /// Flash timer for the slowdown label after a slowdown is earned.
        /// </summary>
        private byte newSlowdownAlphaCounter;
        private Random random;
        /// <summary>
        /// Half sizes convert top-left positions into sprite centres and rotation origins.
        /// </summary>
        private int halfTargetWidth;
        private int halfTargetHeight;
        private int halfFollowerWidth;
        private int halfFollowerHeight;
        /// <summary>
        /// Fixed popup pool; see SCORE_STRINGS.
        /// </summary>
        private MovingAlphaString[] scoreStringArray;
        /// <summary>
        /// Zero-based index into every per-level array; it is shown to the player as level + 1.
        /// </summary>
        private int level;
        /// <summary>
        /// Spinning object that chases the target; enemies chase it, and contact with one ends the
        /// game.
        /// </summary>
        private GameObject follower;
        private GameObject target;
        /// <summary>
        /// Null until the first target is reached; afterwards it holds the previous target, whose
        /// FrameCounter drives its shrink-out and which anchors the fading lines.
        /// </summary>
        private GameObject oldTarget;
        /// <summary>
        /// Target queued one step ahead so the lines can preview it; newTarget promotes it and
        /// queues another.
        /// </summary>
        private GameObject nextTarget;
        /// <summary>
        /// Player-moved paddle; its rectangle knocks enemies away, and its Direction sets where
        /// they fly.
        /// </summary>
        private GameObject shield;
        private GameObject[] enemies;
        /// <summary>
        /// Slowdowns in stock; one is earned every TARGETS_PER_REMOVER targets and spent with A or
        /// the left shoulder.
        /// </summary>
        private int slowDowns;
        // all painting takes places in the following rectangles
        private Rectangle playfieldArea;
        /// <summary>
        /// Inner 85% of the playfield, centred; targets spawn only inside it, away from the walls.
        /// </summary>
        private Rectangle targetArea;
        // collision coordinates
        private int leftEdge;
        private int upEdge;
        private int rightEdge;
        private int downEdge;
        /// <summary>
        /// Created in setGeometry; drawLines needs it.
        /// </summary>
        private BasicEffect basicEffect;
        private VertexDeclaration vertexDeclaration;
        private VertexBuffer vertexBuffer;
        /// <summary>
        /// Clip-space vertices rebuilt each frame by definePoints and drawn by drawLines.
        /// </summary>
        private VertexPositionColor[] pointList;

        /// <summary>
        /// Builds the fixed layout from Allegory.safeArea and the bitmap sizes, allocates the
        /// pools, and then starts a game, so ImageManager content must be loaded before this screen
        /// is constructed.
        /// </summary>
        public GameplayScreen()
        {
            // The top 40 pixels of the safe area are kept free for the level, slowdown and score
            // status line.
            playfieldArea = new Rectangle(Allegory.safeArea.Left, Allegory.safeArea.Top + 40, Allegory.safeArea.Width, Allegory.safeArea.Height - 40);
            float targetAreaScale = 0.85f;
            halfTargetHeight = ImageManager.TargetBitmap.Height / 2;
            halfTargetWidth = ImageManager.TargetBitmap.Width / 2;
            halfFollowerWidth = ImageManager.FollowerBitmap.Width / 2;
            halfFollowerHeight = ImageManager.FollowerBitmap.Height / 2;
            random = new Random();
            // The margins on each side are equal; a 1200-wide playfield yields a 1020-wide target
            // area starting 90 pixels in.
            targetArea = new Rectangle((int)(playfieldArea.Left + (playfieldArea.Width - playfieldArea.Width * targetAreaScale) / 2),
                (int)(playfieldArea.Top + (playfieldArea.Height - playfieldArea.Height * targetAreaScale) / 2),
                (int)(playfieldArea.Width * targetAreaScale),
                (int)(playfieldArea.Height * targetAreaScale));

            // collision
            leftEdge = playfieldArea.Left;
            upEdge = playfieldArea.Top;
            rightEdge = playfieldArea.Right;
            downEdge = playfieldArea.Bottom;
            // Pools are allocated once here and reused, so spawning and scoring do not allocate
            // objects.
            scoreStringArray = new MovingAlphaString[SCORE_STRINGS];
            for (int i = 0; i < SCORE_STRINGS; i++)
            {
                scoreStringArray[i] = new MovingAlphaString(string.Empty, Vector2.Zero, 0);
            }
            enemies = new GameObject[ENEMIES];
            for (int i = 0; i < ENEMIES; i++)
            {
                enemies[i] = new GameObject();
            }


            // for connecting the targets
            pointList = new VertexPositionColor[points];
            for (int j = 0; j < points; j++)
            {
                pointList[j] = new VertexPositionColor();
            }


            // a few other initializations
            newGameInit();
        }

        /// <summary>
        /// Updates the state of the game. This method checks the GameScreen.IsActive
        /// property, so the game will stop updating when the pause menu is active,
        /// or if you tab away to a different application.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // The base class runs first so that IsActive reflects the current transition state
            // before it is tested below.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // Every frame the guide is up, the screen is inactive or the game is over, rumble is
            // cut and the counters are zeroed so that updateVibration cannot restart it.
            if (Guide.IsVisible || !IsActive || gameOver)
            {
                // Stop the vibration.
                lowFreqVibrationFrames = 0;
                highFreqVibrationFrames = 0;
                GamePad.SetVibration(ControllingPlayer.Value, 0f, 0f);
            }
            // The intro countdown is not gated by IsActive, so it keeps running even while another
            // screen has focus.
            if (introFrames > 0)
            {
                introFrames--;
                Color tempColor = ImageManager.shieldColor;
                // The shield starts brightened by 4 per remaining intro frame and settles to
                // shieldColor; with 44 frames left each channel gets +176, clamped at 255.
                byte tempR = (byte)MathHelper.Clamp(tempColor.R + (introFrames * 4), 0, 255);
                byte tempG = (byte)MathHelper.Clamp(tempColor.G + (introFrames * 4), 0, 255);
                byte tempB = (byte)MathHelper.Clamp(tempColor.B + (introFrames * 4), 0, 255);
                shield.Color = new Color(tempR, tempG, tempB);
                // On the last intro frame the start sound and a short rumble play; from then on
                // HandleInput moves the shield.
                if (introFrames == 0)
                {
                    AudioManager.playFX("start");
                    lowFreqVibrationFrames = 8;
                    highFreqVibrationFrames = 8;
                }
            }
            else if (IsActive && !gameOver)
            {
                // The follower makes one full turn per beat cycle; frame 45 of 90 gives a spin of
                // pi.
                follower.Spin = ((float)frameCounter / (float)levelFrames[level]) * MathHelper.TwoPi;
                // Called twice, so each colour channel moves up to two steps per frame; a gap of
                // 100 closes in 50 frames.
                updateBGColor();
                updateBGColor();
                updateLevelAlpha();
                if (shaderCounterDir)
                {
                    shaderCounter += SHADER_COUNTER_DELTA;
                }
                else
                {
                    shaderCounter -= SHADER_COUNTER_DELTA;
                }
                if (shaderCounter < SHADER_COUNTER_BOTTOM || shaderCounter > SHADER_COUNTER_TOP)
                {
                    shaderCounterDir = !shaderCounterDir;
                }
                // The counter is lowered before it is used, so the first visible flash is 29 * 5 =
                // 145 above the base colour.
                if (enemyHitFrames > 0)
                {
                    enemyHitFrames--;
                }
                Color tempColor = ImageManager.shieldColor;
                if (enemyHitFrames > 0)
                {
                    byte tempR = (byte)MathHelper.Clamp(tempColor.R + (enemyHitFrames * 5), 0, 255);
                    byte tempG = (byte)MathHelper.Clamp(tempColor.G + (enemyHitFrames * 5), 0, 255);
                    byte tempB = (byte)MathHelper.Clamp(tempColor.B + (enemyHitFrames * 5), 0, 255);
                    shield.Color = new Color(tempR, tempG, tempB);
                }
                else
                {
                    shield.Color = tempColor;
                }
                // Lowered twice per frame, testing before each step so that the byte cannot wrap
                // below zero when it starts at 1.
                if (levelUpAlphaCounter > 0)
                {
                    levelUpAlphaCounter--;
                }
                if (levelUpAlphaCounter > 0)
                {
                    levelUpAlphaCounter--;
                }
                // Same two-per-frame countdown for the slowdown flash, which starts at 255 and so
                // ends after 128 frames.
                if (newSlowdownAlphaCounter > 0)
                {
                    newSlowdownAlphaCounter--;
                }
                if (newSlowdownAlphaCounter > 0)
                {
                    newSlowdownAlphaCounter--;
                }
                // The target's counter drives its grow-in in Draw; the old target's counter drives
                // its shrink-out.
                if (target.FrameCounter > 0)
                {
                    target.FrameCounter -= 1;
                }
                if ((oldTarget != null) && oldTarget.FrameCounter > 0)
                {
                    oldTarget.FrameCounter -= 1;
                }

                // Moves the follower along the direction that newTarget set; modeSpeed is indexed
                // directly by the stored game mode.
                follower.updatePosition(FOLLOWER_SPEED + modeSpeed[StorageManager.settings.gameMode], false);
                updateVibration();
                // A hit can score, swap targets, raise the level or, in trial mode, end the game;
                // the rest of this frame still runs after that.
                checkFollowerTargetCollision();
                updateScoreStringPosition();
                // Rebuilt after the follower and targets move so that the lines match this frame's
                // positions.
                definePoints();
                if (slowDownFrameCounter > 0)
                    slowDownFrameCounter--;

                // Uses frameCounter before it is advanced, so cues scheduled at frame 0 sound on
                // the first frame of each cycle.
                updateAudio(level);

                // The midpoint uses integer division: at level 9, 45 / 2 gives frame 22.
                if ((frameCounter == 0) || (frameCounter == (levelFrames[level] / 2)))
                {
                    addNewEnemy();
                    addNewEnemy();
                }

                // Wraps by subtraction rather than by resetting to zero, keeping the cycle in the
                // range 0 to levelFrames[level] - 1.
                frameCounter++;
                if (frameCounter >= levelFrames[level])
                {
                    frameCounter -= levelFrames[level];
                }
                pointFrameValue = (byte)(255.0f * ((float)frameCounter / (float)levelFrames[level]));
                // Runs after frameCounter advances; it may call toGameOver and stop part-way
                // through the enemy list.
                updateEnemies();
                if (oldTarget != null)
                {
                    // The lines from the previous target to the current one fade as the follower
                    // closes in. At half the distance the alpha is about 127, and it reaches 0 at
                    // the target. Farther out than the previous target it stays at 255.
                    byte pointValueAlpha = (byte)MathHelper.Min(255.0f, 255.0f * (getDistance(follower.Position.X, follower.Position.Y, target.Position.X, target.Position.Y) / getDistance(oldTarget.Position.X, oldTarget.Position.Y, target.Position.X, target.Position.Y)));
                    // Only slots 8-15, the lines from the old target to the current one, take this
                    // alpha.
                    for (int i = 8; i < points; i++)
                    {
                        pointList[i].Color.A = pointValueAlpha;
                    }

                }

            }
            if (gameOver)
            {
                // Lowered by up to two per frame, checking before each step so the byte cannot
                // wrap; 120 reaches 0 after 60 frames.
                if (gameOverCounter > 0)
                {
                    gameOverCounter--;
                    if (gameOverCounter > 0)
                    {
                        gameOverCounter--;
                    }
                }
            }
        }

        /// <summary>
        /// add a new enemy and possibly a new enemy sound
        /// </summary>
        public void addNewEnemy()
        {
            // A sound plays on every call, even when the pool is full, and Update calls this twice
            // per spawn point, so each level's sound plays doubled.
            newEnemyAudio(level);

            // Spawns on a random wall of the playfield (0 top, 1 left, 2 bottom, 3 right), with a
            // 2-pixel gap and the bitmap fully inside the edges.
            int dist = 2;
            Vector2 newPos = Vector2.Zero;
            int edge = random.Next(4);
            switch (edge)
            {
                case 0:
                    // Random.Next has an exclusive upper bound, so the enemy's left side lands
                    // below the right edge minus its width and the gap.
                    newPos = new Vector2(random.Next(leftEdge + dist, rightEdge - ImageManager.getEnemyBitmap(level).Width - dist), upEdge + dist);
                    break;
                case 1:
                    newPos = new Vector2(leftEdge + dist, random.Next(upEdge + dist, downEdge - ImageManager.getEnemyBitmap(level).Height - dist));
                    break;
                case 2:
                    newPos = new Vector2(random.Next(leftEdge + dist, rightEdge - ImageManager.getEnemyBitmap(level).Width - dist), downEdge - ImageManager.getEnemyBitmap(level).Height - dist);
                    break;
                case 3: newPos = new Vector2(rightEdge - ImageManager.getEnemyBitmap(level).Width - dist, random.Next(upEdge + dist, downEdge - ImageManager.getEnemyBitmap(level).Height - dist));
                    break;
            }
            // Channels left unflagged use the fixed base; at level 0, green is 150 plus a random
            // value from 0 to 104.
            byte red = (byte)(enemyRed[level] + (randEnemyRed[level] ? (byte)random.Next(255 - enemyRed[level]) : 0));
            byte green = (byte)(enemyGreen[level] + (randEnemyGreen[level] ? (byte)random.Next(255 - enemyGreen[level]) : 0));
            byte blue = (byte)(enemyBlue[level] + (randEnemyBlue[level] ? (byte)random.Next(255 - enemyBlue[level]) : 0));
            // Takes the first dead slot; the enemy stores the spawning level, so it keeps that
            // level's bitmap even after a level-up.
            for (int i = 0; i < ENEMIES; i++)
            {
                if (!enemies[i].Alive)
                {
                    enemies[i].setValues(newPos, getRandomAngle(), newEnemyFrames[level], ImageManager.getEnemyBitmap(level).Width, ImageManager.getEnemyBitmap(level).Height,
                        leftEdge, rightEdge, upEdge, downEdge, new Color(red, green, blue), getRandomAngle(), level);
                    break;
                }
            }
        }

        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // InputState arrays are indexed by the controlling player, so ControllingPlayer must
            // have a value here.
            if (input == null)
                throw new ArgumentNullException("input");

            // Look up inputs for the active player profile.
            int playerIndex = (int)ControllingPlayer.Value;

            GamePadState gamePadState = input.CurrentGamePadStates[playerIndex];
            GamePadState lastGamePadState = input.LastGamePadStates[playerIndex];

            // A pad that was never connected does not pause the game; only a pad that drops out
            // does.
            bool gamePadDisconnected = !gamePadState.IsConnected &&
                                       input.GamePadWasConnected[playerIndex];
            if (!gameOver)
            {
                // Pausing cuts rumble first, so it does not keep running under the options menu.
                if (input.IsPauseGame(ControllingPlayer) || gamePadDisconnected)
                {
                    // Stop the vibration.
                    lowFreqVibrationFrames = 0;
                    highFreqVibrationFrames = 0;
                    GamePad.SetVibration(ControllingPlayer.Value, 0f, 0f);

                    ScreenManager.AddScreen(new OptionsMenuScreen(this), ControllingPlayer);
                }
                else if (introFrames == 0)
                {
                    moveShield(gamePadState);
                    // Edge-triggered: A or the left shoulder counts only on the frame it goes
                    // down, so holding it spends one slowdown.
                    if ((gamePadState.IsButtonDown(Buttons.A) && (!lastGamePadState.IsButtonDown(Buttons.A)))
                        || (gamePadState.IsButtonDown(Buttons.LeftShoulder) && (!lastGamePadState.IsButtonDown(Buttons.LeftShoulder))))
                    {
                        // Without stock a refusal sound plays and nothing else changes.
                        if (slowDowns > 0)
                        {
                            slowDowns--;
                            slowDownString = "slowdowns " + slowDowns.ToString();
                            AudioManager.playFX("slowdown");
                            // Starts the slowdown timer that updateEnemies and Draw read.
                            slowDownFrameCounter = SLOW_DOWN_FRAMES;
                            lowFreqVibrationFrames = 6;
                        }
                        else
                        {
                            AudioManager.playFX("cannot");
                        }
                    }
                }
            }
            else
            {
                // Game-over input runs in two stages: first the fade must finish and A must be
                // pressed, which begins the high-score save; then each call polls StorageManager's
                // dialog state until the screen can exit.
                if (gameOverWait)
                {
                    // gameOverCounter must be 0, so A has no effect while the message is still
                    // fading in.
                    if ((gameOverCounter == 0) && gamePadState.IsButtonDown(Buttons.A)
                        && (!lastGamePadState.IsButtonDown(Buttons.A)))
                    {
                        AudioManager.playFX("menuSelect");
                        gameOverWait = false;
                        StorageManager.SaveHighScore(ControllingPlayer.Value);
                    }
                }
                else
                {
                    //  without scoreboard ~ gamplayscreen is not needed anymore
                    if (StorageManager.scoreIndex == -1 || StorageManager.state == StorageManager.dialogState.confirmed)
                    {
                        AudioManager.stopGameOver();
                        AudioManager.playTitle();
                        ExitScreen();
                    }
                    else if (StorageManager.state == StorageManager.dialogState.displayNotAllowed)
                    {
                        // SHOW THE DIALOG CONFIRM NAME
                        StorageManager.state = StorageManager.dialogState.waitForNotAllowed;
                        NoticeScreen newScoreScreen = new NoticeScreen(formatMessage);
                        // Closing the notice sets notAllowedClosed through the handler below, and
                        // the next call then retries the save.
                        newScoreScreen.Accepted += new EventHandler<PlayerIndexEventArgs>(notAllowedScreenClosed);
                        ScreenManager.AddScreen(newScoreScreen, ControllingPlayer);
                    }
                    else if (StorageManager.state == StorageManager.dialogState.notAllowedClosed)
                    {
                        StorageManager.SaveHighScore(ControllingPlayer.Value);
                    }
                }
            }
        }

        /// <summary>
        /// save the score after some entered characters are corrected
        /// </summary>
        private void notAllowedScreenClosed(object sender, PlayerIndexEventArgs e)
        {
            // Only changes the state; the retry happens on the next HandleInput call.
            StorageManager.state = StorageManager.dialogState.notAllowedClosed;
        }

        /// <summary>
        /// New Game.
        /// </summary>
        public void newGameInit()
        {
            // Resets every per-game field and places the follower, the shield and the first
            // target; it is called from the constructor and plays the intro sound.
            shaderCounter = SHADER_COUNTER_BOTTOM;
            shaderCounterDir = true;
            // Zero means no cross-fade, so Draw uses the background setting directly.
            oldLevelAlpha = 0.0f;
            AudioManager.playFX("intro");
            levelUpAlphaCounter = 0;
            newSlowdownAlphaCounter = 0;
            slowDownString = "slowdowns 0";
            ScoreManager.score = 0;
            // Pads to seven digits, so a score of 0 reads "Score 0000000", the same width as
            // scoreStringFormat.
            scoreString = "Score " + ScoreManager.score.ToString().PadLeft(7, '0');
            enemyHitFrames = 0;
            introFrames = INTRO_FRAMES;
            slowDownFrameCounter = 0;
            frameCounter = 0;
            highFreqVibrationFrames = 0;
            lowFreqVibrationFrames = 0;
            // Both are cleared before newTarget(true), so the first target is created fresh and a
            // new nextTarget is queued.
            nextTarget = null;
            oldTarget = null;
            playRemoved = false;
            slowDowns = 0;
            level = 0;
            levelString = "Level " + (level + 1).ToString();
            bgColor = ImageManager.bgColors[level];
            targetBGColor = bgColor;
            // Cleared here so a high-score position from an earlier game does not carry over.
            ScoreManager.newHiScorePosition = -1;
            targetCounter = 0;
            gameOver = false;
            gameOverWait = false;
            gameOverCounter = 0;
            gameOverMessage = string.Empty;
            // The follower must exist before newTarget, which sets its direction toward the
            // target.
            follower = new GameObject(new Vector2(playfieldArea.Center.X - halfFollowerWidth, playfieldArea.Center.Y - halfFollowerHeight),
                getRandomAngle(), 0, ImageManager.FollowerBitmap.Width, ImageManager.FollowerBitmap.Height, leftEdge, rightEdge, upEdge, downEdge, Color.White, 0.0f, level);
            shield = new GameObject(new Vector2(playfieldArea.Center.X - ImageManager.ShieldBitmap.Width / 2, playfieldArea.Center.Y - ImageManager.ShieldBitmap.Height / 2),
                0.0f, 100, ImageManager.ShieldBitmap.Width, ImageManager.ShieldBitmap.Height, leftEdge, rightEdge, upEdge, downEdge, Color.White, 0.0f, level);
            // Passing true skips promoting the current target to oldTarget, since there is none
            // yet.
            newTarget(true);
        }

        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // The clear colour is the blended bgColor, so a level change shifts the backdrop
            // gradually.
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.GraphicsDevice.Clear(bgColor);
            // shader stuff // -------------
            drawBGBitmap(spriteBatch, oldLevelAlpha == 0 ? StorageManager.settings.bgEffect / 10.0f : levelAlpha, ImageManager.LevelBitmap[level]);
            // oldLevelAlpha is only raised on a level-up, so level is at least 1 whenever the
            // previous level's background is drawn.
            if (oldLevelAlpha > 0.0f)
            {
                drawBGBitmap(spriteBatch, oldLevelAlpha, ImageManager.LevelBitmap[level - 1]);
            }
            // NonPremultiplied blending lets the colours built below with a separate alpha byte be
            // used as straight alpha.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            spriteBatch.Draw(ImageManager.BlankTexture, playfieldArea, ImageManager.playFieldColor);
            // While the level-up counter runs, the label's green channel is taken from it, so the
            // label flickers in step with the banner.
            ScreenManager.DrawBorderString(FontManager.statusFont, levelString, new Vector2(Allegory.safeArea.Left + 5, Allegory.safeArea.Top + 3), levelUpAlphaCounter == 0 ? ImageManager.statusColor
                : new Color(ImageManager.statusColor.R, (byte)(levelUpAlphaCounter * 6), ImageManager.statusColor.B));
            // Centred on the safe area, then moved 20 pixels left.
            ScreenManager.DrawBorderString(FontManager.statusFont, slowDownString,
                new Vector2((Allegory.safeArea.Center.X - FontManager.statusFont.MeasureString(slowDownString).X / 2) - 20, Allegory.safeArea.Top + 3), newSlowdownAlphaCounter == 0 ? ImageManager.statusColor
                    : new Color(ImageManager.statusColor.R, (byte)(newSlowdownAlphaCounter * 6), ImageManager.statusColor.B));
            // Right-aligned using the width of the fixed-format string, not the actual score text.
            ScreenManager.DrawBorderString(FontManager.statusFont, scoreString,
                new Vector2(Allegory.safeArea.Right - FontManager.statusFont.MeasureString(scoreStringFormat).X - 5, Allegory.safeArea.Top + 3), ImageManager.statusColor);
            // Only popups with a positive AlphaCounter are drawn, using that counter as their
            // alpha, so they fade as it drops.
            for (int i = 0; i < SCORE_STRINGS; i++)
            {
                MovingAlphaString tempStr = scoreStringArray[i];
                if (tempStr.AlphaCounter > 0)
                {
                    byte tempG = (byte)(170 + tempStr.AlphaCounter * 4);
                    spriteBatch.DrawString(FontManager.Font1, tempStr.Message, tempStr.Position, new Color(255, (int)tempG, 0, tempStr.AlphaCounter));
                }
            }
            // The target pulses twice per cycle: scale rises from 0.6 to 1.0 over each half; at
            // level 0, frame 60 leaves 15 of 45 and gives about 0.73.
            float halfCounter = levelFrames[level] / 2.0f;
            float halfRemain = frameCounter % halfCounter;
            float targetScale = MathHelper.Lerp(0.6f, 1.0f, halfRemain / halfCounter);
            // target glow on the border
            spriteBatch.Draw(ImageManager.TargetBitmap, new Vector2(target.Position.X + halfTargetWidth, target.Position.Y + halfTargetHeight), null, Color.White, 0, new Vector2(halfTargetWidth, halfTargetHeight),
                (target.FrameCounter > 0) ? (1.0f - (float)target.FrameCounter / (float)TARGET_FRAMES) : targetScale, SpriteEffects.None, 0);
            // The old target shrinks from full size to 0 as its counter falls.
            if ((oldTarget != null) && (oldTarget.FrameCounter > 0))
            {
                spriteBatch.Draw(ImageManager.TargetBitmap, new Vector2(oldTarget.Position.X + halfTargetWidth, oldTarget.Position.Y + halfTargetHeight), null, Color.White, 0,
                    new Vector2(halfTargetWidth, halfTargetHeight), (float)oldTarget.FrameCounter / (float)TARGET_FRAMES, SpriteEffects.None, 0);
            }
            // Enemies are drawn in one of three states: removed (shrinking and fading), active, or
            // still spawning in; all rotate about their centre with an extra spin of 3 pi per
            // cycle.
            foreach (GameObject enemy in enemies)
            {
                if (enemy.Alive)
                {
                    if (enemy.Removed)
                    {
                        // Alpha and scale both follow RemovedCounter / 22, so both reach zero
                        // together.
                        spriteBatch.Draw(ImageManager.getEnemyBitmap(enemy.Level), new Vector2(enemy.Position.X + ImageManager.getEnemyBitmap(enemy.Level).Width / 2,
                            enemy.Position.Y + ImageManager.getEnemyBitmap(enemy.Level).Height / 2), null, new Color(enemy.Color, (byte)((255.0f / (float)REMOVE_COUNTER) * (float)enemy.RemovedCounter)), enemy.Spin - ((float)frameCounter / (float)levelFrames[level]) * MathHelper.Pi * 3.0f,
                            new Vector2(ImageManager.getEnemyBitmap(enemy.Level).Width / 2, ImageManager.getEnemyBitmap(enemy.Level).Height / 2), (float)enemy.RemovedCounter / (float)REMOVE_COUNTER, SpriteEffects.None, 0);
                    }
                    else if (enemy.FrameCounter == 0)
                    {
                        // Active enemies turn a fixed red while a slowdown runs.
                        spriteBatch.Draw(ImageManager.getEnemyBitmap(enemy.Level), new Vector2(enemy.Position.X + ImageManager.getEnemyBitmap(enemy.Level).Width / 2,
                            enemy.Position.Y + ImageManager.getEnemyBitmap(enemy.Level).Height / 2), null, (slowDownFrameCounter > 0) ? new Color(190, 20, 50) : enemy.Color, enemy.Spin - ((float)frameCounter / (float)levelFrames[level]) * MathHelper.Pi * 3.0f,
                            new Vector2(ImageManager.getEnemyBitmap(enemy.Level).Width / 2, ImageManager.getEnemyBitmap(enemy.Level).Height / 2), 1.0f, SpriteEffects.None, 0);
                    }
                    else
                    {
                        // temp rises from 0 to 1 as the spawn counter falls; it uses the current
                        // level's spawn length as the divisor.
                        float temp = 1.0f - ((float)enemy.FrameCounter / (float)newEnemyFrames[level]);
                        byte tempAlpha = (byte)(255.0f * temp);
                        spriteBatch.Draw(ImageManager.getEnemyBitmap(enemy.Level), new Vector2(enemy.Position.X + ImageManager.getEnemyBitmap(enemy.Level).Width / 2,
                            enemy.Position.Y + ImageManager.getEnemyBitmap(enemy.Level).Height / 2), null, (slowDownFrameCounter > 0) ? new Color(190, 20, 50, (int)tempAlpha) : new Color(enemy.Color, tempAlpha), enemy.Spin - ((float)frameCounter / (float)levelFrames[level]) * MathHelper.Pi * 3.0f,
                            new Vector2(ImageManager.getEnemyBitmap(enemy.Level).Width / 2, ImageManager.getEnemyBitmap(enemy.Level).Height / 2), temp, SpriteEffects.None, 0);
                    }
                }
            }
            // After the intro the follower is drawn whole and rotated; during it, its four
            // quarters slide in from the four sides.
            if (introFrames == 0)
            {
                spriteBatch.Draw(ImageManager.FollowerBitmap, new Vector2(follower.Position.X + halfFollowerWidth, follower.Position.Y + halfFollowerHeight), null, Color.White, follower.Spin, new Vector2(halfFollowerWidth, halfFollowerHeight), 1.0f, SpriteEffects.None, 0);
            }
            else
            {
                // Integer division comes first: a 1020-wide target area gives 510 / 45 = 11, so
                // the horizontal quarters start 495 pixels out and step 11 per frame.
                int targetSplit = targetArea.Width / 2 / INTRO_FRAMES * introFrames;
                // Positions and source quarters are chosen so that at a split of 0 the four pieces
                // tile the follower exactly around the playfield centre.
                spriteBatch.Draw(ImageManager.FollowerBitmap, new Vector2(playfieldArea.Center.X - targetSplit - halfFollowerWidth, playfieldArea.Center.Y), new Rectangle(0, ImageManager.FollowerBitmap.Height / 2, halfFollowerWidth, halfFollowerHeight), Color.White);
                spriteBatch.Draw(ImageManager.FollowerBitmap, new Vector2(playfieldArea.Center.X + targetSplit, playfieldArea.Center.Y - halfFollowerHeight), new Rectangle(ImageManager.FollowerBitmap.Width / 2, 0, halfFollowerWidth, halfFollowerHeight), Color.White);
                float yTargetSplit = (float)targetArea.Height / 2 / INTRO_FRAMES * (float)introFrames;
                spriteBatch.Draw(ImageManager.FollowerBitmap, new Vector2(playfieldArea.Center.X - halfFollowerWidth, playfieldArea.Center.Y - yTargetSplit - halfFollowerHeight), new Rectangle(0, 0, halfFollowerWidth, halfFollowerHeight), Color.White);
                spriteBatch.Draw(ImageManager.FollowerBitmap, new Vector2(playfieldArea.Center.X, playfieldArea.Center.Y + yTargetSplit), new Rectangle(ImageManager.FollowerBitmap.Width / 2, ImageManager.FollowerBitmap.Height / 2, halfFollowerWidth, halfFollowerHeight), Color.White);
            }
            spriteBatch.Draw(ImageManager.ShieldBitmap, shield.Position, shield.Color);
            // Modes 0-2 draw the connecting lines, which need basicEffect from setGeometry.
            if ((StorageManager.settings.gameMode == 0) || (StorageManager.settings.gameMode == 1) || (StorageManager.settings.gameMode == 2))
            {
                drawLines();
            }
            // transparent level up
            if (levelUpAlphaCounter > 0)
            {
                // Banner alpha over the 185-frame counter: during the first 37 frames it rises to
                // 255, then it falls back toward 0; at 167, 18 / 37 * 255 gives about 124.
                byte fullAlpha = 37;
                byte decAlpha = (byte)((float)(LEVEL_UP_ALPHA_FRAMES - levelUpAlphaCounter) / (float)fullAlpha * 255);
                byte incAlpha = (byte)((float)levelUpAlphaCounter / (float)(LEVEL_UP_ALPHA_FRAMES - fullAlpha) * 255);
                byte acutAlpha = levelUpAlphaCounter > (LEVEL_UP_ALPHA_FRAMES - fullAlpha) ? decAlpha : incAlpha;
                spriteBatch.DrawString(FontManager.Font3, levelUpString, new Vector2(Allegory.safeArea.Center.X - FontManager.Font3.MeasureString(levelUpString).X / 2,
                    Allegory.safeArea.Center.Y - FontManager.Font3.MeasureString(levelUpString).Y / 2), new Color(Color.Yellow, acutAlpha));
            }
            if (gameOver)
            {
                // The box is sized to the message plus a 50-pixel gap and the press-A line.
                int dialogHeight = (int)(FontManager.Font3.MeasureString(gameOverMessage).Y + 50 + FontManager.Font2.MeasureString(pressAString).Y);
                int dialogWidth = (int)FontManager.Font3.MeasureString(gameOverMessage).X + 20;
                Rectangle dialogPosition = new Rectangle(Allegory.safeArea.Left + 10 + (Allegory.safeArea.Width - dialogWidth) / 2, Allegory.safeArea.Top + (Allegory.safeArea.Height - dialogHeight) / 2, dialogWidth, dialogHeight);
                spriteBatch.Draw(ImageManager.BlankTexture, dialogPosition, new Color(20, 115, 130, 180));
                ScreenManager.DrawBorderString(FontManager.Font3, gameOverMessage, new Vector2(dialogPosition.Center.X - FontManager.Font3.MeasureString(gameOverMessage).X / 2, dialogPosition.Center.Y - FontManager.Font3.MeasureString(gameOverMessage).Y / 2 - 10), new Color(Color.Yellow, (byte)(255 - gameOverCounter)));
                // The continue hint appears only once the fade has ended, the same moment
                // HandleInput starts accepting A.
                if (gameOverCounter == 0)
                {
                    Vector2 buttonALocation = new Vector2(dialogPosition.Center.X - FontManager.Font2.MeasureString(hintString).X / 2,
                        dialogPosition.Center.Y + FontManager.Font3.MeasureString(gameOverMessage).Y / 2 - 10);
                    ScreenManager.DrawBorderString(FontManager.Font2, hintString, buttonALocation, ImageManager.hintColor);
                    spriteBatch.DrawString(FontManager.ControllerFont, "'", new Vector2(buttonALocation.X + 90, buttonALocation.Y - 23), Color.White, 0, Vector2.Zero, 0.4f, SpriteEffects.None, 0);
                }
            }
            spriteBatch.End();
        }

        /// <summary>
        /// New target.
        /// </summary>
        public void newTarget(bool noOldTarget)
        {
            // The margins between the playfield and targetArea keep every target inside the inner
            // area.
            int diffWidth = (playfieldArea.Width - targetArea.Width) / 2;
            int diffHeight = (playfieldArea.Height - targetArea.Height) / 2;
            // Except on the first call, the current target becomes oldTarget and restarts its
            // counter to shrink out.
            if (!noOldTarget)
            {
                oldTarget = target;
                oldTarget.FrameCounter = TARGET_FRAMES;
            }
            // nextTarget is only null on the first call after newGameInit; later targets come from
            // the queue, so the lines preview the next position correctly.
            if (nextTarget == null)
            {
                target = new GameObject(new Vector2(random.Next(leftEdge + diffWidth, rightEdge - ImageManager.TargetBitmap.Width - diffWidth),
                random.Next(upEdge + diffHeight, downEdge - ImageManager.TargetBitmap.Height - diffHeight)), getRandomAngle(), TARGET_FRAMES, ImageManager.TargetBitmap.Width, ImageManager.TargetBitmap.Height, leftEdge, rightEdge, upEdge, downEdge, Color.White, 0.0f, level);
            }
            else // set target from previous next target
            {
                target = nextTarget;
                target.FrameCounter = TARGET_FRAMES;
            }
            // Direction is aimed from the follower's top-left to the target's top-left and is then
            // turned into an angle for movement.
            follower.Direction = Vector2.Normalize(target.Position - follower.Position);
            follower.setAngle();
            // The queued target starts with a counter of 0, so it does not grow until promoted.
            nextTarget = new GameObject(new Vector2(random.Next(leftEdge + diffWidth, rightEdge - ImageManager.TargetBitmap.Width - diffWidth),
                random.Next(upEdge + diffHeight, downEdge - ImageManager.TargetBitmap.Height - diffHeight)), getRandomAngle(), 0, ImageManager.TargetBitmap.Width, ImageManager.TargetBitmap.Height, leftEdge, rightEdge, upEdge, downEdge, Color.White, 0.0f, level);
        }

        /// <summary>
        /// reset game after a game over and change to game over screen
        /// </summary>
        /// <param name="message"></param>
        public void toGameOver(string message)
        {
            // Stops rumble directly as well, because Update stops calling updateVibration once
            // gameOver is set.
            AudioManager.playGameOver();
            gameOver = true;
            gameOverMessage = message;
            // The fade starts at 120; Update lowers it by two per frame.
            gameOverCounter = SLOW_DOWN_FRAMES;
            lowFreqVibrationFrames = 0;
            highFreqVibrationFrames = 0;
            GamePad.SetVibration(ControllingPlayer.Value, 0f, 0f);
            gameOverWait = true;
        }

        /// <summary>
        /// check the collision between the follower and the target
        /// </summary>
        public void checkFollowerTargetCollision()
        {
            // Compares texture data over the overlap of the two bounding rectangles, ignoring the
            // follower's spin.
            if (IntersectPixels(follower.getRectangle(), ImageManager.FollowerTextureData, target.getRectangle(), ImageManager.TargetTextureData))
            {
                // addTargetScore runs inside the search for a free popup slot, so scoring happens
                // together with filling that slot.
                for (int i = 0; i < SCORE_STRINGS; i++)
                {
                    if (scoreStringArray[i].AlphaCounter == 0)
                    {
                        scoreStringArray[i].Message = addTargetScore().ToString();
                        scoreStringArray[i].Position = target.Position;
                        scoreStringArray[i].AlphaCounter = 255;
                        break;
                    }
                }
                // ab hier nicht target, sondern nexttarget
                newTarget(false);
            }
        }

        /// <summary>
        /// check the per-pixel collision between two sprites drawn unrotated and unscaled
        /// </summary>
        private static bool IntersectPixels(Rectangle rectangleA, Color[] dataA,
                                           Rectangle rectangleB, Color[] dataB)
        {
            // The overlap of the two rectangles; when they do not overlap, top is not below bottom
            // or left is not below right, the loops do not run and the result is false.
            int top = Math.Max(rectangleA.Top, rectangleB.Top);
            int bottom = Math.Min(rectangleA.Bottom, rectangleB.Bottom);
            int left = Math.Max(rectangleA.Left, rectangleB.Left);
            int right = Math.Min(rectangleA.Right, rectangleB.Right);

            // Check every point within the intersection bounds
            for (int y = top; y < bottom; y++)
            {
                for (int x = left; x < right; x++)
                {
                    // Get the color of both objects at each objects pixels
                    Color colorA = dataA[(x - rectangleA.Left) +
                                         (y - rectangleA.Top) * rectangleA.Width];
                    Color colorB = dataB[(x - rectangleB.Left) +
                                         (y - rectangleB.Top) * rectangleB.Width];

                    // If both of the colors are not transparent (the alpha channel is not 0),
                    // then both of the objects must be touching
                    if (colorA.A != 0 && colorB.A != 0)
                    {
                        return true;
                    }
                }
            }
            // If no colors in objectB's texture data at objectA's pixels are not transparent,
            // then these objects must not be touching
            return false;
        }

        /// <summary>
        /// add an hit to the score after reaching a target
        /// </summary>
        public int addTargetScore()
        {
            // Points for a target depend on the level in effect before any level-up this call
            // triggers.
            int result = ScoreManager.pointsPerTarget[level];
            highFreqVibrationFrames = 10;
            targetCounter++;
            // Every TARGETS_PER_REMOVER-th target earns one slowdown and flashes the label.
            if (targetCounter % ScoreManager.TARGETS_PER_REMOVER == 0)
            {
                slowDowns++;
                slowDownString = "slowdowns " + slowDowns.ToString();
                AudioManager.playFX("newslowdown");
                newSlowdownAlphaCounter = 255;
            }
            AudioManager.playDrum("crash");
            ScoreManager.score += result;
            scoreString = "Score " + ScoreManager.score.ToString().PadLeft(7, '0');
            // A level-up can be refused in trial mode: at MAX_TRIAL_LEVEL the game ends with the
            // trial message instead.
            if (ScoreManager.checkLevelUp(targetCounter, level))
            {
                if (Guide.IsTrialMode && level == Allegory.MAX_TRIAL_LEVEL)
                {
                    toGameOver(trialModeOverString);
                }
                else
                {
                    AudioManager.playFX("levelup");
                    lowFreqVibrationFrames = 6;
                    level++;
                    levelString = "Level " + (level + 1).ToString();
                    levelAlpha = 0.0f;
                    // The old background starts at the current setting's alpha and fades out while
                    // the new one fades in from 0.
                    oldLevelAlpha = StorageManager.settings.bgEffect / 10.0f;
                    targetBGColor = ImageManager.bgColors[level];
                    levelUpAlphaCounter = LEVEL_UP_ALPHA_FRAMES;
                    // Restarting the cycle keeps the spawn and audio schedules aligned with the
                    // new level's shorter cycle.
                    frameCounter = 0;
                    // Every live enemy is marked Removed and sent in a random direction with
                    // components from -0.99 to 0.99; removed enemies no longer collide with the
                    // follower or the shield.
                    for (int i = 0; i < ENEMIES; i++)
                    {
                        if (enemies[i].Alive)
                        {
                            enemies[i].Removed = true;
                            enemies[i].Direction = new Vector2((random.Next(100) / 100.0f) * (random.Next(2) == 0 ? 1 : -1), (random.Next(100) / 100.0f) * (random.Next(2) == 0 ? 1 : -1));
                            enemies[i].Direction.Normalize();
                            enemies[i].setAngle();
                            enemies[i].RemovedCounter = REMOVE_COUNTER;
                            enemies[i].RemovedCounterFrames = REMOVE_COUNTER_FRAMES;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// update score string
        /// </summary>
        public void updateScoreStringPosition()
        {
            // Moves every popup each frame, faded or not; the popup itself handles its motion.
            for (int i = 0; i < SCORE_STRINGS; i++)
            {
                scoreStringArray[i].updatePosition();
            }
        }

        /// <summary>
        /// get a random start angle
        /// </summary>
        public float getRandomAngle()
        {
            // A random sign times a value from 0 to pi gives an angle between -pi and pi.
            return (float)(((random.Next(2) == 0) ? -1 : 1) * (random.NextDouble() * (float)Math.PI));
        }

        /// <summary>
        /// update the gamepad vibration
        /// </summary>
        public void updateVibration()
        {
            // Motor strength is 0.1 times the intensity setting, so a setting of 5 gives 0.5;
            // counters are lowered after being applied, so a count of 8 rumbles for 8 frames.
            GamePad.SetVibration(ControllingPlayer.Value, lowFreqVibrationFrames > 0 ? 0.1f * StorageManager.settings.vibrationIntensity : 0f, highFreqVibrationFrames > 0 ? 0.1f * StorageManager.settings.vibrationIntensity : 0f);
            if (lowFreqVibrationFrames > 0)
            {
                lowFreqVibrationFrames--;
            }
            if (highFreqVibrationFrames > 0)
            {
                highFreqVibrationFrames--;
            }
        }

        /// <summary>
        /// update all audio cues on each frame
        /// </summary>
        public void updateAudio(int level)
        {
            // Per-level spacing for the removal sound: it waits for the next multiple of this many
            // frames, so at level 3 it can sound at frames 0, 25, 50 and 75.
            int[] remLen = new int[] { 15, 7, 10, 25, 9, 8, 10, 7, 5, 5 };
            // Each level has its own pattern keyed on frameCounter; every scheduled frame lies
            // below that level's cycle length, so each cue sounds once per cycle.
            switch (level)
            {
                case 0:
                    switch (frameCounter)
                    {
                        case 0:
                        case 45:
                            AudioManager.playDrum("bd");
                            break;
                        case 15:
                            AudioManager.playDrum("ch");
                            break;
                        case 30:
                            AudioManager.playDrum("rim");
                            break;
                        case 60:
                            AudioManager.playDrum("ride");
                            break;
                        case 65:
                            AudioManager.playDrum("rim");
                            break;
                        case 75:
                            AudioManager.playDrum("snare");
                            break;
                    }
                    // Level 0 adds a piano chord on five beats, played twice at frame 75.
                    if ((frameCounter == 15) || (frameCounter == 60)
                        || (frameCounter == 45) || (frameCounter == 75)
                        || (frameCounter == 30))
                    {
                        AudioManager.playPianoL(cMajString);
                        if (frameCounter == 75)
                            AudioManager.playPianoL(cMajString);
                    }
                    break;
                case 1:
                    switch (frameCounter)
                    {
                        case 0:
                            AudioManager.playEbassL(cMajString);
                            break;
                        case 21:
                            AudioManager.playEbassS(cMajString);
                            break;
                        case 35:
                            AudioManager.playEbassS(cMajString);
                            break;
                        case 56:
                            AudioManager.playEbassS(cMajString);
                            break;
                        case 63:
                            AudioManager.playEbassS(cMajString);
                            break;
                    }
                    switch (frameCounter)
                    {
                        case 0:
                            AudioManager.playDrum("bd");
                            break;
                        case 21:
                            AudioManager.playDrum("ch");
                            break;
                        case 42:
                            AudioManager.playDrum("snare");
                            break;
                        case 63:
                            AudioManager.playDrum("rim");
                            break;
                    }
                    break;
                case 2:
                    switch (frameCounter)
                    {
                        case 0:
                        case 40:
                            AudioManager.playDrum("bd");
                            break;
                        case 20:
                        case 60:
                            AudioManager.playBass(cMajString);
                            AudioManager.playDrum("bd");
                            break;
                        case 30:
                            AudioManager.playDrum("rim");
                            break;
                        case 10:
                        case 50:
                            AudioManager.playDrum("ch");
                            break;
                        case 70:
                            AudioManager.playDrum("ride");
                            break;
                    }
                    break;
                case 3:
                    switch (frameCounter)
                    {
                        case 0:
                        case 50:
                            AudioManager.playJunkie("bd");
                            break;
                        case 25:
                            AudioManager.playJunkie("bd");
                            AudioManager.playJunkie("ch");
                            break;
                        case 12:
                            AudioManager.playJunkie("ch");
                            break;
                        case 37:
                            AudioManager.playJunkie("ch");
                            AudioManager.playJunkie("snare");
                            break;
                        case 62:
                            AudioManager.playJunkie("combo");
                            break;
                    }
                    break;
                case 4:
                    switch (frameCounter)
                    {
                        case 0:
                        case 35:
                            AudioManager.playDrum("bd");
                            AudioManager.playEbassL(cMajString);
                            break;
                        case 17:
                        case 52:
                            AudioManager.playDrum("ch");
                            break;
                        case 63:
                            AudioManager.playDrum("rim");
                            break;
                    }
                    break;
                case 5:
                    if (frameCounter == 0 || frameCounter == 32)
                    {
                        AudioManager.playEbassL(cMajString);
                        AudioManager.playDrum("bd");
                    }
                    if (frameCounter == 8)
                    {
                        AudioManager.playLatin("latin1");
                    }
                    if (frameCounter == 16)
                    {
                        AudioManager.playLatin("latin2");
                    }
                    if (frameCounter == 48)
                    {
                        AudioManager.playLatin("latin3");
                    }
                    if (frameCounter == 56)
                    {
                        AudioManager.playLatin("latin1");
                    }
                    if ((frameCounter == 16) || (frameCounter == 48))
                    {
                        AudioManager.playK(cMajString);
                    }
                    if (frameCounter == 24)
                    {
                        AudioManager.playAround(cMajString);
                    }
                    if (frameCounter == 56)
                    {
                        AudioManager.playEbassS(cMajString);
                    }
                    break;
                case 6:
                    if (frameCounter == 0)
                    {
                        AudioManager.playDrum("bd");
                        AudioManager.playBass(cMajString);
                    }
                    if (frameCounter == 10)
                    {
                        AudioManager.playDrum("ch");
                    }
                    if (frameCounter == 20)
                    {
                        AudioManager.playDrum("rim");
                    }
                    if (frameCounter == 30)
                    {
                        AudioManager.playDrum("ch");
                    }
                    if (frameCounter == 40)
                    {
                        AudioManager.playDrum("snare");
                        AudioManager.playBass(cMajString);
                    }
                    if (frameCounter == 50)
                    {
                        AudioManager.playDrum("perc");
                    }
                    break;
                case 7:
                    switch (frameCounter)
                    {
                        case 0:
                            AudioManager.playDrum("bd");
                            break;
                        case 28:
                            AudioManager.playDrum("snare");
                            break;
                        case 14:
                        case 42:
                            AudioManager.playDrum("ch");
                            AudioManager.playEbassS(cMajString);
                            break;
                        case 49:
                            AudioManager.playDrum("rim");
                            break;
                    }
                    break;
                case 8:
                    switch (frameCounter)
                    {
                        case 0:
                        case 25:
                            AudioManager.playDrum("bd");
                            break;
                        case 12:
                            AudioManager.playDrum("ch");
                            break;
                        case 37:
                            AudioManager.playDrum("rim");
                            break;
                        case 20:
                        case 42:
                            AudioManager.playDrum("snare");
                            break;
                    }
                    break;
                case 9:
                    switch (frameCounter)
                    {
                        case 0:
                            AudioManager.playDrum("bd");
                            AudioManager.playDrum("rim");
                            break;
                        case 5:
                            AudioManager.playLatin("latin2");
                            break;
                        case 10:
                            AudioManager.playEbassS(cMajString);
                            AudioManager.playDrum("bd");
                            AudioManager.playDrum("ch");
                            break;
                        case 15:
                            AudioManager.playLatin("latin1");
                            break;
                        case 25:
                            AudioManager.playEbassS(cMajString);
                            AudioManager.playDrum("bd");
                            AudioManager.playLatin("latin3");
                            break;
                        case 35:
                            AudioManager.playDrum("ride");
                            break;
                        case 40:
                            AudioManager.playEbassS(cMajString);
                            break;
                    }
                    break;
            }
            // playRemoved stays set until a matching frame arrives, so a hit just after one waits
            // for the next.
            if (((frameCounter % remLen[level]) == 0) && playRemoved)
            {
                playRemoved = false;
                switch (level)
                {
                    case 0:
                        AudioManager.playAdre("cmaj2");
                        break;
                    case 1:
                        AudioManager.playMB(cMajString);
                        break;
                    case 2:
                        AudioManager.playPianoL(cMajString);
                        break;
                    case 3:
                        AudioManager.playLead(cMajString);
                        break;
                    case 4:
                        AudioManager.playOrgan(cMajString);
                        AudioManager.playK(cMajString);
                        break;
                    case 5:
                        AudioManager.playAround(cMajString);
                        break;
                    case 6:
                        AudioManager.playPianoL(cMajString);
                        break;
                    case 7:
                        AudioManager.playBell(cMajString);
                        break;
                    case 8:
                        AudioManager.playMB(cMajString);
                        break;
                    case 9:
                        AudioManager.playDrum("snare");
                        break;
                }
            }
        }

        /// <summary>
        /// play new enemy sound
        /// </summary>
        public void newEnemyAudio(int level)
        {
            // Chooses the spawn sound for the given level; levels outside 0-9 play nothing.
            switch (level)
            {
                case 0:
                    AudioManager.playBass(cMajString);
                    break;
                case 1:
                    AudioManager.playOrgan(cMajString);
                    AudioManager.playOrgan(cMajString);
                    break;
                case 2:
                    AudioManager.playPianoL(cMajString);
                    AudioManager.playPianoL(cMajString);
                    break;
                case 3:
                    AudioManager.playUltra(cMajString);
                    break;
                case 4:
                    AudioManager.playDrum("snare");
                    break;
                case 5:
                    AudioManager.playLatin("latin1");
                    break;
                case 6:
                    AudioManager.playOrgan(cMajString);
                    AudioManager.playOrgan(cMajString);
                    break;
                case 7:
                    AudioManager.playEbassS(cMajString);
                    break;
                case 8:
                    AudioManager.playBeavis(cMajString);
                    break;
                case 9:
                    AudioManager.playPianoL(cMajString);
                    break;
            }
        }

        /// <summary>
        /// connect all four target points
        /// </summary>
        public void drawLines()
        {
            // Draws slots 0-15 as a line list with the basicEffect created in setGeometry; the
            // vertices are already in clip space from getPoint, so the effect's default matrices
            // leave them in place.
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            foreach (var pass in basicEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // The first 16 indices join target corners to nextTarget corners and old corners
                // to target corners; the rest outline the target square (0-2-6-4), the old square
                // (8-10-14-12) and the next square (1-3-7-5), making 20 lines in all.
                int[] indices = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 0, 2, 2, 6, 6, 4, 4, 0, 8, 10, 10, 14, 14, 12, 12, 8, 1, 3, 3, 7, 7, 5, 5, 1 };
                spriteBatch.GraphicsDevice.DrawUserIndexedPrimitives<VertexPositionColor>(PrimitiveType.LineList, pointList, 0, pointList.Length, indices, 0, indices.Length / 2);
            }
        }

        /// <summary>
        /// return a two dimensional vertex with a color
        /// </summary>
        private VertexPositionColor getPoint(float x, float y, bool isTarget)
        {
            // Maps a screen pixel into clip space: 0 maps to -1 and SCREEN_WIDTH to 1, so the
            // screen centre lands at 0.
            float newX = MathHelper.Lerp(-1.0f, 1.0f, x / Allegory.SCREEN_WIDTH);
            float newY = MathHelper.Lerp(-1.0f, 1.0f, y / Allegory.SCREEN_HEIGHT);
            byte tempColValue = 130;
            // Y is negated because clip space grows upward; target corners get colour (0, 130,
            // 130) and all others (130, 0, 130).
            return new VertexPositionColor(new Vector3(newX, -newY, 0),
                isTarget ? new Color((byte)0, tempColValue, tempColValue) : new Color(tempColValue, (byte)0, tempColValue));
        }

        /// <summary>
        /// return a two dimensional vertex with a color
        /// </summary>
        private VertexPositionColor getPoint2(float x, float y, bool isTarget)
        {
            float newX = MathHelper.Lerp(-1.0f, 1.0f, x / Allegory.SCREEN_WIDTH);
            float newY = MathHelper.Lerp(-1.0f, 1.0f, y / Allegory.SCREEN_HEIGHT);
            // Alpha is 255 times the follower's distance to the target divided by the old target's
            // distance to it, with the playfield centre standing in when there is no old target;
            // Update overwrites this with a clamped value when oldTarget exists.
            byte AValue = (byte)(255 * (getDistance(follower.Position.X, follower.Position.Y, target.Position.X, target.Position.Y) / getDistance(oldTarget == null ? playfieldArea.Center.X : oldTarget.Position.X, oldTarget == null ? playfieldArea.Center.Y : oldTarget.Position.Y, target.Position.X, target.Position.Y)));
            return new VertexPositionColor(new Vector3(newX, -newY, 0),
                new Color(Color.DarkSalmon, AValue));
        }

        /// <summary>
        /// calculate and return the distance between two points
        /// </summary>
        public float getDistance(float x1, float y1, float x2, float y2)
        {
            // Straight-line distance between the two points.
            float xDist = Math.Abs(x1 - x2);
            float yDist = Math.Abs(y1 - y2);
            return (float)Math.Sqrt(xDist * xDist + yDist * yDist);
        }

        /// <summary>
        /// calculate the point positions
        /// </summary>
        public void definePoints()
        {
            // The corner inset pulses with the beat: lineDistance moves from 2.8 to 3.8 over each
            // half cycle, so for a 64-pixel bitmap the inset shrinks from about 22.9 to 16.8
            // pixels.
            float halfCounter = levelFrames[level] / 2.0f;
            float halfRemain = frameCounter % halfCounter;
            float lineDistance = MathHelper.Lerp(2.8f, 3.8f, halfRemain / halfCounter);
            float multW = ImageManager.TargetBitmap.Width / lineDistance;
            float multH = ImageManager.TargetBitmap.Height / lineDistance;
            // Even slots are the current target's inset top-left, top-right, bottom-left and
            // bottom-right; odd slots are the same corners of nextTarget, which newTarget keeps
            // non-null.
            pointList[0] = getPoint(target.Position.X + multW, target.Position.Y + multH, false);
            pointList[1] = getPoint(nextTarget.Position.X + multW, nextTarget.Position.Y + multH, true);
            pointList[2] = getPoint(target.Position.X + ImageManager.TargetBitmap.Width - multW, target.Position.Y + multH, false);
            pointList[3] = getPoint(nextTarget.Position.X + ImageManager.TargetBitmap.Width - multW, nextTarget.Position.Y + multH, true);
            pointList[4] = getPoint(target.Position.X + multW, target.Position.Y + ImageManager.TargetBitmap.Height - multH, false);
            pointList[5] = getPoint(nextTarget.Position.X + multW, nextTarget.Position.Y + ImageManager.TargetBitmap.Height - multH, true);
            pointList[6] = getPoint(target.Position.X + ImageManager.TargetBitmap.Width - multW, target.Position.Y + ImageManager.TargetBitmap.Height - multH, false);
            pointList[7] = getPoint(nextTarget.Position.X + ImageManager.TargetBitmap.Width - multW, nextTarget.Position.Y + ImageManager.TargetBitmap.Height - multH, true);
            if (oldTarget != null)
            {
                pointList[8] = getPoint2(oldTarget.Position.X + multW, oldTarget.Position.Y + multH, false);
                pointList[9] = getPoint2(target.Position.X + multW, target.Position.Y + multH, true);
                pointList[10] = getPoint2(oldTarget.Position.X + ImageManager.TargetBitmap.Width - multW, oldTarget.Position.Y + multH, false);
                pointList[11] = getPoint2(target.Position.X + ImageManager.TargetBitmap.Width - multW, target.Position.Y + multH, true);
                pointList[12] = getPoint2(oldTarget.Position.X + multW, oldTarget.Position.Y + ImageManager.TargetBitmap.Height - multH, false);
                pointList[13] = getPoint2(target.Position.X + multW, target.Position.Y + ImageManager.TargetBitmap.Height - multH, true);
                pointList[14] = getPoint2(oldTarget.Position.X + ImageManager.TargetBitmap.Width - multW, oldTarget.Position.Y + ImageManager.TargetBitmap.Height - multH, false);
                pointList[15] = getPoint2(target.Position.X + ImageManager.TargetBitmap.Width - multW, target.Position.Y + ImageManager.TargetBitmap.Height - multH, true);
            }
            else
            {
                // Before the first hit, the playfield centre serves as the top-left of the square
                // the lines start from.
                pointList[8] = getPoint2(playfieldArea.Center.X + multW, playfieldArea.Center.Y + multH, false);
                pointList[9] = getPoint2(target.Position.X + multW, target.Position.Y + multH, true);
                pointList[10] = getPoint2(playfieldArea.Center.X + ImageManager.TargetBitmap.Width - multW, playfieldArea.Center.Y + multH, false);
                pointList[11] = getPoint2(target.Position.X + ImageManager.TargetBitmap.Width - multW, target.Position.Y + multH, true);
                pointList[12] = getPoint2(playfieldArea.Center.X + multW, playfieldArea.Center.Y + ImageManager.TargetBitmap.Height - multH, false);
                pointList[13] = getPoint2(target.Position.X + multW, target.Position.Y + ImageManager.TargetBitmap.Height - multH, true);
                pointList[14] = getPoint2(playfieldArea.Center.X + ImageManager.TargetBitmap.Width - multW, playfieldArea.Center.Y + ImageManager.TargetBitmap.Height - multH, false);
                pointList[15] = getPoint2(target.Position.X + ImageManager.TargetBitmap.Width - multW, target.Position.Y + ImageManager.TargetBitmap.Height - multH, true);
            }
        }

        /// <summary>
        /// check the per-pixel collision between two sprites drawn with a transform
        /// </summary>
        private static bool IntersectPixels(
            Matrix transformA, int widthA, int heightA, Color[] dataA,
            Matrix transformB, int widthB, int heightB, Color[] dataB)
        {
            // Calculate a matrix which transforms from A's local space into
            // world space and then into B's local space
            Matrix transformAToB = transformA * Matrix.Invert(transformB);

            // For each row of pixels in A
            for (int yA = 0; yA < heightA; yA++)
            {
                // For each pixel in this row
                for (int xA = 0; xA < widthA; xA++)
                {
                    // Transform this pixel from A's local space into B's local space
                    Vector2 posInB = Vector2.Transform(new Vector2(xA, yA), transformAToB);

                    // Round to the nearest pixel
                    int xB = (int)Math.Round(posInB.X);
                    // Each pixel of A is mapped into B and rounded to the nearest pixel; pixels
                    // landing outside B are skipped.
                    int yB = (int)Math.Round(posInB.Y);

                    // If the pixel lies within the bounds of B
                    if (0 <= xB && xB < widthB &&
                        0 <= yB && yB < heightB)
                    {
                        // Get the colors of the overlapping pixels
                        Color colorA = dataA[xA + yA * widthA];
                        // Rows are widthB long, so dataB must hold widthB * heightB colours.
                        Color colorB = dataB[xB + yB * widthB];

                        // If both pixels are not completely transparent,
                        if (colorA.A != 0 && colorB.A != 0)
                        {
                            // then an intersection has been found
                            return true;
                        }
                    }
                }
            }

            // No intersection found
            return false;
        }

        /// <summary>
        /// update the background color
        /// </summary>
        private void updateBGColor()
        {
            // Each channel moves one step toward the target and stops on it, so the byte cannot
            // overflow.
            if (bgColor.R > targetBGColor.R)
            {
                bgColor.R--;
            }
            else if (bgColor.R < targetBGColor.R)
            {
                bgColor.R++;
            }
            if (bgColor.G > targetBGColor.G)
            {
                bgColor.G--;
            }
            else if (bgColor.G < targetBGColor.G)
            {
                bgColor.G++;
            }
            if (bgColor.B > targetBGColor.B)
            {
                bgColor.B--;
            }
            else if (bgColor.B < targetBGColor.B)
            {
                bgColor.B++;
            }
        }

        /// <summary>
        /// update the level background alpha value
        /// </summary>
        private void updateLevelAlpha()
        {
            // Steps 0.01 toward the setting each frame; a setting of 7 is reached in about 70
            // frames.
            if (levelAlpha < (StorageManager.settings.bgEffect / 10.0f))
            {
                levelAlpha += 0.01f;
            }
            if (levelAlpha > (StorageManager.settings.bgEffect / 10.0f))
            {
                levelAlpha -= 0.01f;
            }
            if (oldLevelAlpha > 0.0f)
            {
                oldLevelAlpha -= 0.01f;
                // Snapping to 0 below 0.01 ends the cross-fade cleanly, since Draw tests for a
                // value above 0.
                if (oldLevelAlpha < 0.01f)
                {
                    oldLevelAlpha = 0.0f;
                }
            }
        }

        /// <summary>
        /// update the enemy positions
        /// </summary>
        private void updateEnemies()
        {
            // Enemy-to-follower contact is measured between centres, so the follower's centre is
            // computed once per frame.
            Rectangle shieldRect = shield.getRectangle();
            float followerX = follower.Position.X + halfFollowerWidth;
            float followerY = follower.Position.Y + halfFollowerHeight;
            for (int i = 0; i < ENEMIES; i++)
            {
                GameObject tempEnemy = enemies[i];

                if (tempEnemy.Alive)
                {
                    // Only enemies that have finished spawning and are not removed can hit the
                    // shield or the follower.
                    if (!tempEnemy.Removed && tempEnemy.FrameCounter == 0)
                    {
                        if (tempEnemy.getRectangle().Intersects(shieldRect))
                        {
                            tempEnemy.Removed = true;
                            // A moving shield sends the enemy along its velocity; a shield at rest
                            // (both components under 0.01) just reverses the enemy.
                            tempEnemy.Direction = (Math.Abs(shield.Direction.X) < 0.01f && Math.Abs(shield.Direction.Y) < 0.01f) ? -tempEnemy.Direction : Vector2.Normalize(shield.Direction);
                            tempEnemy.setAngle();
                            enemyHitFrames = ENEMY_HIT_FRAMES;
                            // Shield hits score the current level's enemy points and reuse the
                            // first free popup slot.
                            ScoreManager.score += ScoreManager.enemyPoints[level];
                            scoreString = "Score " + ScoreManager.score.ToString().PadLeft(7, '0');
                            for (int j = 0; j < SCORE_STRINGS; j++)
                            {
                                if (scoreStringArray[j].AlphaCounter == 0)
                                {
                                    scoreStringArray[j].Message = ScoreManager.enemyPoints[level].ToString();
                                    scoreStringArray[j].Position = tempEnemy.Position;
                                    scoreStringArray[j].AlphaCounter = 255;
                                    break;
                                }
                            }
                            tempEnemy.RemovedCounter = REMOVE_COUNTER;
                            tempEnemy.RemovedCounterFrames = REMOVE_COUNTER_FRAMES;
                            playRemoved = true;
                            highFreqVibrationFrames = 3;
                        }
                        else
                        {
                            // Unhit enemies re-aim at the follower's top-left every frame.
                            tempEnemy.Direction = Vector2.Normalize(follower.Position - tempEnemy.Position);
                            tempEnemy.setAngle();
                            // Treats both sprites as circles: contact is a centre distance below
                            // the follower's half width plus the enemy's half width minus 1, using
                            // the current level's bitmap size.
                            if (getDistance(tempEnemy.Position.X + ImageManager.getEnemyBitmap(this.level).Width / 2, tempEnemy.Position.Y + ImageManager.getEnemyBitmap(this.level).Height / 2,
                                followerX, followerY) < halfFollowerWidth + (ImageManager.getEnemyBitmap(this.level).Width / 2) - 1)
                            {
                                toGameOver(gameOverString);
                                // Returns at once, so the enemies after this one are not advanced
                                // on the losing frame.
                                return;
                            }
                        }
                    }
                    // Removal timing: the counter drops by 1 every third frame, and after it
                    // reaches 0 two more frames pass before Alive is cleared, so starting from 22
                    // an enemy vanishes after 22 * 3 + 2 = 68 frames.
                    if (tempEnemy.RemovedCounterFrames != 0)
                    {
                        tempEnemy.RemovedCounterFrames -= 1;
                        if ((tempEnemy.RemovedCounterFrames == 0) && (tempEnemy.RemovedCounter == 0))
                            tempEnemy.Alive = false;
                    }
                    else if (tempEnemy.RemovedCounter > 0)
                    {
                        tempEnemy.RemovedCounter -= 1;
                        tempEnemy.RemovedCounterFrames = REMOVE_COUNTER_FRAMES;
                    }
                    if (tempEnemy.FrameCounter == 0)
                    {
                        // Removed enemies fly at a fixed speed; others use the level speed plus
                        // the mode offset, minus SLOW_DOWN during a slowdown.
                        tempEnemy.updatePosition((tempEnemy.Removed) ? REMOVED_ENEMY_SPEED : ((slowDownFrameCounter > 0) ? enemySpeed[level] + modeSpeed[StorageManager.settings.gameMode] - SLOW_DOWN : enemySpeed[level] + modeSpeed[StorageManager.settings.gameMode]), true);
                    }
                    tempEnemy.updateFrameCounter();
                }
            }
        }

        /// <summary>
        /// move the shield
        /// </summary>
        private void moveShield(GamePadState gamePadState)
        {
            // Shield speed and friction are chosen by the settings indices 0-2; higher speed comes
            // with lower friction.
            float[] moveSpeed = new float[] { 1.6f, 1.77f, 1.95f };
            float[] moveFriction = new float[] { 0.89f, 0.87f, 0.85f };
            float deltaMove = moveSpeed[StorageManager.settings.shieldSpeed];
            float deltaFriction = moveFriction[StorageManager.settings.shieldFriction];
            // The left stick wins; the right stick is read only when the left stick is exactly
            // centred.
            if (gamePadState.ThumbSticks.Left != Vector2.Zero)
            {
                shieldVelocity += ((gamePadState.ThumbSticks.Left * flipY) * deltaMove);
            }
            else
            {
                shieldVelocity += ((gamePadState.ThumbSticks.Right * flipY) * deltaMove);
            }
            // The D-pad adds 70% of the stick step on each pressed axis, on top of any stick
            // input.
            if (gamePadState.IsButtonDown(Buttons.DPadLeft))
            {
                shieldVelocity.X -= deltaMove * 0.7f;
            }
            if (gamePadState.IsButtonDown(Buttons.DPadRight))
            {
                shieldVelocity.X += deltaMove * 0.7f;
            }
            if (gamePadState.IsButtonDown(Buttons.DPadUp))
            {
                shieldVelocity.Y -= deltaMove * 0.7f;
            }
            if (gamePadState.IsButtonDown(Buttons.DPadDown))
            {
                shieldVelocity.Y += deltaMove * 0.7f;
            }
            // Moves first, then damps: at speed index 0 with full stick the velocity settles near
            // 12.9, so the shield moves about 14.5 pixels per frame.
            shield.Position += shieldVelocity;
            shieldVelocity *= deltaFriction;
            // The damped velocity becomes the shield's Direction, which updateEnemies uses to send
            // hit enemies off.
            shield.Direction = shieldVelocity;
            // Clamps the position to keep the bitmap inside the playfield; the velocity itself is
            // left unchanged.
            Vector2 tmp = shield.Position;
            if (shield.Position.Y < upEdge)
            {
                tmp.Y = upEdge;
            }
            if (shield.Position.Y > downEdge - ImageManager.ShieldBitmap.Height)
            {
                tmp.Y = downEdge - ImageManager.ShieldBitmap.Height;
            }
            if (shield.Position.X < leftEdge)
            {
                tmp.X = leftEdge;
            }
            if (shield.Position.X > rightEdge - ImageManager.ShieldBitmap.Width)
            {
                tmp.X = rightEdge - ImageManager.ShieldBitmap.Width;
            }
            shield.Position = tmp;
        }

        /// <summary>
        /// draw a screen filling shader source texture
        /// </summary>
        private void drawBGBitmap(SpriteBatch spriteBatch, float alphaValue, Texture2D bitmap)
        {
            // Immediate mode, so the effect pass applied below applies to this one draw.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            // The technique and both parameters are set on every call, because Draw uses this for
            // two backgrounds with different alphas in the same frame.
            ImageManager.BgEffect.CurrentTechnique = ImageManager.BgEffect.Techniques["bgTechnique"];
            // shaderCounter, between 0.025 and 0.285, is scaled by pi / 2 before it reaches the
            // shader.
            ImageManager.BgEffect.Parameters["counter"].SetValue(shaderCounter * MathHelper.PiOver2);
            ImageManager.BgEffect.Parameters["alpha"].SetValue(alphaValue);

            // Begin the first pass
            ImageManager.BgEffect.CurrentTechnique.Passes[0].Apply();

            // Draw the spriteBatch
            spriteBatch.Draw(bitmap, new Rectangle(0, 0, Allegory.SCREEN_WIDTH, Allegory.SCREEN_HEIGHT), Color.White);

            spriteBatch.End();
        }

        /// <summary>
        /// set the geometry for drawing the four targets
        /// </summary>
        public void setGeometry()
        {
            // Must run once the graphics device exists and before Draw reaches drawLines, which
            // reads basicEffect; vertex colouring is enabled so each line takes its colours from
            // pointList.
            vertexDeclaration = new VertexDeclaration(
                VertexPositionColor.VertexDeclaration.GetVertexElements());
            basicEffect = new BasicEffect(ScreenManager.SpriteBatch.GraphicsDevice);
            basicEffect.VertexColorEnabled = true;
            vertexBuffer = new VertexBuffer(ScreenManager.SpriteBatch.GraphicsDevice, typeof(VertexPositionColor), pointList.Length, BufferUsage.None);
        }
    }
}
