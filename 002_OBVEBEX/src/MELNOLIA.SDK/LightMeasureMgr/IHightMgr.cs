/*
 * Declares three delegate types, each taking a single message string.
 */
namespace MELNOLIA.SDK.LightMeasureMgr
{
    public delegate void DGShowWidth(string msg);
    public delegate void DGShowHigh(string msg);

    public delegate void DGShowMsg(string msg);
}
