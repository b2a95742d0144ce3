/*
 * Loads and shows the 3D avatar of the signed-in gamer whose player index matches the game's, and
 * hides it behind a black overlay that holds for half a second and then fades out. The avatar
 * description is requested asynchronously at initialization and again on each sign-in or sign-out,
 * and the completion callback builds the renderer, a standing animation and the camera. Update
 * advances the hold timer, the fade and the animation. Draw is invoked from the game's
 * after-sprite-batch event, and only while the game is in the Questions state.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace TriviaGame
{
    public class AvatarManager : DrawableGameComponent
    {
        AvatarDescription avatarDesc;
        AvatarRenderer avatarRenderer;
        AvatarAnimation avatarAnimation;
        /// <summary>
        /// Draw begins and ends its own batch on this sprite batch, so it has to be assigned before
        /// the overlay is drawn.
        /// </summary>
        public SpriteBatch spriteBatch
        {
            get;
            set;
        }

        public float EffectAlpha
        {
            get { return effectAlpha; }
            set { effectAlpha = value; }
        }

        /// <summary>
        /// The overlay has two phases: while stayBlack is set, the mask stays fully opaque until
        /// stayBlackTimer passes stayBlackTime seconds; then drawMask is set and effectAlpha falls
        /// to zero.
        /// </summary>
        bool stayBlack = true;
        float stayBlackTime = 0.5f;
        float stayBlackTimer = 0f;
        bool drawMask = true;
        float effectAlpha = 1f;

        public AvatarManager(TrivGame game)
            : base(game)
        {
            game.AfterSpritebatchEnd += new TrivGame.AfterSpritebatchEndHandler(game_AfterSpritebatchEnd);
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);
        }

        private void game_AfterSpritebatchEnd(GameTime gameTime)
        {
            // Outside the Questions state the avatar and its overlay are not drawn at all.
            if (((TrivGame)Game).GameState == TrivGame.GameStateEnum.Questions)
                this.Draw(gameTime);
        }

        void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
        {
            UpdateAvatar();
        }

        void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            UpdateAvatar();
        }

        /// <summary>
        /// Callback for BeginGetFromGamer; it can run off the game thread and replaces the
        /// renderer (disposing the old one), animation and camera with new ones each time.
        /// </summary>
        protected void GetAvatarDes(IAsyncResult r)
        {
            avatarDesc = AvatarDescription.EndGetFromGamer(r);
            if (avatarRenderer != null)
                avatarRenderer.Dispose();
            avatarRenderer = new AvatarRenderer(avatarDesc, true);
            avatarAnimation = new AvatarAnimation(AvatarAnimationPreset.Stand0);

            // Halves the avatar, turns it 225 degrees about the vertical axis and shifts it left
            // and down; the camera below sits at (0, 1, 3) and looks toward (1, 0, 0).
            avatarRenderer.World = Matrix.CreateScale(0.5f) * Matrix.CreateRotationY(MathHelper.ToRadians(225)) * Matrix.CreateTranslation(new Vector3(-0.4f, -0.9f, 0));
            avatarRenderer.Projection = Matrix.CreatePerspectiveFieldOfView(
                MathHelper.ToRadians(45.0f),
                Game.GraphicsDevice.Viewport.AspectRatio,
                0.01f, 200.0f);
            avatarRenderer.View = Matrix.CreateLookAt(
                new Vector3(0.0f, 1.0f, 3.0f),
                new Vector3(1.0f, 0.0f, 0.0f),
                Vector3.Up);
        }

        public void SetAnimation(AvatarAnimationPreset preset)
        {
            avatarAnimation = new AvatarAnimation(preset);
        }

        public AvatarBodyType BodyType
        {
            get
            {
                // With nobody signed in no avatar loads, and there is no description to read.
                return avatarDesc == null ? default(AvatarBodyType) : avatarDesc.BodyType;
            }
        }

        public override void Initialize()
        {
            InitAvatar();
            base.Initialize();
        }

        private void InitAvatar()
        {
            // If no signed-in gamer has the game's player index, index stays 0 and the first
            // signed-in gamer is used.
            int index = 0;
            for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
            {
                if (Gamer.SignedInGamers[i].PlayerIndex == ((TrivGame)Game).PlayerIndex)
                {
                    index = i;
                    break;
                }
            }

            // Any exception from starting the request is swallowed, including indexing an empty
            // list when nobody is signed in; the previous avatar, or none, stays in place.
            try
            {
                AvatarDescription.BeginGetFromGamer(Gamer.SignedInGamers[index], GetAvatarDes, null);
            }
            catch
            {
            }

            // Restarts the overlay at fully opaque black with the hold phase first, so each
            // Initialize hides the avatar again.
            stayBlack = true;
            drawMask = false;
            effectAlpha = 1f;
        }

        public void UpdateAvatar()
        {
            int index = 0;
            for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
            {
                if (Gamer.SignedInGamers[i].PlayerIndex == ((TrivGame)Game).PlayerIndex)
                {
                    index = i;
                    break;
                }
            }
            try
            {
                AvatarDescription.BeginGetFromGamer(Gamer.SignedInGamers[index], GetAvatarDes, null);
            }
            catch
            {
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (stayBlack)
            {
                stayBlackTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (stayBlackTimer > stayBlackTime)
                {
                    stayBlackTimer = 0f;
                    drawMask = true;
                    stayBlack = false;
                }
            }

            if (drawMask)
            {
                // The fade steps 0.01 per update, not per second: from 1 it takes about 100
                // updates, roughly 1.7 seconds at 60 updates per second. Clamping lands it exactly
                // on 0, so the equality test ends the fade.
                effectAlpha -= 0.01f;
                effectAlpha = MathHelper.Clamp(effectAlpha, 0f, 1f);

                if (effectAlpha == 0f)
                {
                    drawMask = false;
                }
            }

            if (avatarRenderer != null && avatarRenderer.State == AvatarRendererState.Ready)
            {
                avatarAnimation.Update(gameTime.ElapsedGameTime, true);
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Until the asynchronous load has produced a renderer, this call throws on the null
            // fields; the exception is swallowed so the overlay below still draws.
            try
            {
                avatarRenderer.Draw(avatarAnimation.BoneTransforms, avatarAnimation.Expression);
            }
            catch
            {
            }

            // The black mask, scaled by effectAlpha, covers from (25, 175) to 25 pixels short of
            // the right and bottom edges.
            if (drawMask || stayBlack)
            {
                spriteBatch.Begin();
                spriteBatch.Draw(Game.Content.Load<Texture2D>("textures\\question_image_bg"),
                new Rectangle(25, 175, ((TrivGame)Game).Resolution.X - 50, ((TrivGame)Game).Resolution.Y - 200), Color.Black * effectAlpha);
                spriteBatch.End();
            }

            base.Draw(gameTime);
        }
    }
}
