/*
 * Sets up an 800x600 XNA game on the XnInSight framework that hosts one scene state and sends
 * every frame through the framework's managers. The constructor configures the graphics device and
 * registers the game as the framework singleton. Initialize then binds input units, creates the
 * scene state as both gameplay and active state, and initializes all states. Each Update advances
 * particles, game states and input in that order, while both draw passes hand off to the state
 * manager.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XnInSightFramework;
using System.Windows.Forms;

namespace ChessSzene
{
    public class DrawingSceneGame : XnInSightGame
    {
        private GameStateManager gameStateManger;
        private SceneGameState GS_ChessScene;
        private LightManager lightManager;
        private ControlManager controlManger;
        private ParticleSystemManager particleSystemManager;
        /// <summary>
        /// When true, Initialize adds a keyboard control unit if no gamepad is connected.
        /// </summary>
        bool FillUpWithKeyBoard = true;

        public DrawingSceneGame()
        {
            _graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";




            // some defaults
            _graphics.PreferredBackBufferWidth = 800;
            _graphics.PreferredBackBufferHeight = 600;
            // Demands shader model 3.0 for both the pixel and vertex stages.
            _graphics.MinimumPixelShaderProfile = ShaderProfile.PS_3_0;
            _graphics.MinimumVertexShaderProfile = ShaderProfile.VS_3_0;
            _graphics.SynchronizeWithVerticalRetrace = true;
            IsFixedTimeStep = true;

            // Registers this instance as the framework singleton before anything calls
            // GetInstance; the next line and the scene state's input handlers depend on it.
            XnInSightGame.SetInstance(this);
            XnInSightGame.GetInstance().GameWindowResizeable = true;

            Form f = (Form)Form.FromHandle(Window.Handle);
            f.MinimizeBox = false;//remove minimize button
            f.MaximizeBox = false;//remove maximize button

        }

        protected override void Initialize()
        {
            // Sets on the device a vertex declaration with position, normal, texture, tangent and
            // binormal elements.
            _graphics.GraphicsDevice.VertexDeclaration = new VertexDeclaration(_graphics.GraphicsDevice, VertexPositionNormalTextureTangentBinormal.VertexElements);

            lightManager = LightManager.GetInstance();

            

            // Control
            controlManger = ControlManager.getInstance();
            // Adds one control unit per connected gamepad, using the loop index as its player
            // index.
            for (int i = 0; i < controlManger.NumberOfConnectedGamePads; i++)
			{
			    controlManger.addControlUnit((PlayerIndex)i);
			}

            // fügen Keyboard ein?
            if (controlManger.NumberOfConnectedGamePads == 0 &&
                controlManger.NumberOfConnectedGamePads < 4 && FillUpWithKeyBoard)
            {
                // Only reached when no gamepad is connected, so the keyboard unit gets player
                // index zero, which is PlayerIndex.One, the player whose events the scene state
                // subscribes to.
                controlManger.addControlUnit((PlayerIndex)controlManger.NumberOfConnectedGamePads,
                    Keys.Left,
                    Keys.Right,
                    Keys.Up,
                    Keys.Down,
                    Keys.Space,

                    Keys.LeftShift,
                    Keys.LeftControl,
                    Keys.LeftAlt,

                    Keys.Q,
                    Keys.E,

                    Keys.Enter,
                    Keys.Escape,

                    Keys.D1,
                    Keys.D2,

                    Keys.F3,

                    Keys.D3,
                    Keys.D4,

                    Keys.A,
                    Keys.D,
                    Keys.W,
                    Keys.S);
            }

            gameStateManger = GameStateManager.getInstance();

            // The scene state's constructor subscribes to player one's input events, so the
            // control units above must be added before this line.
            GS_ChessScene = new SceneGameState("ChessScene", gameStateManger);

            gameStateManger.GamePlay = GS_ChessScene;

            GS_ChessScene.HoldInMemory = true;

            gameStateManger.ActiveGameState = GS_ChessScene;


            // particle
            particleSystemManager = ParticleSystemManager.GetInstance();

            // init all
            GameStateManager.getInstance().InitAllGamesStates();

            base.Initialize();
        }



        /// <summary>
        /// Converts the frame's elapsed milliseconds into seconds, e.g. 16 ms gives 0.016. That dt
        /// then goes to particles, game states and input in that order.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            // Allgemeine Update Funktion
            float dt = gameTime.ElapsedGameTime.Milliseconds * 0.001f;

            // Particle
            particleSystemManager.Update(dt);

            // Handle all Updates
            gameStateManger.Update(dt);

            controlManger.Update(dt);

            base.Update(gameTime);
        }

        /// <summary>
        /// Both draw overrides only forward to the game state manager.
        /// </summary>
        public override void DrawScene(GameTime gameTime)
        {
            gameStateManger.DrawScene(gameTime);
        }

        public override void DrawHUD(GameTime gameTime)
        {
            gameStateManger.DrawHUD(gameTime);
        }
    }
}
