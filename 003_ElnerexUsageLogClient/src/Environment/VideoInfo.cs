/*
 * Captures the layout of every attached screen for logging. Initialize walks Screen.AllScreens and
 * stores one Display per screen with its bounds, colour depth and primary flag. Display is a plain
 * holder that VideoInfo fills and exposes through its Displays list.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Elnerex.UsageLog.Client.Environment
{
    public class VideoInfo
    {
        #region Fields

        private List<Display> _displays;

        #endregion Fields

        #region Constructors

        public VideoInfo()
        {
            // Null rather than empty until Initialize runs, so anything reading Displays on a
            // default instance sees null.
            _displays = null;
        }

        public VideoInfo(List<Display> displays)
        {
            // Copies the list so that later changes to the caller's list do not alter this one.
            // The Display objects themselves are shared, and a null argument makes the List
            // constructor throw.
            _displays = new List<Display>(displays);
        }

        #endregion Constructors

        #region Public Methods

        public void Initialize()
        {
            // Each call builds a fresh list, which drops the displays from an earlier run instead
            // of appending to them. With two monitors the list ends with two entries, in the order
            // AllScreens returns them.
            _displays = new List<Display>();

            foreach (Screen screen in Screen.AllScreens)
            {
                System.Drawing.Rectangle bounds = screen.Bounds;
                _displays.Add(new Display(new BoundsInfo(bounds.X, bounds.Y, bounds.Width, bounds.Height), screen.BitsPerPixel, screen.Primary));
            }
        }

        #endregion Public Methods

        #region Properties

        public List<Display> Displays
        {
            get
            {
                return _displays;
            }

            set
            {
                _displays = value;
            }
        }

        #endregion Properties
    }

    public class Display
    {
        #region Fields

        private BoundsInfo _boundsInfo;
        private int _bitsPerPixel;
        private bool _primary;

        #endregion Fields

        #region Constructors

        public Display()
            : this(null, 0, false)
        {
        }

        public Display(BoundsInfo bounds, int bitsPerPixel, bool primary)
        {
            _boundsInfo = bounds;
            _bitsPerPixel = bitsPerPixel;
            _primary = primary;
        }

        #endregion Constructors

        #region Properties

        public BoundsInfo Bounds
        {
            get
            {
                return _boundsInfo;
            }

            set
            {
                _boundsInfo = value;
            }
        }

        public int BitsPerPixel
        {
            get
            {
                return _bitsPerPixel;
            }

            set
            {
                _bitsPerPixel = value;
            }
        }

        public bool Primary
        {
            get
            {
                return _primary;
            }

            set
            {
                _primary = value;
            }
        }

        #endregion Properties
    }
}
