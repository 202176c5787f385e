/*
 * When the local player starts, a Position still at 0 is replaced by the base slot index before
 * the UI is built. Reset does nothing, and the serialization overrides only delegate to the base
 * class.
 */
using UnityEngine;
using UnityEngine.Networking;
using MoreMountains.Tools;
using MoreMountains.HighroadEngine;

namespace HardCrash.Online
{
    public class OnlineLobbyPlayerHC : OnlineLobbyPlayer
    {
        public override void OnStartLocalPlayer()
        {
            base.OnStartLocalPlayer();

            if (this.Position == 0)
            {
                this.Position = base.slot;
            }

            this.InitUI();
        }

        public virtual void Reset()
        {

        }

        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            return base.OnSerialize(writer, forceAll);
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
        }
    }
}
