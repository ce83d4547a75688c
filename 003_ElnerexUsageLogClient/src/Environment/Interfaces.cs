/*
 * Declares the COM interfaces through which a client fills in the environment snapshot. There is
 * one small interface for each part only the client knows, plus IEnvironmentInfo, whose Initialize
 * gathers the machine's part and whose Set methods take the others. Each interface carries a fixed
 * GUID that COM callers bind to. Changing a GUID or the order of members breaks existing callers.
 */
using System.Runtime.InteropServices;

namespace Elnerex.UsageLog.Client.Environment
{
    /// <summary>
    /// COM interfaces of the environment parts that the client sets.
    /// </summary>
    [Guid("90F49263-464A-4A28-A65F-482B1F63F992")]
    public interface IAddInsInfo
    {
        /// <summary>
        /// Several parts carry both a Set method and a settable property of the same type, so COM
        /// callers can use either the method form or the property form.
        /// </summary>
        void SetAddIns(string[] addIns);

        string[] AddIns { get; set; }
    }

    [Guid("4938EC6C-F30B-484D-BA4E-827035A54737")]
    public interface IAutomaticSignInInfo
    {
        bool AutomaticSignIn { get; set; }
    }

    [Guid("6708DF67-C145-414B-939D-1F5D81CEBE99")]
    public interface IPanAndZoomInfo
    {
        bool Visible { get; set; }
    }

    [Guid("2E7D8F0B-353E-4EB7-8B5D-C16CE0EC1213")]
    public interface IPurchasedStatusInfo
    {
        bool PurchasedStatus { get; set; }
    }

    [Guid("D281FA2E-A25F-4266-89B8-3F029F55A145")]
    public interface IQatInfo
    {
        void SetContents(string[] contents);

        string[] Contents { get; set; }
    }

    [Guid("084B7493-0AE3-4B56-A006-B3AD1E3F2556")]
    public interface IRibbonInfo
    {
        /// <summary>
        /// IRibbonInfo and IWindowInfo have the same shape but are separate types with separate
        /// GUIDs, so one cannot be passed where the other is expected.
        /// </summary>
        void SetState(WindowState state);

        WindowState State { get; set; }
    }

    [Guid("64113FEC-5AC2-4F12-9F1A-B723125ECA49")]
    public interface ITaskPaneInfo
    {
        void SetActivePane(string activePane);

        string ActivePane { get; set; }
    }

    [Guid("0387861E-848F-486D-97BE-440D0A2F1853")]
    public interface IWindowInfo
    {
        void SetState(WindowState state);

        WindowState State { get; set; }
    }

    /// <summary>
    /// COM interface of EnvironmentInfo: the client fills the machine's part and sets the parts only it knows.
    /// </summary>
    [Guid("B8450EAF-07EE-40F2-885E-CE94267AEF23")]
    public interface IEnvironmentInfo
    {
        void Initialize();

        void SetAddIns(IAddInsInfo addIns);

        void SetQat(IQatInfo qat);

        void SetRibbon(IRibbonInfo ribbon);

        void SetTaskPane(ITaskPaneInfo taskPane);

        void SetWindow(IWindowInfo window);

        void SetPanAndZoom(IPanAndZoomInfo panAndZoom);

        void SetPurchasedStatus(IPurchasedStatusInfo purchasedStatus);

        void SetAutomaticSignIn(IAutomaticSignInInfo automaticSignIn);
    }
}
