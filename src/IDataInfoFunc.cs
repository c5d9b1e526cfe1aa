/*
 * Extension helpers over an IDataInfo's ManageFlag bit set: one ORs a flag in, the other tests it.
 */
using Library;

public static class IDataInfoFunc {
    public static void AddManageFlag(this cPreferenceManager.IDataInfo info, cPreferenceManager.eFlag flag) {
        info.ManageFlag |= flag;
    }
    public static bool IsManageFlag(this cPreferenceManager.IDataInfo info, cPreferenceManager.eFlag flag) {
        return info.ManageFlag.HasFlag(flag);
    }
}
