/*
 * Shows the title screen: icon, shadowed title and start image fade in while background music
 * loops. The first connected pad to press Start becomes the game's player, may trigger a sign-in
 * prompt, and moves the game to level selection on the next update; Back on any pad exits. About a
 * second after the screen first appears it reads trial mode once and records the result in the
 * game's GameFull flag.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace TriviaGame.states
{
    public class SplashState : GameStateComponent
    {
        Rectangle iconRect;
        Rectangle subtitlePos;
        Vector2 titlePos;

        SpriteFont titleFont;
        SpriteFont subtitleFont;

        string subtitleText;
        string startButton;

        Song bgSong;

        Texture2D startImg;
        Texture2D icon;

        /// <summary>
        /// The trial check runs once, after checkTrialModeDelay milliseconds counted down in
        /// Update; Reset leaves both fields alone.
        /// </summary>
        bool isTrialMode = true;
        double checkTrialModeDelay = 1000;

        bool playerSelected = false;
        bool loadedSignIn = false;
        bool startedBgSong = false;
        float textAlpha = 0.0f;

        /// <summary>
        /// Initialize runs from the constructor because the game calls this state's Update and Draw
        /// directly instead of registering it as a component.
        /// </summary>
        public SplashState(TrivGame game, SpriteBatch spriteBatch) : base(game, spriteBatch) { Initialize(); }

        public override void Initialize()
        {
            icon = Game.Content.Load<Texture2D>(@"textures\icon");
            iconRect = new Rectangle();
            iconRect.Width = 350;
            iconRect.Height = 350;
            // Centered horizontally: at 1024 wide, X = 512 - 175 = 337.
            iconRect.X = Game.Resolution.X / 2 - iconRect.Width / 2;
            iconRect.Y = 50;

            titleFont = Game.Content.Load<SpriteFont>(@"fonts\Title");
            titlePos = new Vector2();
            titlePos.X = Game.Resolution.X / 2 - titleFont.MeasureString(Game.GameStrings["GameTitle"]).X / 2;
            // The title sits 50 pixels below the icon: Y = 50 + 350 + 50 = 450.
            titlePos.Y = iconRect.Bottom + 50;

            subtitleFont = Game.Content.Load<SpriteFont>(@"fonts\Subtitle");
            subtitleText = Game.GameStrings["StartScreenMessage"];
            startButton = Game.GameStrings["XboxStartButton"];
            subtitleText = string.Format(subtitleText, startButton);
            
            startImg = Game.Content.Load<Texture2D>(@"textures\start");
            subtitlePos = new Rectangle();
            subtitlePos.Width = 250;
            subtitlePos.Height = 100;
            subtitlePos.X = Game.Resolution.X / 2 - subtitlePos.Width / 2;
            // The start image ends 100 pixels above the bottom: at 768 high, Y = 768 - 100 - 100 =
            // 568.
            subtitlePos.Y = Game.Resolution.Y - 100 - subtitlePos.Height;

            bgSong = Game.Content.Load<Song>(@"sfx\background");

            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            if (!startedBgSong) {
                MediaPlayer.Play(bgSong);
                MediaPlayer.IsRepeating = true;
                startedBgSong = true;
            }

            // Set by a Start press in an earlier frame, so the switch happens one update later;
            // the rest of this update still runs.
            if (loadedSignIn) {
                Game.GameState = TrivGame.GameStateEnum.LevelSelect;
            }

            // Fades in at 0.4 per second, reaching full opacity after about 2.5 seconds; Draw
            // scales every color by it.
            if (textAlpha < 1.0f)
                textAlpha += 0.4f * (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (!playerSelected)
            {
                for (PlayerIndex x = PlayerIndex.One; x <= PlayerIndex.Four; x++)
                {
                    GamePadState state = GamePad.GetState(x);
                    if (state.IsConnected && state.IsButtonDown(Buttons.Start))
                    {
                        playerSelected = true;
                        Game.PlayerIndex = x;

                        // Prompts only when nobody is signed in and the Guide is closed; any
                        // exception is discarded and the player still moves on.
                        if (Gamer.SignedInGamers.Count == 0 && !Guide.IsVisible) {
                            try { Guide.ShowSignIn(1, false); }
                            catch { }
                        }
                            

                        loadedSignIn = true;
                        Game.PlaySound("button-press");
                    }
                    else if (GamePad.GetState(x).Buttons.Back == ButtonState.Pressed) 
                        Game.Exit();
                }
            }
            else { 
                for(PlayerIndex x = PlayerIndex.One; x <= PlayerIndex.Four; x++)
                    if (GamePad.GetState(x).Buttons.Back == ButtonState.Pressed)
                        Game.Exit();
            }

            if (isTrialMode && checkTrialModeDelay > 0)
            {
                checkTrialModeDelay -= gameTime.ElapsedGameTime.TotalMilliseconds;
                // The delay passes below zero only once, so Guide.IsTrialMode is read a single
                // time; GameFull is set to its opposite.
                if (checkTrialModeDelay < 0)
                {
                    isTrialMode = Guide.IsTrialMode;
                    if (isTrialMode) { Game.GameFull = false; }
                    else { Game.GameFull = true; }
                }
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch.Draw(icon, iconRect, Color.White * textAlpha);

            // A black copy offset by 4 pixels, drawn first, gives the title a drop shadow.
            SpriteBatch.DrawString(titleFont, Game.GameStrings["GameTitle"], new Vector2(titlePos.X + 4, titlePos.Y + 4), Color.Black * textAlpha);
            SpriteBatch.DrawString(titleFont, Game.GameStrings["GameTitle"], titlePos, Color.White * textAlpha);

            SpriteBatch.Draw(startImg, subtitlePos, Color.White * textAlpha);

            base.Draw(gameTime);
        }

        public override void Reset()
        {
            // Music restarts on the next update since startedBgSong is cleared.
            textAlpha = 0.0f;
            playerSelected = false;
            loadedSignIn = false;
            startedBgSong = false;
        }
    }
}
