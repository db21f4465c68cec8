/*
 * Holds one moving sprite's position, heading and bookkeeping, and moves it each frame inside a
 * rectangle of limits, bouncing off the edges. The heading is kept twice: as an angle, where 0
 * points up the screen and positive angles turn clockwise, and as a unit direction vector derived
 * from it by getNewDirection. updatePosition reflects the angle on each wall hit and rebuilds the
 * direction, so the two stay in step; code that assigns Direction directly must call setAngle
 * afterwards. setValues reinitializes all state, so one instance can be set up again after the
 * default constructor leaves it not alive.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Allegory
{
    class GameObject
    {
        private Vector2 position;
        private Vector2 direction;
        private int frameCounter;
        private float angle;

        private bool removed;
        private int removedCounter;
        private int removedCounterFrames;
        private Color color;
        private float spin;
        private int level;
        private bool alive;

        private int width;
        private int height;



        private int leftLimit;
        private int rightLimit;
        private int upLimit;
        private int downLimit;

        public GameObject( )
        {
            // An object built this way stays not alive, with a zero direction, until setValues is
            // called.
            alive = false;
        }

        public GameObject(Vector2 position, float angle, int frameCounter, int width, int height,
                int leftLimit, int rightLimit, int upLimit, int downLimit, Color color, float spin, int level)
        {
            setValues(position, angle, frameCounter, width, height, leftLimit, rightLimit, upLimit, downLimit, color, spin, level);
        }

        /// <summary>
        /// Clears the removal flag and counters and marks the object alive. The angle must be
        /// stored before getNewDirection runs, because the direction is computed only from it.
        /// </summary>
        public void setValues(Vector2 position, float angle, int frameCounter, int width, int height,
              int leftLimit, int rightLimit, int upLimit, int downLimit, Color color, float spin, int level)
        {
            this.position = position;
            this.frameCounter = frameCounter;
            this.width = width;
            this.height = height;
            this.leftLimit = leftLimit;
            this.rightLimit = rightLimit;
            this.upLimit = upLimit;
            this.downLimit = downLimit;
            this.angle = angle;
            this.removed = false;
            this.removedCounter = 0;
            this.removedCounterFrames = 0;
            this.color = color;
            this.spin = spin;
            this.level = level;
            alive = true;

            getNewDirection();
        }

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Vector2 Direction
        {
            get { return direction; }
            set { direction = value; }
        }

        public int FrameCounter
        {
            get { return frameCounter; }
            set { frameCounter = value; }
        }

        public int RemovedCounter
        {
            get { return removedCounter; }
            set { removedCounter = value; }
        }

        public int RemovedCounterFrames
        {
            get { return removedCounterFrames; }
            set { removedCounterFrames = value; }
        }

        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        public float Spin
        {
            get { return spin; }
            set { spin = value; }
        }

        public int Level
        {
            get { return level; }
          
        }

        public bool Alive
        {
            get { return alive; }
            set { alive = value; }
        }

        public bool Removed
        {
            get { return removed; }
            set { removed = value; }
        }

        /// <summary>
        /// Moves by direction times speed, then clamps the object's rectangle inside the limits and
        /// returns true if any edge was hit during this call; a corner hit can apply two
        /// reflections in one call.
        /// </summary>
        public bool updatePosition(float speed, bool rebound)
        {
            bool bounce = false;

           
            // update position
            position += direction * speed;

            // The right and bottom limits are offset by width and height so the whole rectangle
            // stays inside, not just its top-left corner.
            if (position.X > (rightLimit - width))
            {
                position.X = rightLimit - width;
                bounce = true;
                
                // Negating the angle mirrors the direction's X: for angle π/4 the direction (0.71,
                // -0.71) becomes (-0.71, -0.71).
                angle = -angle;
                getNewDirection();

            }

            if (position.X < (leftLimit))
            {
                position.X = leftLimit;
                bounce = true;
                
                angle = -angle;
                getNewDirection();

            }

            if (position.Y < upLimit)
            {
                
                    position.Y = upLimit;
                    bounce = true;
                    // Reflecting off a horizontal wall maps angle a to π - a or -π - a. Both flip
                    // the direction's Y, and the branch keeps the result within -π to π. Example:
                    // a = π/4, moving up-right, becomes 3π/4, moving down-right; a = -π/4 becomes
                    // -3π/4.
                    if (angle > 0)
                        angle = (float)Math.PI - angle;
                    else
                        angle = -(float)Math.PI - angle;

                    getNewDirection();
                   

             }
            if (position.Y > (downLimit - height))
            {
                 
                    position.Y = downLimit - height;
                    bounce = true;
                    // Same Y reflection as at the top edge, with the branch chosen by sign so the
                    // angle stays within -π to π.
                    if (angle < 0)
                        angle = -(float)Math.PI - angle;
                    else
                        angle = (float)Math.PI - angle;
 
                    getNewDirection();

                 
            }

            return bounce;
        }


        /// <summary>
        /// Counts frameCounter down by one and returns true only on the call that brings it to
        /// zero. Once it is at zero it stays there, and later calls return false. Example: starting
        /// at 2, the first call returns false and the second returns true.
        /// </summary>
        public bool updateFrameCounter()
        {
            bool done = false;

            if (frameCounter != 0)
            {
                frameCounter--;
                if (frameCounter == 0)
                {
                    done = true;
                }


            }

            return done;

        }


        /// <summary>
        /// Rotating the up vector (0, -1) by the angle about Z gives (sin a, -cos a): angle 0
        /// points up, and π/2 points right along +X.
        /// </summary>
        public void getNewDirection()
        {
            Vector2 directionOrg = new Vector2(0, -1);
            Matrix rotation = Matrix.CreateRotationZ(angle);

            direction = Vector2.Transform(directionOrg, rotation);



        }


        public Rectangle getRectangle()
        {
            // Position is truncated to whole pixels for the rectangle.
            return new Rectangle((int)position.X, (int)position.Y, width, height);


        }

        /// <summary>
        /// Inverse of getNewDirection, recovering the angle from the current direction; for
        /// example, direction (1, 0) gives atan2(1, 0) = π/2. Without this call after Direction is
        /// assigned from outside, later bounces would reflect a stale angle.
        /// </summary>
        public void setAngle()
        {
            angle = (float)Math.Atan2(direction.X, -direction.Y);

        }

    }

}
