/*
 * Two pull actions, Download and RepairFile, implicitly numbered 0 and 1.
 */
namespace Renroza.Core.Sync
{
    public enum EPullDownloadAction
    {
        Download,
        RepairFile
    }
}
