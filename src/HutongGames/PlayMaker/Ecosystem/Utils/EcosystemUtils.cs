using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Ecosystem.Utils {
    /// <summary>
    /// Possible target for proxy events
    /// </summary>
    public enum OwnerSelectionOptions
    {
        /// <summary>
        /// Owner is 0 in both enums, so an unassigned field targets the owner.
        /// </summary>
        Owner,
        SpecifyGameObject
    };

    /// <summary>
    /// Possible target for event forwarding
    /// </summary>
    public enum ProxyEventTarget
    {
        Owner,
        GameObject,
        BroadCastAll,
        FsmComponent
    };
}
