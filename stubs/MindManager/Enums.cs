// Stand-in for MindManager's interop enumerations (only the values the add-ins name).
namespace Elnerex.MindManager.Interop
{
    public enum MmDirectory { mmDirectoryBase, mmDirMapDir }

    public enum MmFileDialogType { mmFileDialogSaveAs }

    public enum MmViewMode { mmViewModeMap }

    public enum MmRange { mmRangeAllTopics }

    public enum MmEventTime { }

    public enum MmDataContainerType { }
}
