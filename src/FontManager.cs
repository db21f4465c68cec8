using Microsoft.Xna.Framework.Graphics;

namespace Allegory
{
    class FontManager
    {
        /// <summary>
        /// One-character strings named for gamepad controls, running as consecutive characters from
        /// space through hyphen.
        /// </summary>
        public const string LEFT_THUMBSTICK = " ";
        public const string DIRECTIONAL_PAD = "!";
        public const string RIGHT_THUMBSTICK = "\"";
        public const string BACK = "#";
        public const string GUIDE = "$";
        public const string START = "%";
        public const string X = "&";
        public const string A = "'";
        public const string Y = "(";
        public const string B = ")";
        public const string RIGHT_SHOULDER = "*";
        public const string RIGHT_TRIGGER = "+";
        public const string LEFT_TRIGGER = ",";
        public const string LEFT_SHOULDER = "-";

        private static SpriteFont font1;
        private static SpriteFont font2;
        private static SpriteFont font3;
        private static SpriteFont font4;
        private static SpriteFont font5;
        private static SpriteFont controllerFont;

        public static SpriteFont menuEntryFont;
        public static SpriteFont menuTitleFont;
        public static SpriteFont menuHintFont;

        public static SpriteFont messageFont;
        public static SpriteFont hiScoreTitleFont ;
        public static SpriteFont hiScoreFont;

        public static SpriteFont mainMenuFont;
        
        public static SpriteFont titleFont;
        public static SpriteFont copyrightFont;
        public static SpriteFont statusFont;


        /// <summary>
        /// The numbered fields are stored first because the role assignments below read those
        /// fields, not the parameters. font1 is stored and exposed through Font1, but no role field
        /// points at it.
        /// </summary>
        public static void init(SpriteFont _controllerFont,SpriteFont _font1,SpriteFont _font2,SpriteFont _font3,
            SpriteFont _font4,SpriteFont _font5)
        {
            controllerFont = _controllerFont;
            font1 = _font1;
            font2 = _font2;
            font3 = _font3;
            font4 = _font4;
            font5 = _font5;

            // Roles that share font2 hold the same reference, so one of them cannot be restyled
            // alone without loading another font and assigning it here.
            menuEntryFont = font2;
            menuTitleFont = font2;
            menuHintFont = font5;

            messageFont = font2;
            hiScoreTitleFont = font2;
            hiScoreFont = font2;

            mainMenuFont = font2;

            titleFont = font3;
            copyrightFont = font5; 
            statusFont = font4;

        }

        /// <summary>
        /// Getter-only properties, so callers cannot replace a font after init; they return null if
        /// init has not run.
        /// </summary>
        public static SpriteFont Font1
        {
            get { return font1; }
        }

        public static SpriteFont Font2
        {
            get { return font2; }
        }

        public static SpriteFont Font3
        {
            get { return font3; }
        }

        public static SpriteFont Font4
        {
            get { return font4; }
        }

        public static SpriteFont Font5
        {
            get { return font5; }
        }

        public static SpriteFont ControllerFont
        {
            get { return controllerFont; }
        }

    }
}
