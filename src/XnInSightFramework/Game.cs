/*
 * Ties each frame together: XnInSightGame lets ForwardRenderer size its colour map, call DrawScene
 * and raise PostEffect, and then calls DrawHUD on top. GameStateManager keeps states by name and
 * forwards Update and drawing to ActiveGameState, which must be set first. Each GamePlayState
 * registers itself when constructed, and its Initialize subscribes a post pass that runs only
 * while that state is active. ControlManager polls one ControlUnit per player, and each unit
 * raises events when a button or key changes. SetInstance must be called before any code that uses
 * GetInstance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace XnInSightFramework;

public abstract class XnInSightGame : Game
{
    /// <summary>
    /// Set only through SetInstance, and GetInstance returns null until then, so the renderer,
    /// camera and post passes need it set before the first frame.
    /// </summary>
    private static XnInSightGame _Instance;
    protected GraphicsDeviceManager _graphics;
    public SpriteBatch GlobalSpriteBatch;

    public static void SetInstance(XnInSightGame game) => _Instance = game;
    public static XnInSightGame GetInstance() => _Instance;

    /// <summary>
    /// Write-only: true lets the user drag the window edges, false gives a fixed single border.
    /// </summary>
    public bool GameWindowResizeable { set => Window.FormBorderStyle = value ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle; }

    public bool FullScreenEnable
    {
        get => _graphics.IsFullScreen;
        // ToggleFullScreen flips the mode, so it is called only when the wanted value differs, and
        // setting the current value does nothing.
        set { if (value != _graphics.IsFullScreen) _graphics.ToggleFullScreen(); }
    }

    /// <summary>
    /// Built from the client area on each read, so it follows resizing and full screen.
    /// </summary>
    public Viewport FullWindowViewport => Window.ClientRectangle;

    /// <summary>
    /// GlobalSpriteBatch is null until this runs, so DrawOverWindow needs LoadContent first.
    /// </summary>
    protected override void LoadContent() => GlobalSpriteBatch = new SpriteBatch(GraphicsDevice);

    protected override void Draw(GameTime gameTime)
    {
        // The scene and post passes run first so that the HUD is drawn last, over them.
        ForwardRenderer.GetInstance().Render(this, gameTime);
        DrawHUD(gameTime);
    }

    public abstract void DrawScene(GameTime gameTime);
    public abstract void DrawHUD(GameTime gameTime);

    public void DrawOverWindow(Texture2D texture)
    {
        // SaveState restores the device state after End, so 3D drawing after this overlay keeps
        // its settings.
        GlobalSpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
        // Stretches the whole texture over the window, and white leaves its colours untinted.
        GlobalSpriteBatch.Draw(texture, FullWindowViewport, Color.White);
        GlobalSpriteBatch.End();
    }
}

public class GameStateManager
{
    private static GameStateManager _Instance = new GameStateManager();
    /// <summary>
    /// Filled by the GamePlayState constructor, where a second state with the same name replaces
    /// the first.
    /// </summary>
    internal Dictionary<string, GamePlayState> _States = new Dictionary<string, GamePlayState>();
    public GamePlayState GamePlay;
    public GamePlayState ActiveGameState;

    public static GameStateManager getInstance() => _Instance;

    /// <summary>
    /// Each run of Initialize adds another PostEffect handler, so calling this twice makes the
    /// active state's post pass run twice per frame.
    /// </summary>
    public void InitAllGamesStates()
    {
        foreach (GamePlayState state in _States.Values)
        {
            state.Initialize();
            state.LoadContent();
        }
    }

    /// <summary>
    /// These three calls throw NullReferenceException while ActiveGameState is unset.
    /// </summary>
    public void Update(float dt) => ActiveGameState.Update(dt);
    public void DrawScene(GameTime gameTime) => ActiveGameState.DrawScene(gameTime);
    public void DrawHUD(GameTime gameTime) => ActiveGameState.DrawHUD(gameTime);
}

public abstract class GamePlayState
{
    public bool Pause, HoldInMemory;

    public GamePlayState(string name, GameStateManager manager) => manager._States[name] = this;

    /// <summary>
    /// The handler checks ActiveGameState only when the event fires, so inactive states stay
    /// subscribed but skip their pass, and the handler is never removed.
    /// </summary>
    public virtual void Initialize() => ForwardRenderer.GetInstance().PostEffect += (s, e) => { if (GameStateManager.getInstance().ActiveGameState == this) PostEffectPass(s, e); };
    public virtual void LoadContent() { }
    public virtual void Update(float dt) { }
    public abstract void DrawScene(GameTime gameTime);
    public abstract void DrawHUD(GameTime gameTime);

    // no post effect: the colour map as it is
    protected virtual void PostEffectPass(object sender, EventArgs e) => XnInSightGame.GetInstance().DrawOverWindow(ForwardRenderer.GetInstance().ColorMap);
}

public class ControlManager
{
    private static ControlManager _Instance = new ControlManager();
    private Dictionary<PlayerIndex, ControlUnit> _Units = new Dictionary<PlayerIndex, ControlUnit>();

    public static ControlManager getInstance() => _Instance;

    /// <summary>
    /// Polls all four player slots and counts those that report a connected pad.
    /// </summary>
    public int NumberOfConnectedGamePads => Enum.GetValues(typeof(PlayerIndex)).Cast<PlayerIndex>().Count(i => GamePad.GetState(i).IsConnected);

    /// <summary>
    /// A null key array makes the unit read the gamepad instead of the keyboard.
    /// </summary>
    public void addControlUnit(PlayerIndex playerIndex) => _Units[playerIndex] = new ControlUnit(playerIndex, null);

    // one key for each of the Buttons, in their order
    public void addControlUnit(PlayerIndex playerIndex, params Keys[] keys) => _Units[playerIndex] = new ControlUnit(playerIndex, keys);

    /// <summary>
    /// Throws KeyNotFoundException for a player that has no unit.
    /// </summary>
    public ControlUnit PlayerControls(PlayerIndex playerIndex) => _Units[playerIndex];

    public void Update(float dt)
    {
        foreach (ControlUnit unit in _Units.Values)
        {
            unit.Update(dt);
        }
    }
}

public class ControlUnit
{
    public delegate void InputEventHandler(object sender, InputEventArgs e);
    /// <summary>
    /// Only these six buttons raise events, and the others only update _Down.
    /// </summary>
    public event InputEventHandler onA, onB, onY, onStart, onBack, onRightTrigger;
    private PlayerIndex _PlayerIndex;
    private Keys[] _Keys;
    /// <summary>
    /// Holds one slot per Buttons value, indexed by its number from 0 to 20, so a key array needs
    /// at least 21 keys or Update throws IndexOutOfRangeException.
    /// </summary>
    private bool[] _Down = new bool[21];

    public ControlUnit(PlayerIndex playerIndex, Keys[] keys) => (_PlayerIndex, _Keys) = (playerIndex, keys);

    private float Value(Buttons button) => _Down[(int)button] ? 1 : 0;

    // a stick's direction from its four buttons: left, right, up, down
    public Vector2 Stick(Buttons left) => new Vector2(Value(left + 1) - Value(left), Value(left + 2) - Value(left + 3));

    public void Update(float dt)
    {
        KeyboardState keyboard = Keyboard.GetState();
        GamePadState gamePad = GamePad.GetState(_PlayerIndex);
        for (int i = 0; i < _Down.Length; i++)
        {
            // In keyboard mode the key at index i plays the role of button i, and the pad is not
            // read.
            bool down = _Keys != null ? keyboard.IsKeyDown(_Keys[i]) : gamePad.IsButtonDown((Buttons)i);
            // Only changes go on, so a held key raises one PRESSED event and its release raises
            // one RELEASED event.
            if (down == _Down[i]) continue;
            // The new state is stored before the event so that Value already returns it: range.X
            // is 1 on press and 0 on release, and range.Y is always 0.
            _Down[i] = down;
            // Buttons not listed here get a null handler and raise no event.
            InputEventHandler handler = (Buttons)i switch
            {
                Buttons.A => onA, Buttons.B => onB, Buttons.Y => onY, Buttons.Start => onStart, Buttons.Back => onBack, Buttons.RightTrigger => onRightTrigger, _ => null
            };
            handler?.Invoke(this, new InputEventArgs { state = down ? InputState.PRESSED : InputState.RELEASED, range = new Vector2(Value((Buttons)i), 0) });
        }
    }
}

public class InputEventArgs : EventArgs
{
    public InputState state;
    public Vector2 range;
}

public enum InputState { PRESSED, RELEASED }
