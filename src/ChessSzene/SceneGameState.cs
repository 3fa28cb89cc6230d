/*
 * Demo scene that draws two models with a Drawing shader driven by swappable sample textures, an
 * optional bloom post-effect and an image in the lower right corner. The constructor registers the
 * models and wires player one's input events to exit, pause, bloom, fullscreen, sample-map cycling
 * and a trigger-driven sample scale. Initialize builds the camera, materials and shaders, and
 * LoadContent loads meshes and sample maps. Update, the draw methods and the post-effect pass then
 * run each frame.
 */
using System;
using System.Collections.Generic;
using XnInSightFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace ChessSzene
{
    class SceneGameState:GamePlayState
    {
        // Demo
        private Dictionary<string, LevelComponent> _LevelElements = new Dictionary<string, LevelComponent>();
        /// <summary>
        /// Small yaw rotation of 0.0025 radians, applied to Jumble's world matrix once per unpaused
        /// update regardless of dt.
        /// </summary>
        private Matrix jumbleRot = Matrix.CreateFromYawPitchRoll(0.0025f, 0, 0);
        private float range = 90.0f;
        private float falloff = 3.1f;
        Bloom bloom;
        /// <summary>
        /// Toggled by the B button and false at start; while true, PostEffectPass uses bloom
        /// instead of the base pass.
        /// </summary>
        Boolean bloomEnable;
        private SpectatorCamera cam;
        /// <summary>
        /// Sample textures in load order; _CurrentSampleMap indexes into this list and the A button
        /// cycles through it.
        /// </summary>
        private List<Texture2D> _SampleMaps = new List<Texture2D>();
        private int _CurrentSampleMap;
        private Texture2D _Author;

        public SceneGameState(string name, GameStateManager gsManager)
            : base(name, gsManager)
        {
            _LevelElements.Add("Jumble", new LevelComponent("Models//Jumble", TestCorrectness.WARN));
            _LevelElements.Add("Landscape", new LevelComponent("Models//Landscape", TestCorrectness.WARN));


            // Back exits on any event state, not only on press.
            ControlManager.getInstance().PlayerControls(PlayerIndex.One).onBack += delegate(object s, InputEventArgs e)
            {
                XnInSightGame.GetInstance().Exit();
            };

            ControlManager.getInstance().PlayerControls(PlayerIndex.One).onStart += delegate(object s, InputEventArgs e)
            {
                if (e.state == InputState.PRESSED)
                {
                    this.Pause = !this.Pause;
                }
            };

            ControlManager.getInstance().PlayerControls(PlayerIndex.One).onB += delegate(object s, InputEventArgs e)
            {
                if (e.state == InputState.PRESSED)
                {
                    bloomEnable = !bloomEnable;
                }
            };


            ControlManager.getInstance().PlayerControls(PlayerIndex.One).onY += delegate(object s, InputEventArgs e)
            {
                if (e.state != InputState.PRESSED) return;
                // Toggling fullscreen changes the window size, so the camera takes the new
                // full-window viewport and returns to its starting position.
                XnInSightGame.GetInstance().FullScreenEnable = !XnInSightGame.GetInstance().FullScreenEnable;
                cam.Viewport = XnInSightGame.GetInstance().FullWindowViewport;
                cam.Position = new Vector3(0, 100, 200);
            };



            ControlManager.getInstance().PlayerControls(PlayerIndex.One).onA += delegate(object s, InputEventArgs e)
            {
                if (e.state != InputState.PRESSED) return;
                // Wraps around the list: with six maps, index 5 advances to (5+1)%6 = 0. Every
                // component whose shader is a Drawing then gets the new map.
                _CurrentSampleMap = (_CurrentSampleMap + 1)%_SampleMaps.Count;
                foreach (LevelComponent element in _LevelElements.Values)
                {
                    if (element.Shader is Drawing)
                    {
                        ((Drawing) element.Shader).SampleMap = _SampleMaps[_CurrentSampleMap];
                    }
                }
            };

            // Maps the trigger's X value to the sample scale of both models, e.g. 0.5 gives 1 +
            // 5*0.5 = 3.5 and 0 gives 1. Both casts rely on the Drawing shaders assigned in
            // Initialize.
            ControlManager.getInstance().PlayerControls(PlayerIndex.One).onRightTrigger += delegate(object s, InputEventArgs e)
            {
                ((Drawing)_LevelElements["Jumble"].Shader).ScaleSampleValue = 1f + 5*e.range.X;
                ((Drawing)_LevelElements["Landscape"].Shader).ScaleSampleValue = 1f + 5 * e.range.X;
            };
        }

        public override void Initialize()
        {
            // Cam
            cam = new SpectatorCamera(XnInSightGame.GetInstance().FullWindowViewport,
                ControlManager.getInstance().PlayerControls(PlayerIndex.One),
                45.0f,
                5.0f,
                3000.0f,
                1f,
                1f);

            // init Elements
            cam.Position = new Vector3(0, 100, 200);
            // Same start position that the Y handler restores; the camera aims at the origin,
            // where Jumble sits.
            cam.lookAt = new Vector3(0, 0, 0);
            cam.CullingEnabled = false;
            
            // Jumble
            _LevelElements["Jumble"].Material = new Material(new Vector4(0,0,0,1), new Vector4(0.8f,0.2f,0.2f,1), new Vector4(1,1,1,1), 5f);
            // LoadContent and the A handler hand sample maps only to components whose Shader is a
            // Drawing, which these assignments provide.
            _LevelElements["Jumble"].Shader = new Drawing();

            _LevelElements["Landscape"].Material = new Material(new Vector4(0, 0, 0, 1), new Vector4(0.2f, 0.8f, 0.2f, 1), new Vector4(1, 1, 1, 1), 5f);
            _LevelElements["Landscape"].Shader = new Drawing();
            // Landscape is moved off the origin and scaled to a quarter of its size.
            _LevelElements["Landscape"].Position = new Vector3(-100, -50, 0);
            _LevelElements["Landscape"].WorldMatrix = Matrix.CreateScale(0.25f);

            cam.ControlEnable = true;

            // Created once here and reused by PostEffectPass on every frame that bloom is on.
            bloom = new Bloom();
            base.Initialize();
        }

        public override void LoadContent()
        {

            // LoadMeshes
            foreach (LevelComponent entity in _LevelElements.Values)
            {
                // Each mesh loads through the game's shared ContentManager.
                entity.LoadContent(XnInSightGame.GetInstance().Content);
            }

            // Load SampleMaps!
            _SampleMaps.Add(XnInSightGame.GetInstance().Content.Load<Texture2D>("Textures//Toon"));
            // Load order fixes the A button's cycle order; the Toon map loaded just above is index
            // 0, the default.
            _SampleMaps.Add(XnInSightGame.GetInstance().Content.Load<Texture2D>("Textures//ToonHard"));
            _SampleMaps.Add(XnInSightGame.GetInstance().Content.Load<Texture2D>("Textures//Contour"));
            _SampleMaps.Add(XnInSightGame.GetInstance().Content.Load<Texture2D>("Textures//Contour_Double"));
            _SampleMaps.Add(XnInSightGame.GetInstance().Content.Load<Texture2D>("Textures//Contour_SmallRings"));
            _SampleMaps.Add(XnInSightGame.GetInstance().Content.Load<Texture2D>("Textures//Glow"));

            // Set Shader
            foreach (LevelComponent element in _LevelElements.Values)
            {
                if (element.Shader is Drawing)
                {
                    ((Drawing) element.Shader).SampleMap = _SampleMaps[0];
                }
            }
            // Resets the index so the A handler's cycling starts from the map just assigned.
            _CurrentSampleMap = 0;

            // Image that DrawHUD draws in the lower right corner.
            _Author = XnInSightGame.GetInstance().Content.Load<Texture2D>("ElreLor");

            base.LoadContent();
        }

        public override void Update(float dt)
        {
            // Camera and base state update before the pause check, so the camera stays
            // controllable while paused and only Jumble's rotation stops.
            cam.Update(dt);
            base.Update(dt);

            if (this.Pause) return;

            // Post-multiplying rotates Jumble about the world Y axis after its existing transform,
            // adding 0.0025 radians each update.
            _LevelElements["Jumble"].WorldMatrix *= jumbleRot;


        }

        public override void DrawScene(GameTime gameTime)
        {
            // All components and the point-light markers are drawn between Begin and End with the
            // same camera.
            cam.Begin();
            // draw
            foreach (LevelComponent entity in _LevelElements.Values)
            {
                entity.Draw(cam);
            }
            
            LightManager.GetInstance().DrawPointLight(cam, 0.05f);
            
            cam.End();

        }

        public override void DrawHUD(GameTime gameTime)
        {
            SpriteBatch sb = XnInSightGame.GetInstance().GlobalSpriteBatch;
            // SaveState makes the sprite batch restore the device state on End, so this HUD pass
            // leaves later 3D rendering unaffected.
            sb.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            // Anchors the image to the bottom-right corner at its native size: in an 800x600
            // viewport a 128x64 image starts at (672, 536).
            sb.Draw(_Author, new Rectangle(XnInSightGame.GetInstance().FullWindowViewport.Width - _Author.Width, XnInSightGame.GetInstance().FullWindowViewport.Height - _Author.Height, _Author.Width, _Author.Height), Color.White);
            sb.End();
        }

        protected override void PostEffectPass(object sender, EventArgs e)
        {
            Texture2D colorTexture = ForwardRenderer.GetInstance().ColorMap;

            // With bloom on, the forward renderer's colour map is the bloom input and the bloom
            // result replaces the base pass, which the return skips; otherwise the base pass runs.
            if (bloomEnable)
            {
                bloom.SetInputTexture(0, colorTexture);
                bloom.CalculatePosteffectResult();
                bloom.DrawPosteffectResult();

                return;
            }

            base.PostEffectPass(sender, e);
        }
    }
}
