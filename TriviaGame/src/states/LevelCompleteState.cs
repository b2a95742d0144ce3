/*
 * Shows the result screen after a level: the level image, score percentage, level title and A/B
 * hints fade in while victory music plays. Reset must run on each entry, because it starts the
 * cue, re-arms both held flags and zeroes the fade. Update raises the fade and polls only
 * Game.PlayerIndex's pad, acting on a button only when it goes from up to down. A switches to
 * Questions and B to LevelSelect, each after stopping the cue. Draw reads LastScore, CurrentLevel
 * and GameLevelData anew every frame.
 */
using TriviaData;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace TriviaGame.states
{
    /// <summary>
    /// Score screen after a level. A restarts the same level and B returns to level select. Only
    /// the pad that started the level is read.
    /// </summary>
    public class LevelCompleteState : GameStateComponent
    {
        /// <summary>
        /// Horizontally centered in Reset-independent setup; with a 1280 px width, X = 640 - 175 =
        /// 465, and the icon spans y 50 to 550.
        /// </summary>
        private Rectangle iconRect;
        private SpriteFont subtitleFont;
        private string percentCorrect;
        /// <summary>
        /// Fade factor multiplied into every color in Draw; Reset sets it to 0.
        /// </summary>
        private float textAlpha;
        /// <summary>
        /// Both buttons start as held, so the press that ended the level cannot immediately trigger
        /// retry or back.
        /// </summary>
        private bool aDown = true;
        private bool bDown = true;

        private Cue gameWonMusic;

        public LevelCompleteState(TrivGame game, SpriteBatch spriteBatch)
            : base(game, spriteBatch)
        {
            iconRect = new Rectangle();
            iconRect.Width = 350;
            iconRect.Height = 500;
            iconRect.X = Game.Resolution.X / 2 - iconRect.Width / 2;
            iconRect.Y = 50;

            subtitleFont = Game.Content.Load<SpriteFont>(@"fonts\Subtitle");
        }

        public override void Update(GameTime gameTime)
        {
            // At 0.6 per second the fade takes about 1.67 s, and the last step can carry it
            // slightly past 1.
            if (textAlpha < 1)
                textAlpha += 0.6f * (float)gameTime.ElapsedGameTime.TotalSeconds;

            // If this one pad is disconnected, no input is read and the screen stays as it is.
            GamePadState gamePadState = GamePad.GetState(Game.PlayerIndex);
            if (gamePadState.IsConnected)
            {
                // B is tested before A, so holding both counts as B; firing one button clears the
                // other's held flag.
                if (gamePadState.IsButtonDown(Buttons.B))
                {
                    if (!bDown)
                    {
                        Game.StopSound(gameWonMusic);
                        Game.GameState = TrivGame.GameStateEnum.LevelSelect;
                        aDown = false;
                    }

                    bDown = true;
                }
                else if (gamePadState.IsButtonDown(Buttons.A))
                {
                    if (!aDown)
                    {
                        Game.StopSound(gameWonMusic);
                        Game.GameState = TrivGame.GameStateEnum.Questions;
                        bDown = false;
                    }

                    aDown = true;
                }
                else
                {
                    // Only after both buttons are seen up here can the next press fire.
                    aDown = bDown = false;
                }
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // LastScore is treated as a 0..1 fraction and truncated to a whole percent. For
            // example, 0.876 gives 87.
            percentCorrect = string.Format(Game.GameStrings["LevelCompleteCorrectPercent"], (int)(Game.LastScore * 100));

            // Content.Load runs every frame, and ContentManager returns the cached asset after the
            // first load; level index 0 maps to the asset level1.
            SpriteBatch.Draw(
                Game.Content.Load<Texture2D>(@"textures\level_images\level" + (Game.CurrentLevel + 1)),
                iconRect,
                Color.White * textAlpha
            );

            SpriteBatch.Draw(
                Game.Content.Load<Texture2D>(@"textures\level_complete_bottom"),
                new Rectangle(25, Game.Resolution.Y - 200, Game.Resolution.X - 50, 150),
                Color.White * textAlpha
            );

            // A black copy offset by 4 px is drawn first as a shadow, then the white text on top.
            SpriteBatch.DrawString(subtitleFont, percentCorrect,
                                   new Vector2(50, Game.Resolution.Y - 150) + new Vector2(4, 4),
                                   Color.Black * textAlpha);

            SpriteBatch.DrawString(subtitleFont, percentCorrect,
                                   new Vector2(50, Game.Resolution.Y - 150),
                                   Color.White * textAlpha);

            string levelTitle = Game.GameLevelData[Game.CurrentLevel].Title;
            Vector2 strSize = subtitleFont.MeasureString(levelTitle);

            // Centered at y 520, which lies over the lower part of the icon (50 to 550).
            Vector2 lineDrawPos = new Vector2(Game.Resolution.X / 2 - strSize.X / 2, 520);

            SpriteBatch.DrawString(subtitleFont, levelTitle,
                                   lineDrawPos + new Vector2(4, 4),
                                   Color.Black * textAlpha);

            SpriteBatch.DrawString(subtitleFont, levelTitle,
                                   lineDrawPos,
                                   Color.White * textAlpha);

            // The hint icons use fixed X positions, so they do not move with Resolution.X.
            SpriteBatch.Draw(
                Game.Content.Load<Texture2D>(@"textures\a_retry"),
                new Rectangle(745, Game.Resolution.Y - 190, 120, 120),
                Color.White * textAlpha
            );
            
            SpriteBatch.Draw(
                Game.Content.Load<Texture2D>(@"textures\b_see_levels"),
                new Rectangle(870, Game.Resolution.Y - 190, 120, 120),
                Color.White * textAlpha
            );

            SpriteBatch.Draw(
                Game.Content.Load<Texture2D>(@"textures\buttons\buttonOn_A"),
                new Rectangle(760, Game.Resolution.Y - 160, 88, 88),
                Color.White * textAlpha
            );

            SpriteBatch.Draw(
                Game.Content.Load<Texture2D>(@"textures\buttons\buttonOn_B"),
                new Rectangle(885, Game.Resolution.Y - 160, 88, 88),
                Color.White * textAlpha
            );


            base.Draw(gameTime);
        }

        public override void Reset()
        {
            // Music starts on every entry into this state. Both exit paths stop this cue before
            // changing state.
            gameWonMusic = Game.PlaySound("gamewon");
            aDown = bDown = true;
            textAlpha = 0f;
        }
    }
}
