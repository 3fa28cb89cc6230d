// A plain stand-in for XNA 3.1 on Windows Forms: only the members called here, and it renders nothing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex { One, Two, Three, Four }
    public enum ShaderProfile { PS_3_0, VS_3_0 }

    public class GameTime { public TimeSpan ElapsedGameTime; }

    public class Game : IDisposable
    {
        public GameWindow Window = new GameWindow();
        public ContentManager Content = new ContentManager();
        public GraphicsDevice GraphicsDevice;
        /// <summary>
        /// IsFixedTimeStep is stored but never read in this stub, whereas XNA uses it to choose
        /// between fixed and variable time steps.
        /// </summary>
        public bool IsFixedTimeStep;

        public void Run()
        {
            Window.KeyDown += (s, e) => Keyboard.PressedKeys.Add((Keys)e.KeyCode);
            Window.KeyUp += (s, e) => Keyboard.PressedKeys.Remove((Keys)e.KeyCode);
            Initialize();
            Timer timer = new Timer { Interval = 16, Enabled = true };
            // Each tick reports 16 ms however much time really passed, unlike XNA with a variable
            // time step, which reports the measured time.
            timer.Tick += (s, e) => Tick(TimeSpan.FromMilliseconds(16));
            Application.Run(Window);
        }

        public void Tick(TimeSpan elapsed)
        {
            GameTime gameTime = new GameTime { ElapsedGameTime = elapsed };
            Update(gameTime);
            Draw(gameTime);
        }

        public void Exit() => Window.Close();
        public void Dispose() => Window.Dispose();
        protected virtual void Initialize() => LoadContent();
        protected virtual void LoadContent() { }
        protected virtual void Update(GameTime gameTime) { }
        protected virtual void Draw(GameTime gameTime) { }
    }

    public class GraphicsDeviceManager
    {
        private Game _Game;
        private Rectangle _WindowBounds;
        private FormBorderStyle _WindowBorder;
        public GraphicsDevice GraphicsDevice = new GraphicsDevice();
        public ShaderProfile MinimumPixelShaderProfile, MinimumVertexShaderProfile;
        public bool SynchronizeWithVerticalRetrace, IsFullScreen;

        public GraphicsDeviceManager(Game game)
        {
            _Game = game;
            game.GraphicsDevice = GraphicsDevice;
        }

        public int PreferredBackBufferWidth { set => _Game.Window.ClientSize = new Size(value, _Game.Window.ClientSize.Height); }
        public int PreferredBackBufferHeight { set => _Game.Window.ClientSize = new Size(_Game.Window.ClientSize.Width, value); }

        // borderless and screen-sized: no window manager is needed
        public void ToggleFullScreen()
        {
            GameWindow window = _Game.Window;
            IsFullScreen = !IsFullScreen;
            if (IsFullScreen) (_WindowBounds, _WindowBorder) = (window.Bounds, window.FormBorderStyle);
            window.FormBorderStyle = IsFullScreen ? FormBorderStyle.None : _WindowBorder;
            window.Bounds = IsFullScreen ? Screen.PrimaryScreen.Bounds : _WindowBounds;
        }
    }
}

namespace Microsoft.Xna.Framework.Input
{
    // the WinForms key codes, as KeyCode gives them
    public enum Keys { Enter = 13, LeftShift = 16, LeftControl = 17, LeftAlt = 18, Escape = 27, Space = 32, Left = 37, Up = 38, Right = 39, Down = 40, D1 = 49, D2 = 50, D3 = 51, D4 = 52, A = 65, D = 68, E = 69, Q = 81, S = 83, W = 87, F3 = 114 }

    public enum Buttons { RightThumbstickLeft, RightThumbstickRight, RightThumbstickUp, RightThumbstickDown, A, B, X, Y, LeftShoulder, RightShoulder, Start, Back, LeftTrigger, RightTrigger, BigButton, LeftStick, RightStick, LeftThumbstickLeft, LeftThumbstickRight, LeftThumbstickUp, LeftThumbstickDown }

    public static class Keyboard
    {
        public static HashSet<Keys> PressedKeys = new HashSet<Keys>();
        public static KeyboardState GetState() => new KeyboardState();
    }

    public struct KeyboardState
    {
        public bool IsKeyDown(Keys key) => Keyboard.PressedKeys.Contains(key);
    }

    // no gamepad here
    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex) => new GamePadState();
    }

    public struct GamePadState
    {
        public bool IsConnected => false;
        public bool IsButtonDown(Buttons button) => false;
    }
}

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message) : base(message) { }
    }

    public class ContentManager
    {
        public string RootDirectory;

        // reads <exe folder>/<RootDirectory>/<assetName>.xnb
        public T Load<T>(string assetName)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, RootDirectory, assetName + ".xnb");
            if (!File.Exists(path)) throw new ContentLoadException("Asset not found: " + path);
            // Any type but Texture2D comes back as a new empty instance, and the file is never
            // read, unlike XNA, which deserializes the asset from the .xnb.
            return typeof(T) == typeof(Texture2D) ? (T)(object)new Texture2D(path) : Activator.CreateInstance<T>();
        }
    }
}

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode { AlphaBlend }
    public enum SpriteSortMode { Deferred }
    public enum SaveStateMode { SaveState }

    public struct VertexElement { }
    public class VertexDeclaration { public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements) { } }

    public class GraphicsDevice
    {
        public VertexDeclaration VertexDeclaration;
        public Viewport Viewport;
    }

    public class SpriteBatch
    {
        public SpriteBatch(GraphicsDevice graphicsDevice) { }
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode) { }
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color) { }
        public void End() { }
    }

    public class Model { }
}
