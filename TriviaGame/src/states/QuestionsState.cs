/*
 * Runs a level's question screen. It draws the level frame, a progress bar, the current question's
 * image and text, three answer boxes and the score, and it reads the gamepad to pick an answer.
 * Each question's content fades in through textAlpha, and input is read only after that fade
 * finishes. An answer adds its points, shows a rising "+N", plays a sound and sets an avatar
 * reaction. It then either moves to the next question or records the score and switches the game
 * to the Complete state. Reset restarts the avatar overlay and the score.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using TriviaData;

namespace TriviaGame.states
{
    public class QuestionsState : GameStateComponent
    {
        /// <summary>
        /// Full pixel width of the bar's middle strip, which starts at x = 415; with both 10-pixel
        /// corners, a full bar spans 405 to 988.
        /// </summary>
        private const int MAX_BAR_LENGTH = 563;

        #region Properties

        private int currentQuestion = 0;
        private int CurrentQuestion
        {
            get { return currentQuestion; }
            // Clamps into 0 to QuestionCount - 1 of the current level; for example, 7 with 5
            // questions becomes 4.
            set
            {
                if (value < 0)
                    value = 0;

                if (value >= CurrentLevel.QuestionCount)
                    value = CurrentLevel.QuestionCount - 1;

                currentQuestion = value;
            }
        }

        private TriviaData.TriviaLevelData CurrentLevel
        {
            get
            {
                return Game.GameLevelData[Game.CurrentLevel];
            }
        }

        private int currentPoints = 0;
        private int CurrentPoints
        {
            get { return currentPoints; }
            set
            {
                // Negative totals are raised to 0.
                if (value < 0) { value = 0; }
                currentPoints = value;
            }
        }

        #endregion

        #region Members

        private AvatarManager avatarManager;
        /// <summary>
        /// textAlpha fades the current question in from 0 to 1. titleLoaded becomes true the first
        /// time it reaches 1, and from then on the frame elements stay fully opaque.
        /// </summary>
        private float textAlpha = 0f;
        private bool titleLoaded = false;
        /// <summary>
        /// Index, 0 to 2, of the answer box that pulses; flashingAlpha and flashFadeDown drive the
        /// pulse.
        /// </summary>
        private int currentFlashing = 0;
        private float flashingAlpha = 1f;
        private bool flashFadeDown = true;
        private int floatingNumberY = 0;
        private float floatingNumberAlpha = 0f;
        private int lastPoints = 0;

        #endregion

        #region Constructor

        public QuestionsState(TrivGame game, SpriteBatch spriteBatch)
            : base(game, spriteBatch)
        {
            // This state calls the avatar manager's Update itself; the manager draws through the
            // game's after-sprite-batch event.
            avatarManager = new AvatarManager(Game);
            avatarManager.EffectAlpha = 1f;
            avatarManager.spriteBatch = spriteBatch;
        }

        #endregion

        #region Drawing

        private void DrawAnswers()
        {
            // Three answer boxes share two thirds of the screen width; at 1024 wide this gives
            // 1024 / 3 * 2 / 3 - 40 = 187 pixels per box (integer division).
            int w = Game.Resolution.X / 3 * 2 / 3 - 40;
            // At 768 pixels high each box is 768 / 3 - 100 = 156 pixels tall.
            int h = (Game.Resolution.Y / 3) - 100;
            int jw = 88; // gamepad button width
            int jh = 88; // gamepad button height

            // Answer index i maps to gamepad button X, Y or A. The lowercase letter names the box
            // texture and the uppercase letter names the button textures.
            char[] type = "XYA".ToCharArray();

            for (int i = 0; i < CurrentLevel.Questions[CurrentQuestion].PossibleAnswers.Length; i++)
            {
                StringBuilder wrapped = TextWrap.WrapText(CurrentLevel.Questions[CurrentQuestion].PossibleAnswers[i].AnswerText, w - 10, Game.Content.Load<SpriteFont>("fonts\\Answers"));

                // Boxes start at x = 395 and step by w + 15; button icons start at x = 445 and
                // step by 88 + 88 + 26 = 202 pixels.
                Rectangle p = new Rectangle(395 + ((w+15) * i), Game.Resolution.Y - 200 - h, w, h);
                Rectangle j = new Rectangle(445 + ((jw + 88 + 26) * i), Game.Resolution.Y - 210 - jh, jw, jh);

                // Only the box at currentFlashing is multiplied by the pulsing alpha; the others
                // stay fully opaque.
                SpriteBatch.Draw(Game.Content.Load<Texture2D>("textures\\button_" + type[i].ToString().ToLower()), p, this.currentFlashing == i ? Color.White * flashingAlpha : Color.White);
                SpriteBatch.Draw(Game.Content.Load<Texture2D>("textures\\buttons\\buttonGlow_" + type[i].ToString().ToUpper()), j, this.currentFlashing == i ? Color.White * flashingAlpha : Color.White);
                SpriteBatch.Draw(Game.Content.Load<Texture2D>("textures\\buttons\\buttonOn_" + type[i].ToString().ToUpper()), j, Color.White);

                SpriteBatch.DrawString(Game.Content.Load<SpriteFont>("fonts\\Answers"), wrapped, new Vector2(p.X + 10, p.Y + 10), Color.White * textAlpha);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Frame elements fade with textAlpha only until titleLoaded is set. After that only
            // the question's own image, text and answer text fade in again for each question.
            SpriteBatch.Draw(Game.Content.Load<Texture2D>("textures\\levels_title_bg"), new Rectangle(25, 25, Game.Resolution.X - 50, 150),
                titleLoaded ? Color.White : Color.White * textAlpha);

            SpriteBatch.Draw(Game.Content.Load<Texture2D>("textures\\quiz_bottom"), new Rectangle(25, Game.Resolution.Y - 175, Game.Resolution.X - 50, 150),
                titleLoaded ? Color.White : Color.White * textAlpha);

            DrawProgressBar();

            SpriteBatch.Draw(Game.Content.Load<Texture2D>("textures\\icon"),
                new Rectangle(35, 35, 115, 115),
                titleLoaded ? Color.White : Color.White * textAlpha);

            SpriteBatch.Draw(Game.Content.Load<Texture2D>("textures\\question_image_bg"),
                new Rectangle(385, 185, Game.Resolution.X - 415, 400),
                titleLoaded ? Color.White : Color.White * textAlpha);

            SpriteBatch.Draw(Game.Content.Load<Texture2D>("textures\\shadow"),
                new Rectangle(65, Game.Resolution.Y - 130, 100, 85), titleLoaded ? Color.White : Color.White * textAlpha);

            // Image names use 1-based numbers: level index 0 with question index 2 loads
            // level1_question3.
            Texture2D image = Game.Content.Load<Texture2D>("textures\\question_images\\level" + (Game.CurrentLevel + 1) + "_question" + (CurrentQuestion + 1));
            SpriteBatch.Draw(image, new Rectangle() { Width = 350, Height = 400, X = 27, Y = 185 }, Color.White * textAlpha);

            // The title is drawn twice, with the black copy 4 pixels right and down under the
            // white one as a shadow; the score below does the same.
            SpriteBatch.DrawString(Game.Content.Load<SpriteFont>("fonts\\Title"), Game.GameLevelData[Game.CurrentLevel].Title, new Vector2(169, 64), titleLoaded ? Color.Black : Color.Black * textAlpha);
            SpriteBatch.DrawString(Game.Content.Load<SpriteFont>("fonts\\Title"), Game.GameLevelData[Game.CurrentLevel].Title, new Vector2(165, 60), titleLoaded ? Color.White : Color.White * textAlpha);

            StringBuilder wrapped = TextWrap.WrapText(CurrentLevel.Questions[CurrentQuestion].QuestionText, 600, Game.Content.Load<SpriteFont>("fonts\\Subtitle"));

            SpriteBatch.DrawString(
                Game.Content.Load<SpriteFont>("fonts\\Subtitle"), wrapped, new Vector2(400, 225), Color.White * textAlpha);

            SpriteBatch.DrawString(Game.Content.Load<SpriteFont>("fonts\\Subtitle"),
                String.Concat(CurrentPoints, " ", Game.GameStrings["PointsCaption"]), new Vector2(829, 649),
                titleLoaded ? Color.Black : Color.Black * textAlpha);

            SpriteBatch.DrawString(Game.Content.Load<SpriteFont>("fonts\\Subtitle"),
                String.Concat(CurrentPoints, " ", Game.GameStrings["PointsCaption"]), new Vector2(825, 645),
                titleLoaded ? Color.White : Color.White * textAlpha);

            DrawAnswers();

            DrawFloatingNumber();

            base.Draw(gameTime);
        }

        private void DrawFloatingNumber()
        {
            if (this.floatingNumberAlpha > 0f)
            {
                SpriteBatch.DrawString(
                Game.Content.Load<SpriteFont>("fonts\\Subtitle"),
                String.Concat("+", lastPoints),
                new Vector2(805, floatingNumberY),
                Color.White * floatingNumberAlpha);
            }
        }

        private void DrawProgressBar()
        {
            // The middle strip is 563 × PercentageComplete pixels wide from x = 415. The mirrored
            // right corner sits at 978 - (563 - x) = 415 + x, right after the strip: halfway, x =
            // 281 and the corner is at 696.
            Texture2D corner = Game.Content.Load<Texture2D>("textures\\progress_bar_corner");

            // left corner
            SpriteBatch.Draw(corner, new Rectangle(405, 610, 10, 108), Color.White);

            // progress bar
            int x = (int)(MAX_BAR_LENGTH * PercentageComplete);
            SpriteBatch.Draw(Game.Content.Load<Texture2D>("textures\\progress_bar1px"), new Rectangle(415, 609, x, 110), Color.White);

            // right corner
            SpriteBatch.Draw(corner, new Rectangle(978 - (MAX_BAR_LENGTH - x), 610, 10, 108), null, Color.White, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0f);
        }

        #endregion

        #region Questions Methods

        private void CompleteLevel()
        {
            // The score is stored as a fraction of the level total; for example, 30 of 48 points
            // gives 0.625. Leaving the Questions state also stops the avatar from drawing.
            Game.LastScore = (float)CurrentPoints / CurrentLevel.TotalPoints;
            Game.GameState = TrivGame.GameStateEnum.Complete;
        }

        private float PercentageComplete
        {
            get
            {
                // Uses the 0-based index, so the bar is empty on the first question and reaches at
                // most (n - 1) / n on the last.
                return (float)CurrentQuestion / CurrentLevel.QuestionCount;
            }
        }

        private void SelectAnswer(int index)
        {
            // An index beyond this question's answers is ignored, and nothing is scored or
            // advanced.
            if (CurrentLevel.Questions[CurrentQuestion].PossibleAnswers.Length > index)
            {
                int points = CurrentLevel.Questions[CurrentQuestion].PossibleAnswers[index].Points;

                lastPoints = points;
                floatingNumberY = 645;
                floatingNumberAlpha = 1f;
                try
                {
                    // The sound name comes from the points, so 8 gives plus8points; if that call
                    // throws, plus4points plays instead.
                    Game.PlaySound("plus" + points + "points");
                }
                catch
                {
                    Game.PlaySound("plus4points");
                }

                // BodyType reads the avatar description, which exists only after the asynchronous
                // avatar load completes; until then it gives the default body type.
                bool boy = avatarManager.BodyType == AvatarBodyType.Male;
                // Points of 0, 4, 8 and 12 pick a reaction, with the first two depending on body
                // type; any other value keeps the current animation.
                switch (points)
                {
                    case 0:
                        if (boy)
                        {
                            avatarManager.SetAnimation(AvatarAnimationPreset.MaleAngry);
                        }
                        else
                        {
                            avatarManager.SetAnimation(AvatarAnimationPreset.FemaleAngry);
                        }
                        break;
                    case 4:
                        if (boy)
                        {
                            avatarManager.SetAnimation(AvatarAnimationPreset.MaleConfused);
                        }
                        else
                        {
                            avatarManager.SetAnimation(AvatarAnimationPreset.FemaleConfused);
                        }
                        break;
                    case 8:
                        avatarManager.SetAnimation(AvatarAnimationPreset.Clap);
                        break;
                    case 12:
                        avatarManager.SetAnimation(AvatarAnimationPreset.Celebrate);
                        break;
                }

                // Points are added before the last-question check, so the final answer is included
                // in the score that CompleteLevel records.
                CurrentPoints += points;

                if (CurrentQuestion == CurrentLevel.QuestionCount - 1)
                    CompleteLevel();
                else
                    CurrentQuestion += 1;

                // Resetting textAlpha fades the next question in. It also blocks input until that
                // question is fully visible, since Update reads the gamepad only once textAlpha
                // reaches 1.
                textAlpha = 0f;
            }
        }

        #endregion

        #region Overrides

        public override void Reset()
        {
            // reset avatar manager, too
            avatarManager.Initialize();

            CurrentPoints = 0;
            CurrentQuestion = 0;
            textAlpha = 0f;

            // All buttons start as held, so a button still pressed when the level begins must be
            // released before it can answer.
            yDown = aDown = xDown = true;
        }

        bool yDown = true, aDown = true, xDown = true;

        public override void Update(GameTime gameTime)
        {
            if (floatingNumberAlpha > 0f)
            {
                // At 0.8 per second the "+N" fades out in 1.25 seconds while rising 2 pixels per
                // update, about 150 pixels at 60 updates per second.
                floatingNumberAlpha -= 0.8f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                floatingNumberY -= 2;
            }

            // The pulse swings between 0.3 and just over 1 at 1 unit per second. Each time it
            // passes 1 the highlight moves to the next box (0, 1, 2, then 0 again), so each box
            // pulses for about 1.4 seconds.
            if (flashingAlpha > 1f)
            {
                flashFadeDown = true;

                if (this.currentFlashing < 2)
                    currentFlashing += 1;
                else
                    currentFlashing = 0;
            }
            if (flashingAlpha <= 0.3f)
            {
                flashFadeDown = false;
            }

            if (flashFadeDown)
            {
                flashingAlpha -= 1f * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            else
            {
                flashingAlpha += 1f * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }

            if (textAlpha < 1f)
            {
                // At 0.8 per second the fade-in takes 1.25 seconds, and no answer can be chosen
                // during it.
                textAlpha += 0.8f * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            else
            {
                titleLoaded = true;
                GamePadState state = GamePad.GetState(Game.PlayerIndex);

                // Only one button is handled per update, with X checked before Y and Y before A. A
                // down flag marks its button as already held, so an answer fires only when a
                // button goes from released to pressed. Releasing every button clears all the
                // flags.
                if (state.IsConnected)
                {
                    if (state.IsButtonDown(Buttons.X))
                    {
                        if (!xDown)
                        {
                            this.SelectAnswer(0);
                            aDown = yDown = false;
                        }
                        xDown = true;
                    }

                    else if (state.IsButtonDown(Buttons.Y))
                    {
                        if (!yDown)
                        {
                            SelectAnswer(1);
                            aDown = xDown = false;
                        }
                        yDown = true;
                    }

                    else if (state.IsButtonDown(Buttons.A))
                    {
                        if (!aDown)
                        {
                            SelectAnswer(2);
                            xDown = yDown = false;
                        }
                        aDown = true;
                    }

                    else
                        xDown = yDown = aDown = false;
                }
            }

            // Drives the avatar's overlay fade and animation each frame.
            avatarManager.Update(gameTime);

            base.Update(gameTime);
        }

        #endregion
    }
}
