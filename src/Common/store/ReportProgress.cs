/*
 * Callback type that passes a single integer progress value and returns nothing.
 */
namespace TorreLor.Client.Common.store
{
    public delegate void ReportProgress(int progress);
}
