/*
 * Extension methods on cScene.ErrorHandle. HasRequest<T> checks whether any network error in the
 * handle's reason subject is of type T, and ToTitle sets the handle to transition to the title.
 */
using Library;
using Library.DesignPattern;
using static Library.Common.cnxDefine;
using VIPNetworkAPI;

public static class ErrorHandleExtension {
    public static bool HasRequest<T>(this cScene.ErrorHandle errorHandle)
    {
        // A handle with no reason subject never matches.
        if (errorHandle.reasonSubject == null)
        {
            return false;
        }

        return VIPNetworkHelper.AnyNetwotkError(errorHandle.reasonSubject, e => e is T);
    }
    
    public static void ToTitle(this cScene.ErrorHandle errorHandle)
    {
        errorHandle.useTransition = true;
        errorHandle.transitionButtonCaption = "button_title";
        errorHandle.transitionName = cPlayMaker.ERROR_TO_TITLE;
    }
}
