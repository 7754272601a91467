using Unity.Netcode.Components;
using UnityEngine;

namespace Jankenbots.Prototype
{
    // Owner-authoritative NetworkTransform: the AVATAR's movement is
    // predicted locally and replicated by the CLIENT that owns it, instead of
    // the default server-authoritative model. This keeps the server from
    // snapping the owner back when the player moves into a collider (the bot,
    // a wall) before the server's state has caught up.
    [DisallowMultipleComponent]
    public class OwnerAuthNetworkTransform : NetworkTransform
    {
        /// <summary>
        /// Returning false hands authority to the owning client: its local transform changes are
        /// sent out rather than overridden by the server.
        /// </summary>
        protected override bool OnIsServerAuthoritative() => false;
    }
}
