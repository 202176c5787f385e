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

            // A Position of 0 counts as unassigned and takes the lobby slot index. InitUI runs
            // after this, so it sees the final value.
            if (this.Position == 0)
            {
                this.Position = base.slot;
            }

            this.InitUI();
        }

        public virtual void Reset()
        {

        }

        private void UNetVersion()
        {
        }

        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            bool flag1 = false;
            bool flag2 = base.OnSerialize(writer, forceAll);
            return flag1 | flag2;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
        }
    }
}
