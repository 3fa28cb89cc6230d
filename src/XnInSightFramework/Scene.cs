/*
 * SpectatorCamera builds view and projection matrices from its position, target and viewport, and
 * in Update it flies from a ControlUnit's stick values. Begin and End swap the device viewport to
 * the camera's and back. LevelComponent loads one model by asset name, handles a missing model
 * according to its TestCorrectness, and on Draw hands its world matrix, the camera and its
 * Material to its Shader.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace XnInSightFramework;

public class SpectatorCamera
{
    public Vector3 Position, lookAt;
    public Viewport Viewport;
    public bool CullingEnabled, ControlEnable;
    private ControlUnit _ControlUnit;
    private float _FieldOfView, _NearPlane, _FarPlane, _MoveSpeed, _TurnSpeed;

    public SpectatorCamera(Viewport viewport, ControlUnit controlUnit, float fieldOfView, float nearPlane, float farPlane, float moveSpeed, float turnSpeed)
    {
        (Viewport, _ControlUnit, _NearPlane, _FarPlane, _MoveSpeed, _TurnSpeed) = (viewport, controlUnit, nearPlane, farPlane, moveSpeed, turnSpeed);
        // Converts degrees to radians, e.g. 45 gives about 0.785.
        _FieldOfView = fieldOfView * (float)Math.PI / 180;
    }

    public Matrix View => Matrix.CreateLookAt(Position, lookAt, Vector3.UnitY);
    /// <summary>
    /// The float cast keeps the aspect ratio fractional, so 800 by 600 gives 1.333 rather than 1.
    /// </summary>
    public Matrix Projection => Matrix.CreatePerspectiveFieldOfView(_FieldOfView, (float)Viewport.Width / Viewport.Height, _NearPlane, _FarPlane);

    // the left stick flies, the right stick turns
    public void Update(float dt)
    {
        if (!ControlEnable) return;
        // Left unnormalised, so rotating it below keeps the camera's distance to lookAt.
        Vector3 direction = lookAt - Position;
        Vector3 forward = Vector3.Normalize(direction);
        Vector3 right = Vector3.Normalize(Vector3.Cross(forward, Vector3.UnitY));
        // Full stick with a move speed of 1 and dt of 0.1 moves 10 units in one frame.
        Vector2 move = _ControlUnit.Stick(Buttons.LeftThumbstickLeft) * (_MoveSpeed * 100 * dt);
        Vector2 turn = _ControlUnit.Stick(Buttons.RightThumbstickLeft) * (_TurnSpeed * dt);
        Position += forward * move.Y + right * move.X;
        // lookAt keeps the rotated offset from the new Position: a yaw about world up by -turn.X,
        // then a pitch about the right axis by turn.Y.
        lookAt = Position + Vector3.Transform(direction, Matrix.CreateFromAxisAngle(Vector3.UnitY, -turn.X) * Matrix.CreateFromAxisAngle(right, turn.Y));
    }

    public void Begin() => XnInSightGame.GetInstance().GraphicsDevice.Viewport = Viewport;
    /// <summary>
    /// End must follow Begin to give the full window back.
    /// </summary>
    public void End() => XnInSightGame.GetInstance().GraphicsDevice.Viewport = XnInSightGame.GetInstance().FullWindowViewport;
}

public class Material
{
    public Vector4 Ambient, Diffuse, Specular;
    public float Shininess;

    public Material(Vector4 ambient, Vector4 diffuse, Vector4 specular, float shininess)
    {
        (Ambient, Diffuse, Specular, Shininess) = (ambient, diffuse, specular, shininess);
    }
}

public enum TestCorrectness { NONE, WARN, ERROR }

public class LevelComponent
{
    public Material Material;
    public Shader Shader;
    public Vector3 Position;
    public Matrix WorldMatrix = Matrix.Identity;
    private string _AssetName;
    private TestCorrectness _TestCorrectness;
    private Model _Model;

    public LevelComponent(string assetName, TestCorrectness testCorrectness) => (_AssetName, _TestCorrectness) = (assetName, testCorrectness);

    public void LoadContent(ContentManager content)
    {
        try
        {
            _Model = content.Load<Model>(_AssetName);
        }
        catch (ContentLoadException e)
        {
            // throw; keeps the stack trace, and with NONE the failure is silent and _Model stays
            // null.
            if (_TestCorrectness == TestCorrectness.ERROR) throw;
            if (_TestCorrectness == TestCorrectness.WARN) Console.WriteLine("Warning: " + e.Message);
        }
    }

    public void Draw(SpectatorCamera cam)
    {
        // With no model nothing is called, so cam may be null; the world matrix applies
        // WorldMatrix first and then moves the result to Position.
        if (_Model != null) Shader.Draw(_Model, WorldMatrix * Matrix.CreateTranslation(Position), cam, Material);
    }
}
