#region File Description
//-----------------------------------------------------------------------------
// ImageManager.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace Allegory
{
    /// <summary>
    /// Holds the shared textures, the background effect and the palette colours in static fields.
    /// Every texture getter returns null, and each texture-data getter returns null, until init has
    /// run, so init must be called before anything reads them.
    /// </summary>
    class ImageManager
    {
        /// <summary>
        /// Flat copies of the follower and target pixels, one Color per pixel in row order. They
        /// are filled by init and are not refreshed if the textures change later.
        /// </summary>
        private static Color[] targetTextureData, followerTextureData;
        private static Texture2D titleBitmap, blankTexture, followerBitmap, targetBitmap, shieldBitmap, arrowBitmap, logoBitmap;
        private static Effect bgEffect;


        /// <summary>
        /// Returns the stored array itself rather than a copy, so a caller that writes an element
        /// changes what every other caller sees.
        /// </summary>
        public static Texture2D[] LevelBitmap
        {
            get { return levelBitmap; }
        }

        public static Texture2D TitleBitmap
        {
            get { return titleBitmap; }
        }

        public static Texture2D BlankTexture
        {
            get { return blankTexture; }
        }

        public static Texture2D FollowerBitmap
        {
            get { return followerBitmap; }
        }

        public static Texture2D TargetBitmap
        {
            get { return targetBitmap; }
        }

        /// <summary>
        /// Indexes the array given to init directly, with no bounds check. A level outside that
        /// array throws IndexOutOfRangeException. ScreenManager.LoadContent passes ten textures, so
        /// the valid levels there are 0 to 9.
        /// </summary>
        public static Texture2D getEnemyBitmap(int level)
        {
            return enemyBitmap[level];
        }

        public static Texture2D ShieldBitmap
        {
            get { return shieldBitmap; }
        }

        public static Texture2D LogoBitmap
        {
            get { return logoBitmap; }
        }

        public static Color[] TargetTextureData
        {
            get { return targetTextureData; }
        }

        public static Color[] FollowerTextureData
        {
            get { return followerTextureData; }
        }

        public static Texture2D ArrowBitmap
        {
            get { return arrowBitmap; }
        }

        public static Effect BgEffect
        {
            get { return bgEffect; }
        }
        /// <summary>
        /// Both ten-slot arrays start out holding only null elements. init replaces each array as a
        /// whole with the caller's array, so their length after init is whatever the caller passed.
        /// </summary>
        private static Texture2D[] levelBitmap = new Texture2D[10];
        private static Texture2D[] enemyBitmap = new Texture2D[10];
        /// <summary>
        /// A Color built from four numbers takes the fourth as alpha, so the dialog and play-field
        /// colours are translucent. The colours built from three numbers are opaque. These fields
        /// are public and writable, so any code can retint them.
        /// </summary>
        public static Color shieldColor = new Color(50, 100, 170);
        public static Color dialogBGColor = new Color(60, 120, 210, 240);
        public static Color menuEntrySelectedColor = new Color(140, 210, 210);
        public static Color menuEntryColor = Color.White;
        public static Color hiScoreTitleColor = new Color(181, 224, 255);
        public static Color hiScoreColor = new Color(10, 40, 80);
        public static Color newHiScoreColor = Color.Yellow;
        public static Color playFieldColor = new Color(190, 190, 190, 40);
        public static Color titleBGColor = new Color(122, 179, 255);
        public static Color statusColor = new Color(255, 215, 0);
        public static Color hintColor = new Color(193, 255, 219);
        /// <summary>
        /// Ten background colours in a fixed order.
        /// </summary>
        public static Color[] bgColors = new Color[]{new Color(82, 174, 187),
                new Color(112, 166, 121), new Color(80, 131, 186),
                new Color(104, 104, 102), new Color(160, 152, 106),
                new Color(145, 175, 183), new Color(131, 156, 207),
                new Color(150, 147, 195), new Color(190, 165, 135),
                new Color(180, 134, 84)};
        /// <summary>
        /// Stores references to the given assets without copying them. The follower and target
        /// textures must be non-null and loaded, because their sizes and pixels are read here. The
        /// other arguments are kept as given, null included.
        /// </summary>
        public static void init(Texture2D[] _levelBitmap,
            Texture2D _titleBitmap,
            Texture2D _blankTexture,
            Texture2D _followerBitmap,
            Texture2D _targetBitmap,
            Texture2D[] _enemyBitmap,
            Texture2D _shieldBitmap,
            Effect _bgEffect,
            Texture2D _arrowBitmap,
            Texture2D _logoBitmap)
        {
            titleBitmap = _titleBitmap;
            levelBitmap = _levelBitmap;
            blankTexture = _blankTexture;
            followerBitmap = _followerBitmap;
            // The buffer length is Width times Height, which is exactly what GetData fills for the
            // whole texture. For example, a 32 by 32 texture gives 1024 entries.
            followerTextureData = new Color[followerBitmap.Width * followerBitmap.Height];
            followerBitmap.GetData(followerTextureData);
            enemyBitmap = _enemyBitmap;
            targetBitmap = _targetBitmap;
            targetTextureData = new Color[targetBitmap.Width * targetBitmap.Height];
            targetBitmap.GetData(targetTextureData);
            shieldBitmap = _shieldBitmap;
            logoBitmap = _logoBitmap;
            arrowBitmap = _arrowBitmap;
            bgEffect = _bgEffect;
        }

    }
}
