namespace HardCrash
{
    using MoreMountains.HighroadEngine;

    /// <summary>
    /// A player's input with the boost and snap buttons beside the engine's own.
    /// </summary>
    public interface IActorInputHC : IActorInput
    {
        void BoostActionPressed();
        void BoostActionDown();
        void BoostActionReleased();
        void SnapActionPressed();
        void SnapActionDown();
        void SnapActionReleased();
    }
}
