#region File Description
//-----------------------------------------------------------------------------
// GameScreen.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace Allegory
{
    /// <summary>
    /// A screen is a single layer that has update and draw logic, and which can be combined with
    /// other layers to build up a menu system. The screen fades in when it is added, fades out
    /// when it is covered or exits, and is taken off the ScreenManager once it has faded out.
    /// </summary>
    public abstract class GameScreen
    {
        #region Fields
        /// <summary>
        /// How long the screen takes to fade on and off.
        /// </summary>
        static readonly TimeSpan transitionTime = TimeSpan.FromSeconds(0.5);

        /// <summary>
        /// 0 is fully on, 1 is fully off.
        /// </summary>
        float transitionPosition = 1;
        ScreenState screenState = ScreenState.TransitionOn;
        bool otherScreenHasFocus;
        #endregion

        #region Properties
        public ScreenManager ScreenManager { get; internal set; }

        /// <summary>
        /// The player this screen takes input from, or null for any player.
        /// </summary>
        public PlayerIndex? ControllingPlayer { get; internal set; }

        /// <summary>
        /// A popup does not cover the screens beneath it.
        /// </summary>
        public bool IsPopup { get; protected set; }

        /// <summary>
        /// Set by ExitScreen: the screen is fading off and goes away once it is off.
        /// </summary>
        public bool IsExiting { get; protected internal set; }

        public ScreenState ScreenState
        {
            get { return screenState; }
        }

        /// <summary>
        /// True while the screen has the focus and is fading on or fully on.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return !otherScreenHasFocus &&
                       (screenState == ScreenState.TransitionOn || screenState == ScreenState.Active);
            }
        }

        /// <summary>
        /// 255 when the screen is fully on, 0 when it is fully off.
        /// </summary>
        public byte TransitionAlpha
        {
            get { return (byte)(255 - transitionPosition * 255); }
        }
        #endregion

        #region Initialization
        public virtual void LoadContent() { }

        public virtual void UnloadContent() { }
        #endregion

        #region Update and Draw
        /// <summary>
        /// Runs the transition. Unlike HandleInput, this is called whatever the screen's state.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                      bool coveredByOtherScreen)
        {
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (IsExiting)
            {
                screenState = ScreenState.TransitionOff;
                if (!UpdateTransition(gameTime, 1))
                {
                    ScreenManager.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen)
            {
                screenState = UpdateTransition(gameTime, 1) ? ScreenState.TransitionOff : ScreenState.Hidden;
            }
            else
            {
                screenState = UpdateTransition(gameTime, -1) ? ScreenState.TransitionOn : ScreenState.Active;
            }
        }

        /// <summary>
        /// Moves the transition position towards off (1) or on (-1); false once it got there.
        /// </summary>
        bool UpdateTransition(GameTime gameTime, int direction)
        {
            float delta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / transitionTime.TotalMilliseconds);

            transitionPosition += delta * direction;

            if (transitionPosition <= 0 || transitionPosition >= 1)
            {
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only called on the screen that has the focus.
        /// </summary>
        public virtual void HandleInput(InputState input) { }

        public virtual void Draw(GameTime gameTime) { }
        #endregion

        #region Public Methods
        /// <summary>
        /// Fades the screen off; Update hands it to ScreenManager.RemoveScreen once it is off.
        /// </summary>
        public void ExitScreen()
        {
            IsExiting = true;
        }
        #endregion
    }
}
