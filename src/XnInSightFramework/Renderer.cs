// The framework's renderer, a plain stand-in: shaders keep their parameters, post effects pass their input on.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XnInSightFramework;

public class ForwardRenderer
{
    private static ForwardRenderer _Instance = new ForwardRenderer();
    public Texture2D ColorMap;
    public event EventHandler PostEffect;

    public static ForwardRenderer GetInstance() => _Instance;

    /// <summary>
    /// Keeps ColorMap across frames and makes a new one only when there is none yet or the window
    /// size differs, e.g. after a resize from 800×600 to 1024×768, then draws the scene and raises
    /// PostEffect, which does nothing without subscribers.
    /// </summary>
    public void Render(XnInSightGame game, GameTime gameTime)
    {
        Viewport window = game.FullWindowViewport;
        if (ColorMap == null || ColorMap.Size != window.Size) ColorMap = new Texture2D(window.Width, window.Height);
        game.DrawScene(gameTime);
        PostEffect?.Invoke(this, EventArgs.Empty);
    }
}

public class Shader
{
    public Matrix World, View, Projection;
    public Material Material;

    /// <summary>
    /// Only stores the call's matrices and material, so after a frame these fields hold the values
    /// of the last Draw.
    /// </summary>
    public virtual void Draw(Model model, Matrix world, SpectatorCamera cam, Material material)
    {
        World = world;
        View = cam.View;
        Projection = cam.Projection;
        Material = material;
    }
}

public class Drawing : Shader
{
    public Texture2D SampleMap;
    public float ScaleSampleValue = 1;
}

public class Bloom
{
    private Texture2D _InputTexture, _Result;

    /// <summary>
    /// The index is ignored and each call replaces the single input, which
    /// CalculatePosteffectResult copies to the result unchanged; it must run before
    /// DrawPosteffectResult, which otherwise passes null.
    /// </summary>
    public void SetInputTexture(int index, Texture2D texture) => _InputTexture = texture;
    public void CalculatePosteffectResult() => _Result = _InputTexture;
    public void DrawPosteffectResult() => XnInSightGame.GetInstance().DrawOverWindow(_Result);
}

public class LightManager
{
    private static LightManager _Instance = new LightManager();

    public static LightManager GetInstance() => _Instance;

    // the scene places no point lights
    public void DrawPointLight(SpectatorCamera cam, float scale) { }
}

public class ParticleSystemManager
{
    private static ParticleSystemManager _Instance = new ParticleSystemManager();

    public static ParticleSystemManager GetInstance() => _Instance;

    // the program starts no particle system
    public void Update(float dt) { }
}

public struct VertexPositionNormalTextureTangentBinormal
{
    public static readonly VertexElement[] VertexElements = new VertexElement[5];
}
