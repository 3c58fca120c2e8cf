using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Rectangle = System.Drawing.Rectangle;
using Point = System.Drawing.Point;


namespace DRAVEVIO.Robotics.Paint.RobView.SFE_Scene
{
    /// <summary>
    /// This from http://www.ziggyware.com/readarticle.php?article_id=226
    /// </summary>
    public class InputComponent : I3DComponent
    {
        private MouseState _mouseState;
        private MouseState _mouseStatePrev;
        private KeyboardState _keyboardState;
        private Rectangle _sceneRectangle;
        private IScene _scene;
        private Keys[] _pressedKeys;
        private bool _leftButtonClicked;
        private bool _rightButtonClicked;
        private bool _relativeLocationFound;
        private Point _windowRelativeLocation;
        /// <summary>
        /// Each command pairs a predicate with an action. Commands are tried in registration order,
        /// and only the first whose predicate matches runs in a given update.
        /// </summary>
        private List<Tuple<Func<InputComponent, bool>, Action>> _keyCommands = new List<Tuple<Func<InputComponent,bool>,Action>>();
        private List<Tuple<Func<InputComponent, bool>, Action>> _mouseCommands = new List<Tuple<Func<InputComponent, bool>, Action>>();


        /// <summary>
        /// This component can be used to query for keyboard events just as for mouse events.
        /// If RegisterKeyCommand is called then key commands are performed
        /// only when the scene window has focus. It is also possible to check to query actual
        /// states of the devices. Querying the actual states is not bound to the lifetime of
        /// the scene window.
        /// </summary>
        public InputComponent(IScene scene)
        {
            this._scene = scene;
        }

        public Rectangle SceneRectangle
        {
            get { return _sceneRectangle; }
        }


        /// <summary>
        /// Polls the devices once per frame. Every query method reads the state captured here, not
        /// live input.
        /// </summary>
        public void Update()
        {
            _keyboardState = Keyboard.GetState();
            _mouseState = Mouse.GetState();

            // We want to be able to handle clicking as it is separate from pressing and releasing.
            if (this._mouseStatePrev.LeftButton == ButtonState.Released && this._mouseState.LeftButton == ButtonState.Pressed)
            {
                // A click is a Released-to-Pressed edge. The flag stays set until a mouse command
                // runs, so a click can be seen on a later frame than the one it happened in.
                this._leftButtonClicked = true;
            }
            if (this._mouseStatePrev.RightButton == ButtonState.Released && this._mouseState.RightButton == ButtonState.Pressed)
            {
                this._rightButtonClicked = true;
            }

            // This must be saved before the commands run, or an early return would leave the
            // previous state stale.
            this._mouseStatePrev = this._mouseState;

            foreach (var cmd in _mouseCommands)
            {
                if (cmd.Item1(this))
                {
                    cmd.Item2();
                    // Running a mouse command uses up both click flags and skips key handling for
                    // this frame.
                    _leftButtonClicked = _rightButtonClicked = false;
                    return;
                }
            }

            // if the same keys are pressed as in previous round
            // then bail out. This is workaround for speed reducing
            // problem caused by reaction to previously acted key commands.
            if (SameKeysPressed())
            {
                return;
            }

            // Clearing this lets the same key combination fire again once it has been released, or
            // after the focus check below fails.
            _pressedKeys = null;

            // Key commands run only while the scene has focus. Mouse commands above run without
            // that check.
            if (!this._scene.Focused) return;

            foreach (var cmd in this._keyCommands)
            {
                if (cmd.Item1(this))
                {
                    cmd.Item2();
                    // Remembers the keys that triggered this command, so that SameKeysPressed can
                    // suppress a repeat.
                    _pressedKeys = _keyboardState.GetPressedKeys();
                    return;
                }
            }
        }

        bool SameKeysPressed()
        {
            Keys[] currentKeysPressed = _keyboardState.GetPressedKeys();
            // The comparison is by order. It relies on GetPressedKeys returning keys in a
            // consistent order for the same set.
            if (_pressedKeys == null || currentKeysPressed.Length != _pressedKeys.Length) return false;
            for(int i=0; i<_pressedKeys.Length; i++)
            {
                if (currentKeysPressed[i] != _pressedKeys[i]) return false;
            }
            return true;
        }

        public Vector2 GetMousePosition()
        {
            // The window offset is looked up lazily. It is retried until the lookup succeeds, and
            // it is looked up again after SetSize.
            FindRelativeLocation();
            return new Vector2(this._mouseState.X - this._windowRelativeLocation.X, this._mouseState.Y - this._windowRelativeLocation.Y);
        }

        private void FindRelativeLocation()
        {
            if (!this._relativeLocationFound)
            {
                this._relativeLocationFound = this._scene.FindWindowRelativeLocation(out _windowRelativeLocation);
            }
        }

        public void Initialize()
        {
        }

        public bool IsLeftButtonPressed()
        {
            return this._mouseState.LeftButton == ButtonState.Pressed;
        }

        public bool IsRightButtonPressed()
        {
            return this._mouseState.RightButton == ButtonState.Pressed;
        }

        public bool LeftButtonClicked()
        {
            return this._leftButtonClicked;
        }

        public bool RightButtonClicked()
        {
            return this._rightButtonClicked;
        }

        internal void SetSize(Rectangle rectangle)
        {
            this._sceneRectangle = rectangle;
            // The scene moved or was resized, so the cached window offset no longer applies.
            this._relativeLocationFound = false;
        }

        public bool ShiftKeyPressed()
        {
            return _keyboardState.IsKeyDown(Keys.LeftShift) || _keyboardState.IsKeyDown(Keys.RightShift);
        }

        public bool ControlKeyPressed()
        {
            return _keyboardState.IsKeyDown(Keys.LeftControl) || _keyboardState.IsKeyDown(Keys.RightControl);
        }

        public bool EscKeyPressed()
        {
            return _keyboardState.IsKeyDown(Keys.Escape);
        }

        public int GetNumberPressed()
        {
            // This depends on D0 through D9 being consecutive enum values. When several digits are
            // held, the lowest one is returned.
            int digit0 = (int)Keys.D0;
            for (int key = digit0; key <= (int)Keys.D9; key++)
            {
                if (_keyboardState.IsKeyDown((Keys)key))
                {
                    return key - digit0;
                }
            }
            return -1; //nothing pressed
        }

        public virtual int MouseScrollWheelValue()
        {
            return _mouseState.ScrollWheelValue;
        }

        /// <summary>
        /// This is here only because we want to expose GetMousePosition as Vector2, and for legacy interop issues also mouse
        /// move delta as Point, and for now absolute Mouse position as a System.Drawing.Point which we have in hand.
        /// Once we start using XNA Context and above GetMousePosition return type we should be able to get rid of this
        /// and use MouseMove position relative to the SceneRectangle.
        /// </summary>
        internal MouseState GetMouseState()
        {
            return _mouseState;
        }

        public bool InMovementMode()
        {
            // Holding Control switches to movement mode, which leaves single mouse clicks free for
            // other actions.
            return this.ControlKeyPressed(); // See RVX0016281 need to support "move" mode so that single mouse clicks can do stuff.
        }

        /// <summary>
        /// Register a command that given predicate returning true is invoked when a key event arrives.
        /// Key commands are not called if the scene window does not have focus.
        /// </summary>
        /// <param name="check">Predicate to check the command.</param>
        /// <param name="action">The command.</param>
        public virtual void RegisterKeyCommand(Func<InputComponent, bool> check, Action action)
        {
            this._keyCommands.Add(new Tuple<Func<InputComponent, bool>, Action>(check, action));
        }

        /// <summary>
        /// Register a command that given predicate returning true is invoked when a mouse event arrives.
        /// </summary>
        /// <param name="check">Predicate to check the command.</param>
        /// <param name="action">The command.</param>
        public virtual void RegisterMouseCommand(Func<InputComponent, bool> check, Action action)
        {
            this._mouseCommands.Add(new Tuple<Func<InputComponent, bool>, Action>(check, action));
        }

        /// <summary>
        /// Checks if a key is pressed or released. Changes always with up and down key
        /// state changes.
        /// Works outside the 3d scene window lifetime.
        /// </summary>
        public bool KeyPressed(Keys key)
        {
            return _keyboardState.IsKeyDown(key);
        }

        /// <summary>
        /// pointed in pixel client coordinates.
        /// </summary>
        public bool PointInScene(Point point)
        {
            return _sceneRectangle.Contains(point);
        }
    }
}
