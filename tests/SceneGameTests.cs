/*
 * Runs the game by calling Tick directly with 100 ms frames and fakes input by editing the static
 * Keyboard.PressedKeys set between frames. Each test builds a fresh game, but GameStateManager,
 * ForwardRenderer and the key set are static and shared across tests. The active state's private
 * fields are read by reflection by name, so renaming its camera, level element, sample map or flag
 * fields breaks these tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Numerics;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using XnInSightFramework;
using Xunit;

namespace ChessSzene.Tests;

// builds the game as Program does
public class SceneGameTests : DrawingSceneGame
{
    public SceneGameTests()
    {
        // Clears any keys that an earlier test left held.
        Keyboard.PressedKeys.Clear();
        Initialize();
    }

    private T Field<T>(string name)
    {
        object state = GameStateManager.getInstance().ActiveGameState;
        // A wrong field name makes GetField return null, and the call then throws
        // NullReferenceException.
        return (T)state.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(state);
    }

    private SpectatorCamera Cam => Field<SpectatorCamera>("cam");
    private LevelComponent Element(string name) => Field<Dictionary<string, LevelComponent>>("_LevelElements")[name];
    private Drawing Toon(string name) => (Drawing)Element(name).Shader;
    private void Frame() => Tick(TimeSpan.FromMilliseconds(100));

    // the camera moves on the second frame
    private void Press(Keys key)
    {
        // The key is held for two frames and released on the third, so the handlers see one press
        // and one release.
        Keyboard.PressedKeys.Add(key);
        Frame();
        Frame();
        Keyboard.PressedKeys.Remove(key);
        Frame();
    }

    // a state held in memory but not active: its post pass must not run
    private class Idle : GamePlayState
    {
        public Idle() : base("Idle", GameStateManager.getInstance()) { }
        public override void DrawScene(GameTime gameTime) { }
        public override void DrawHUD(GameTime gameTime) { }
        protected override void PostEffectPass(object sender, EventArgs e) => throw new InvalidOperationException();
    }

    [Fact]
    public void Start()
    {
        // Subscribes Idle's throwing pass, so the frame passes only if the active-state check
        // skips it.
        new Idle().Initialize();
        Frame();
        Assert.Equal(new Size(800, 600), ForwardRenderer.GetInstance().ColorMap.Size);
        foreach (string name in new[] { "Jumble", "Landscape" })
        {
            // Shader.Draw stores the camera's View, so equal matrices show that both toons were
            // drawn with this camera.
            Assert.Equal(Cam.View, Toon(name).View);
        }
    }

    [Fact]
    public void Quit()
    {
        Press(Keys.Escape);
        Assert.True(Window.IsDisposed);
    }

    [Fact]
    public void Pause()
    {
        Press(Keys.Enter);
        Matrix4x4 world = Element("Jumble").WorldMatrix;
        Frame();
        // While paused the world matrix stays put, and a second Enter starts the motion again.
        Assert.Equal(world, Element("Jumble").WorldMatrix);
        Press(Keys.Enter);
        Assert.NotEqual(world, Element("Jumble").WorldMatrix);
    }

    [Fact]
    public void Bloom()
    {
        Press(Keys.LeftShift);
        Assert.True(Field<bool>("bloomEnable"));
    }

    [Fact]
    public void FullScreen()
    {
        Press(Keys.W);
        Press(Keys.LeftAlt);
        Assert.Equal(System.Windows.Forms.Screen.PrimaryScreen.Bounds, Window.Bounds);
        Assert.Equal(FullWindowViewport, Cam.Viewport);
        // The camera is expected back at its start even though the W press moved it before the
        // switch.
        Assert.Equal(new Vector3(0, 100, 200), Cam.Position);
    }

    [Fact]
    public void ToonLook()
    {
        for (int i = 1; i <= 6; i++)
        {
            Press(Keys.Space);
            // Press i should select sample map i mod 6, so the sixth press wraps to index 0.
            Assert.Same(Field<List<Bitmap>>("_SampleMaps")[i % 6], Toon("Landscape").SampleMap);
        }
        Keyboard.PressedKeys.Add(Keys.D2);
        Frame();
        Assert.Equal(6, Toon("Jumble").ScaleSampleValue);
        Press(Keys.D2);
        Assert.Equal(1, Toon("Landscape").ScaleSampleValue);
    }

    [Fact]
    public void Fly()
    {
        float distance = Cam.Position.Length();
        Press(Keys.W);
        // W should bring the camera 20 units nearer the origin, checked to three decimal places.
        Assert.Equal(distance - 20, Cam.Position.Length(), 3);
        Press(Keys.Left);
        Assert.True(Cam.lookAt.X < 0);
    }

    [Fact]
    public void MissingModelWarnsOrThrows()
    {
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        LevelComponent missing = new LevelComponent("Models//Missing", TestCorrectness.WARN);
        missing.LoadContent(Content);
        // Works with a null camera because no model was loaded, so the shader is never reached.
        missing.Draw(null);
        Assert.Contains("Models//Missing", output.ToString());
        Assert.Throws<ContentLoadException>(() => new LevelComponent("Models//Missing", TestCorrectness.ERROR).LoadContent(Content));
    }
}
