/*
 * Holds a display's position and size as four plain integers: x and y for the origin, and width
 * and height. None of the values are checked. The parameterless constructor gives an all-zero
 * rectangle, and each property reads and writes its own field directly.
 */
namespace Elnerex.UsageLog.Client.Environment
{
    /// <summary>
    /// Bounds of a display.
    /// </summary>
    public class BoundsInfo
    {
        #region Fields

        /// <summary>
        /// Values are stored exactly as set, and nothing keeps width or height non-negative.
        /// </summary>
        private int _x;
        private int _y;
        private int _width;
        private int _height;

        #endregion Fields

        #region Constructors

        public BoundsInfo()
            : this(0, 0, 0, 0)
        {
        }

        /// <summary>
        /// Negative or zero values are accepted as given, for example a display to the left of the
        /// primary one can have a negative x.
        /// </summary>
        public BoundsInfo(int x, int y, int width, int height)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        #endregion Constructors

        #region Properties

        public int X
        {
            get
            {
                return _x;
            }

            set
            {
                _x = value;
            }
        }

        public int Y
        {
            get
            {
                return _y;
            }

            set
            {
                _y = value;
            }
        }

        public int Width
        {
            get
            {
                return _width;
            }

            set
            {
                _width = value;
            }
        }

        public int Height
        {
            get
            {
                return _height;
            }

            set
            {
                _height = value;
            }
        }

        #endregion Properties
    }
}
