/*
 * Extends the engine's input manager with two more per-player actions, boost and snap, plus
 * release events for up and down. HandleKeyboardForPlayer reads Unity Input axes and buttons whose
 * names include the player number and forwards each press state to the matching handler. Boost and
 * snap only reach players that implement IActorInputHC. Each parameterless overload targets the
 * player stored under key 0 in _players and does nothing when there is none, so callers can drive
 * that player without holding a reference.
 */
namespace HardCrash
{
    using MoreMountains.HighroadEngine;
    using UnityEngine;

    public class InputManagerHC : InputManager
    {
        /// <summary>
        /// The new modifier hides the base Instance. The cast yields null when the singleton is a
        /// plain InputManager rather than this subclass.
        /// </summary>
        public static new InputManagerHC Instance { get { return _instance as InputManagerHC; } }


        protected override void HandleKeyboardForPlayer(int number, IActorInput p)
        {
            // Names follow "Player" + number + suffix; for example, number 1 gives
            // "Player1BoostAction". Each name has to be defined in Unity's input settings, or
            // Input.GetButton and Input.GetAxis throw.
            string mainAction = "Player" + number + "MainAction";
            string boostAction = "Player" + number + "BoostAction";
            string snapAction = "Player" + number + "SnapAction";
            string altAction = "Player" + number + "AltAction";
            string horizontalAxis = "Player" + number + "Horizontal";
            string verticalAxis = "Player" + number + "Vertical";

            HorizontalPosition(p, Input.GetAxis(horizontalAxis));
            VerticalPosition(p, Input.GetAxis(verticalAxis));

            // GetButton is true on every frame the button is held, GetButtonDown only on the press
            // frame and GetButtonUp only on the release frame. So on a press frame both the
            // Pressed and Down handlers run.
            if (Input.GetButton(mainAction)) { MainActionButtonPressed(p); }
            if (Input.GetButtonDown(mainAction)) { MainActionButtonDown(p); }
            if (Input.GetButtonUp(mainAction)) { MainActionButtonReleased(p); }

            if (Input.GetButton(altAction)) { AltActionButtonPressed(p); }
            if (Input.GetButtonDown(altAction)) { AltActionButtonDown(p); }
            if (Input.GetButtonUp(altAction)) { AltActionButtonReleased(p); }

            // Players that implement only IActorInput still get movement, main and alt actions,
            // but never boost or snap.
            var playerHC = p as IActorInputHC;
            if (playerHC != null)
            {
                if (Input.GetButton(boostAction)) { BoostActionButtonPressed(playerHC); }
                if (Input.GetButtonDown(boostAction)) { BoostActionButtonDown(playerHC); }
                if (Input.GetButtonUp(boostAction)) { BoostActionButtonReleased(playerHC); }

                if (Input.GetButton(snapAction)) { SnapActionButtonPressed(playerHC); }
                if (Input.GetButtonDown(snapAction)) { SnapActionButtonDown(playerHC); }
                if (Input.GetButtonUp(snapAction)) { SnapActionButtonReleased(playerHC); }
            }
        }

        /// <summary>
        /// Up and down releases go to any IActorInput with no IActorInputHC check, and
        /// HandleKeyboardForPlayer never calls them.
        /// </summary>
        public virtual void UpButtonReleased()
        {
            if (_players.ContainsKey(0))
            {
                UpButtonReleased(_players[0]);
            }
        }

        public virtual void UpButtonReleased(IActorInput p)
        {
            p.UpReleased();
        }

        public virtual void DownButtonReleased()
        {
            if (_players.ContainsKey(0))
            {
                DownButtonReleased(_players[0]);
            }
        }

        public virtual void DownButtonReleased(IActorInput p)
        {
            p.DownReleased();
        }

        /// <summary>
        /// This and the remaining parameterless overloads share one pattern. Look up player 0, cast
        /// it to IActorInputHC, and skip silently when it is missing or only of the base type.
        /// </summary>
        public virtual void BoostActionButtonDown()
        {
            if (_players.ContainsKey(0))
            {
                var player = _players[0] as IActorInputHC;
                if (player != null)
                {
                    BoostActionButtonDown(player);
                }
            }
        }

        public virtual void BoostActionButtonDown(IActorInputHC p)
        {
            p.BoostActionDown();
        }

        public virtual void BoostActionButtonReleased()
        {
            if (_players.ContainsKey(0))
            {
                var player = _players[0] as IActorInputHC;
                if (player != null)
                {
                    BoostActionButtonReleased(player);
                }
            }
        }

        public virtual void BoostActionButtonReleased(IActorInputHC p)
        {
            p.BoostActionReleased();
        }

        public virtual void BoostActionButtonPressed()
        {
            if (_players.ContainsKey(0))
            {
                var player = _players[0] as IActorInputHC;
                if (player != null)
                {
                    BoostActionButtonPressed(player);
                }
            }
        }

        public virtual void BoostActionButtonPressed(IActorInputHC p)
        {
            p.BoostActionPressed();
        }

        public virtual void SnapActionButtonDown()
        {
            if (_players.ContainsKey(0))
            {
                var player = _players[0] as IActorInputHC;
                if (player != null)
                {
                    SnapActionButtonDown(player);
                }
            }
        }

        public virtual void SnapActionButtonDown(IActorInputHC p)
        {
            p.SnapActionDown();
        }

        public virtual void SnapActionButtonReleased()
        {
            if (_players.ContainsKey(0))
            {
                var player = _players[0] as IActorInputHC;
                if (player != null)
                {
                    SnapActionButtonReleased(player);
                }
            }
        }

        public virtual void SnapActionButtonReleased(IActorInputHC p)
        {
            p.SnapActionReleased();
        }

        public virtual void SnapActionButtonPressed()
        {
            if (_players.ContainsKey(0))
            {
                var player = _players[0] as IActorInputHC;
                if (player != null)
                {
                    SnapActionButtonPressed(player);
                }
            }
        }

        public virtual void SnapActionButtonPressed(IActorInputHC p)
        {
            p.SnapActionPressed();
        }
    }
}
