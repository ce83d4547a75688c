/*
 * Collects a snapshot of the client's environment from two sources. Initialize builds the
 * machine-side parts: operating system, physical memory, hard disks, video and MindManager. The
 * Set methods take the parts that a COM caller fills in and passes through their interfaces. Each
 * part is held in its own field and exposed through a read-write property. The Set methods keep a
 * part only when it is this library's concrete class; any other implementation of the interface is
 * stored as null.
 */
using System.Runtime.InteropServices;

namespace Elnerex.UsageLog.Client.Environment
{
    /// <summary>
    /// Environment of the client: what the machine tells (Initialize) and the parts that the COM client sets.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("E0C46E4A-0995-43B6-8B50-4BE48C6FFF42")]
    [ProgId("Elnerex.Library.EnvironmentInfo")]
    public class EnvironmentInfo : IEnvironmentInfo
    {
        #region Fields

        /// <summary>
        /// The first five fields are filled by Initialize. The rest are filled only by the Set
        /// methods or the property setters, and they stay null until then.
        /// </summary>
        private OperatingSystemInfo _operatingSystem;
        private PhysicalMemoryInfo _physicalMemory;
        private HardDiskInfo _hardDisks;
        private VideoInfo _video;
        private MindManagerInfo _mindManager;
        private AddInsInfo _addIns;
        private QatInfo _qat;
        private RibbonInfo _ribbon;
        private TaskPaneInfo _taskPane;
        private WindowInfo _window;
        private PanAndZoomInfo _panAndZoom;
        private PurchasedStatusInfo _purchasedStatus;
        private AutomaticSignInInfo _automaticSignIn;

        #endregion Fields

        #region Public Methods

        /// <summary>
        /// Calling Initialize again replaces each machine-side part with a fresh object and leaves
        /// the parts set by the client alone.
        /// </summary>
        public void Initialize()
        {
            // Each part has its own try block, so a failure in one does not stop the ones after
            // it. The new object is assigned before its Initialize runs, so after a failure the
            // field holds that object in whatever state it reached.
            try
            {
                _operatingSystem = new OperatingSystemInfo();
                _operatingSystem.Initialize();
            }
            catch
            {
                // no worry, not fatal
            }

            try
            {
                _physicalMemory = new PhysicalMemoryInfo();
                _physicalMemory.Initialize();
            }
            catch
            {
                // no worry, not fatal
            }

            try
            {
                _hardDisks = new HardDiskInfo();
                _hardDisks.Initialize();
            }
            catch
            {
                // no worry, not fatal
            }

            try
            {
                _video = new VideoInfo();
                _video.Initialize();
            }
            catch
            {
                // no worry, not fatal
            }

            try
            {
                _mindManager = new MindManagerInfo();
                _mindManager.Initialize();
            }
            catch
            {
                // no worry, not fatal
            }
        }

        /// <summary>
        /// The as cast turns null, or any IAddInsInfo that is not an AddInsInfo, into null. That
        /// null replaces the earlier value and no exception is thrown.
        /// </summary>
        public void SetAddIns(IAddInsInfo addIns)
        {
            _addIns = addIns as AddInsInfo;
        }

        public void SetQat(IQatInfo qat)
        {
            _qat = qat as QatInfo;
        }

        public void SetRibbon(IRibbonInfo ribbon)
        {
            _ribbon = ribbon as RibbonInfo;
        }

        public void SetTaskPane(ITaskPaneInfo taskPane)
        {
            _taskPane = taskPane as TaskPaneInfo;
        }

        public void SetWindow(IWindowInfo window)
        {
            _window = window as WindowInfo;
        }

        public void SetPanAndZoom(IPanAndZoomInfo panAndZoom)
        {
            _panAndZoom = panAndZoom as PanAndZoomInfo;
        }

        public void SetPurchasedStatus(IPurchasedStatusInfo purchasedStatus)
        {
            _purchasedStatus = purchasedStatus as PurchasedStatusInfo;
        }

        /// <summary>
        /// This follows the same pattern as the other Set methods, so an implementation from
        /// elsewhere is dropped as null.
        /// </summary>
        public void SetAutomaticSignIn(IAutomaticSignInInfo automaticSignIn)
        {
            _automaticSignIn = automaticSignIn as AutomaticSignInInfo;
        }

        #endregion Public Methods

        #region Properties

        /// <summary>
        /// The property setters skip both Initialize and the type checks of the Set methods, and
        /// store whatever is assigned.
        /// </summary>
        public OperatingSystemInfo OperatingSystem
        {
            get
            {
                return _operatingSystem;
            }

            set
            {
                _operatingSystem = value;
            }
        }

        public PhysicalMemoryInfo PhysicalMemory
        {
            get
            {
                return _physicalMemory;
            }

            set
            {
                _physicalMemory = value;
            }
        }

        public HardDiskInfo HardDisks
        {
            get
            {
                return _hardDisks;
            }

            set
            {
                _hardDisks = value;
            }
        }

        public VideoInfo Video
        {
            get
            {
                return _video;
            }

            set
            {
                _video = value;
            }
        }

        public MindManagerInfo MindManager
        {
            get
            {
                return _mindManager;
            }

            set
            {
                _mindManager = value;
            }
        }

        /// <summary>
        /// The setter takes the concrete type directly, while SetAddIns takes the interface that
        /// COM callers hold.
        /// </summary>
        public AddInsInfo AddIns
        {
            get
            {
                return _addIns;
            }

            set
            {
                _addIns = value;
            }
        }

        public QatInfo Qat
        {
            get
            {
                return _qat;
            }

            set
            {
                _qat = value;
            }
        }

        public RibbonInfo Ribbon
        {
            get
            {
                return _ribbon;
            }

            set
            {
                _ribbon = value;
            }
        }

        public TaskPaneInfo TaskPane
        {
            get
            {
                return _taskPane;
            }

            set
            {
                _taskPane = value;
            }
        }

        public WindowInfo Window
        {
            get
            {
                return _window;
            }

            set
            {
                _window = value;
            }
        }

        public PanAndZoomInfo PanAndZoom
        {
            get
            {
                return _panAndZoom;
            }

            set
            {
                _panAndZoom = value;
            }
        }

        public PurchasedStatusInfo PurchasedStatus
        {
            get
            {
                return _purchasedStatus;
            }

            set
            {
                _purchasedStatus = value;
            }
        }

        public AutomaticSignInInfo AutomaticSignIn
        {
            get
            {
                return _automaticSignIn;
            }

            set
            {
                _automaticSignIn = value;
            }
        }

        #endregion Properties
    }
}
