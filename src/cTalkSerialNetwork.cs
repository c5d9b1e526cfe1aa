/*
 * Sends queued API requests one at a time, in the order they were added. Each request is first
 * stored in save data as an uncompleted API and its id is kept in `uapiIds`. `Update` posts the
 * request at the head of the queue, and `Notify` removes it from both the save data and the list
 * once the connection finishes.
 */
using System.Collections.Generic;
using System.Linq;
using VIPNetworkAPI;

public class cTalkSerialNetwork : cMonoBehaviourEx
{
    List<int> uapiIds = new List<int>();
    bool connecting;
    // The head's request met a network or server error: the queue waits for a retry's answer and
    // stops holding the scene; the save data keeps the requests for the next start.
    bool failed;

    public void Add(APIObject api)
    {
        // The save-data entry and the local id are added in the same transaction, so the queue
        // order matches the order of the `Add` calls.
        Utils.SaveSystemTransaction(data =>
        {
            var uapiId = data.AddUncompleteAPI(api);
            uapiIds.Add(uapiId);
        }, true);
    }

    /// <summary>
    /// Reports pending work while a request is running or queued, but not after a network error.
    /// </summary>
    public bool HasItem()
    {
        return !failed && (connecting || uapiIds.Count > 0);
    }

    protected override void Update()
    {
        base.Update();

        if (!connecting && !failed && uapiIds.Count > 0)
        {
            // Only the head is posted, and `connecting` blocks the next post until `Notify` clears
            // it.
            var api = cSystem.PrefMgr.SaveData.GetUncompleteAPI(uapiIds.First());
            if (api != null)
            {
                connecting = true;
                cSystem.VIPServerMgr.Post(this, api, cVIPServerConnectManager.AutoIndicator.Show, true, false);
            }
            else
            {
                // If the stored request is gone, its id is dropped so that the queue can move on
                // to the next one.
                Log.Error("lost uncomplete api");
                uapiIds.RemoveAt(0);
            }
        }
    }

    public override bool Notify(cMonoBehaviourEx subject)
    {
        // A finished connection removes the head id and clears both flags, so `Update` posts the
        // next request.
        VIPNetworkHelper.EachConnectFinishSubject(subject, responses =>
        {
            Utils.SaveSystemTransaction(data =>
            {
                if (uapiIds.Count > 0)
                {
                    data.RemoveUncompleteAPI(uapiIds.First());
                    uapiIds.RemoveAt(0);
                }
                else
                {
                    Log.Error("lost uncomplete api id");
                }
            }, true);
            connecting = false;
            failed = false;
        });
        if (VIPNetworkHelper.AnyNetwotkError(subject, n => true))
        {
            failed = true;
        }

        Utils.SendToSceneOnNetworkError(subject);

        return base.Notify(subject);
    }
}
