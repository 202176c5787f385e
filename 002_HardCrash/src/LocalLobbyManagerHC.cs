/*
 * Local lobby that, after the base Awake, registers one human in position 0 and three bots in
 * positions 1 to 3.
 */
namespace HardCrash
{
    using MoreMountains.HighroadEngine;

    public class LocalLobbyManagerHC : LocalLobbyManager
    {

        protected override void Awake()
        {
            base.Awake();

            int i = 0;

            this.AddPlayer(new LocalLobbyPlayer
            {
                Position = i,
                Name = "player" + (i + 1),
                VehicleName = "Twister",
                VehicleSelectedIndex = 0,
                IsBot = false
            });
            i++;

            // Because the counter i continues from 1, the bots are named bot2 to bot4 and take
            // VehicleSelectedIndex 1 to 3 with an empty vehicle name. The human uses "Twister" at
            // index 0.
            for (int j = 0; j < 3; j++)
            {
                this.AddPlayer(new LocalLobbyPlayer
                {
                    Position = i,
                    Name = "bot" + (i + 1),
                    VehicleName = string.Empty,
                    VehicleSelectedIndex = j + 1,
                    IsBot = true
                });
                i++;
            }
        }

        public virtual void Reset()
        {

        }
    }
}
