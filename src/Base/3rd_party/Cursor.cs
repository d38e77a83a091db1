/*
 * Per-player pointer component that moves an on-screen cursor with a gamepad left stick and, for
 * player 0, falls back to the system mouse. UseControllerPosition picks the source: stick movement
 * or a pad button read through the button properties turns it on, and a mouse button read for
 * player 0 turns it off. Position, GetState and Draw all follow that flag. Update moves
 * ControllerPosition and keeps the previous pad state for IsNewL and IsNewR, and both Update and
 * Draw do nothing unless this cursor and XULBase both allow cursors.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace XUL
{
    public class Cursor : DrawableGameComponent
    {
        public float MovementSpeed = 1f;
        public bool ShowCursor = true;
        public bool CursorEnabled { get; set; }

        public bool IsEnabled()
        {
            if ((this.CursorEnabled == true) && (this.XULBase.CursorsEnabled == true))
            {
                return true;
            }
            return false;
        }

        public Vector2 ControllerPosition = new Vector2(200, 200);
        public Color Color = Color.White;
        /// <summary>
        /// Full stick deflection moves 5.6 * 60 = 336 pixels per second; the Y sign is flipped
        /// because the stick's up is positive while screen Y grows downward.
        /// </summary>
        public Vector2 MovementScale = new Vector2(1, -1) * 5.6f * 60;
        private Texture2D CursorTexture;
        private bool UseControllerPosition;
        public byte PlayerID;
        public bool MouseLeftButton;
        private Game Game;

        private GamePadState LastGamePadState;
        public GamePadState GamePadState;


        public XULBase XULBase;
        /// <summary>
        /// Builds a MouseState from whichever source is active; the scroll wheel and extra buttons
        /// always come from the real mouse.
        /// </summary>
        public MouseState GetState()
        {
            MouseState NewState = Mouse.GetState();
            // MouseLeftButton records only the real mouse button, whatever the gamepad does.
            this.MouseLeftButton = NewState.LeftButton == ButtonState.Pressed;

            // The three button reads run before Position is read below, because each read can
            // switch UseControllerPosition and the returned position must follow that choice.
            ButtonState LeftButton = this.LeftButton;
            ButtonState MiddleButton = this.MiddleButton;
            ButtonState RightButton = this.RightButton;

            return new MouseState((int)this.Position.X, (int)this.Position.Y, NewState.ScrollWheelValue, LeftButton, MiddleButton, RightButton, NewState.XButton1, NewState.XButton2);
        }

        public Cursor(XULBase XULBase, Game Game, byte PlayerID)
            : base(Game)
        {
            this.XULBase = XULBase;
            this.PlayerID = PlayerID;
            this.Game = Game;
            // Baseline pad state so IsNewL and IsNewR have something to compare against before the
            // first Update.
            LastGamePadState = GamePad.GetState((PlayerIndex)this.PlayerID);
        }

        protected override void LoadContent()
        {
            CursorTexture = Game.Content.Load<Texture2D>("Title/TargetCursor");
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            if (IsEnabled() == false)
                return;
            // The state from the previous Update becomes the last state, so the edge checks
            // compare with one update back.
            LastGamePadState = GamePadState;
            GamePadState = GamePad.GetState((PlayerIndex)this.PlayerID,GamePadDeadZone.Circular);
            // movement

            Vector2 Added = GamePadState.ThumbSticks.Left;

            // Example: full right stick for a 1/60 s frame at speed 1 moves 336 / 60 = 5.6 pixels.
            Vector2 AddedPosition = Added * MovementScale * (float)gameTime.ElapsedGameTime.TotalSeconds * MovementSpeed;

            // The left trigger slows movement by up to 75%: fully held, 5.6 pixels becomes 1.4.
            AddedPosition *= 1 - GamePadState.Triggers.Left * 0.75f;

            if (GamePadState.IsButtonDown(Buttons.LeftStick))
            {
                // Clicking the stick cuts movement to a fifth, e.g. 1.4 becomes 0.28.
                AddedPosition *= 0.2f;
            }

            ControllerPosition += AddedPosition;

            // Any stick movement switches the cursor to the controller position.
            if (AddedPosition != Vector2.Zero)
            {
                UseControllerPosition = true;
            }


            // Keeps the controller cursor inside the current viewport.
            ControllerPosition = Vector2.Clamp(ControllerPosition, Vector2.Zero, new Vector2(GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height));

            base.Update(gameTime);
        }

        public bool IsNewR()
        {
            // True when the right shoulder was up in the state kept by the last Update and is down
            // in a fresh read; the result only changes after the next Update.
            GamePadButtons LastButtons = LastGamePadState.Buttons;
            if (LastButtons.RightShoulder == ButtonState.Released)
            {
                if (GamePad.GetState((PlayerIndex)this.PlayerID).Buttons.RightShoulder == ButtonState.Pressed)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsNewL()
        {
            // Same edge check as IsNewR, for the left shoulder.
            GamePadButtons LastButtons = LastGamePadState.Buttons;
            if (LastButtons.LeftShoulder == ButtonState.Released)
            {
                if (GamePad.GetState((PlayerIndex)this.PlayerID).Buttons.LeftShoulder == ButtonState.Pressed)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Y on the pad or the middle mouse button. Like LeftButton and RightButton, a pad press
        /// switches to controller mode and a mouse press (player 0 only) switches to mouse mode, so
        /// reading this property changes which position is reported.
        /// </summary>
        public ButtonState MiddleButton
        {
            get
            {
                if (GamePad.GetState((PlayerIndex)this.PlayerID).Buttons.Y == ButtonState.Pressed)
                {
                    UseControllerPosition = true;
                    return ButtonState.Pressed;
                } else
                {
                    if ((PlayerID == 0) && (Mouse.GetState().MiddleButton == ButtonState.Pressed))
                    {
                        UseControllerPosition = false;
                        return ButtonState.Pressed;
                    }
                }
                return ButtonState.Released;
            }
        }

        /// <summary>
        /// A on the pad or the left mouse button.
        /// </summary>
        public ButtonState LeftButton
        {
            get
            {
                if (GamePad.GetState((PlayerIndex)this.PlayerID).Buttons.A == ButtonState.Pressed)
                {
                    UseControllerPosition = true;
                    return ButtonState.Pressed;
                } else
                {
                    if ((PlayerID == 0) && (Mouse.GetState().LeftButton == ButtonState.Pressed))
                    {
                        UseControllerPosition = false;
                        return ButtonState.Pressed;
                    }
                }
                return ButtonState.Released;           
            }
        }

        /// <summary>
        /// B on the pad or the right mouse button.
        /// </summary>
        public ButtonState RightButton
        {
            get
            {
                if (GamePad.GetState((PlayerIndex)this.PlayerID).Buttons.B == ButtonState.Pressed)
                {
                    UseControllerPosition = true;
                    return ButtonState.Pressed;
                } else
                {
                    if ((PlayerID == 0)&&(Mouse.GetState().RightButton == ButtonState.Pressed))
                    {
                        UseControllerPosition = false;
                        return ButtonState.Pressed;
                    }
                }
                return ButtonState.Released;                
            }
        }

        public override void Draw(GameTime gameTime)
        {
            BoxRenderer Renderer = this.XULBase.Renderer;
            if (IsEnabled() == false)
                return;
            if (ShowCursor == false)
                return;

            // Reading the pad here only guards drawing: if the read throws, the cursor is skipped
            // this frame.
            try
            {
                GamePad.GetState((PlayerIndex)this.PlayerID, GamePadDeadZone.Circular);
            } catch
            {
                return;
            }

            // In mouse mode this component draws nothing.
            if (UseControllerPosition == false)
                return;

            Renderer.Begin();

            // A 50x50 sprite centred on ControllerPosition, e.g. (200,200) gives a target from
            // (175,175) to (225,225).
            int Size = 25;
            Rectangle Target = new Rectangle((int)ControllerPosition.X - Size, (int)ControllerPosition.Y - Size, Size * 2, Size * 2);


            Renderer.SpriteBatch.Draw(CursorTexture, Target, Color);

            Renderer.End();

            base.Draw(gameTime);
        }

        public Vector2 Position
        {
            get
            {
                if (UseControllerPosition == true)
                {
                    return ControllerPosition;
                }
                else
                {
                    // Players other than 0 always get the controller position, since only player 0
                    // reads the mouse.
                    if (this.PlayerID > 0)
                    {
                        return ControllerPosition;
                    }
                    MouseState State = Mouse.GetState();
                    return new Vector2(State.X, State.Y);
                }
            }
        }
    }

}
