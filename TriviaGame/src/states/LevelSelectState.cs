/*
 * Runs the level-picking screen. Update polls up to four gamepads at most once every 100 ms,
 * moving a clamped cursor (currentLevel) and a scrolling window (Offset) of at most three visible
 * levels; Draw renders that window plus either the instructions or a notice that the full version
 * is needed. Pressing A either starts the chosen level through CanGameRun and SelectLevel, or,
 * when play isn't allowed, opens the marketplace or raises a timed message through
 * LaunchOnScreenMessage. While that message is up, Update steps an indicator through four player
 * slots and then settles on the slot of the pad that pressed A; Draw reads this from showLeds and
 * stopSearch. Per-pad aDown/bDown latches make each A or B press act once, and Reset re-arms them.
 */
using System;
using System.Linq;
using TriviaData;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;

namespace TriviaGame.states
{
    /// <summary>
    /// A game state that owns level selection; it reads and writes shared game flags such as
    /// GameFull, HasRunOnce, CurrentLevel and GameState.
    /// </summary>
    public class LevelSelectState : GameStateComponent
    {
        /// <summary>
        /// Upper bound on tiles shown at once; maxCount is the smaller of this and the number of
        /// levels.
        /// </summary>
        private const int MAX_BUTTONS = 3;
        /// <summary>
        /// Tile width in pixels, used both for drawing and for the spacing formula in Draw.
        /// </summary>
        private const int MAX_BUTTON_SIZE = 300;

        private string instructions;
        private Vector2 instrucPos;
        private Vector2 instrucPosB;
        private SpriteFont instrucFont;
        private SpriteFont instrucFontSmall;
        /// <summary>
        /// Fades in from 0 at 0.4 per second, so full opacity takes about 2.5 s; every draw call
        /// multiplies its colour by it.
        /// </summary>
        private float textAlpha = 0.0f;

        /// <summary>
        /// Setter clamps into 0..Count-1 and plays a sound only when the value actually changes, so
        /// pushing left at level 0 is silent; the upper clamp runs last, so an empty level list
        /// yields -1.
        /// </summary>
        private int currentLevel
        {
            get
            {
                return _currentLevel;
            }
            set
            {
                if (value < 0) value = 0;
                if (value >= Game.GameLevelData.Count) value = Game.GameLevelData.Count - 1;
                if (_currentLevel != value)
                {
                    _currentLevel = value;
                    // A failing sound is swallowed so navigation still works.
                    try { Game.PlaySound("button-press"); }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Index of the first visible tile, clamped like currentLevel but without a sound; Update
        /// nudges it so the cursor stays inside the window.
        /// </summary>
        private int Offset
        {
            get
            {
                return _offset;
            }
            set
            {
                if (value < 0) value = 0;
                if (value >= Game.GameLevelData.Count)
                    value = Game.GameLevelData.Count - 1;
                _offset = value;
            }
        }

        /// <summary>
        /// Number of tiles drawn, fixed in the constructor from the level count.
        /// </summary>
        private int maxCount = 0;
        /// <summary>
        /// True while the trial/sign-in message shows; Update then runs its timers and Draw swaps
        /// the header for the message.
        /// </summary>
        private bool dialogOnScreen = false;

        private Texture2D[] ledTextures = new Texture2D[4];
        /// <summary>
        /// One flag per player slot 0..3 (PlayerIndex cast to int); Draw paints indicator art for
        /// each set flag.
        /// </summary>
        private bool[] showLeds = new bool[4];
        /// <summary>
        /// False while the indicator is still cycling; set once stopSearchTime passes.
        /// </summary>
        private bool stopSearch = false;

        /// <summary>
        /// Pad slot that pressed A without being allowed to play; the indicator settles on it.
        /// </summary>
        private int signedOffIndex = 0;

        private Vector2 dialogPosA;
        private Vector2 dialogPosB;
        private Vector2 dialogPosC;
        private float dialogOnScreenTimer = 0.0f;
        /// <summary>
        /// Seconds before the message closes on its own.
        /// </summary>
        private float dialogOnScreenTime = 4.0f;

        private Vector2 ledPosition;
        private float ledTimer = 0.0f;
        /// <summary>
        /// Seconds the indicator stays on each slot while cycling.
        /// </summary>
        private float ledTime = 0.2f;
        private int ledIndex = 0;

        private float stopSearchTimer = 0.0f;
        /// <summary>
        /// Seconds of cycling before the indicator settles; with a 4 s message the settled slot
        /// shows for about the last 2 s.
        /// </summary>
        private float stopSearchTime = 2.0f;

        /// <summary>
        /// Per-pad latches: true means the button was already handled or seen held, so actions fire
        /// only after the button has been released and pressed again.
        /// </summary>
        private bool[] aDown = new bool[4];
        private bool[] bDown = new bool[4];
        /// <summary>
        /// Total game time in milliseconds of the last input poll.
        /// </summary>
        private double lastInput = 0;

        private int _currentLevel;
        private int _offset;

        public LevelSelectState(TrivGame game, SpriteBatch spriteBatch)
            : base(game, spriteBatch)
        {
            instructions = Game.GameStrings["LevelSelectInstructions"];
            instrucFont = Game.Content.Load<SpriteFont>(@"fonts\Subtitle");
            instrucFontSmall = Game.Content.Load<SpriteFont>(@"fonts\SubtitleSmall");

            instrucPos = new Vector2();
            // Centres the text: half the screen width minus half the measured text width.
            instrucPos.X = Game.Resolution.X / 2 - instrucFont.MeasureString(instructions).X / 2;
            instrucPos.Y = 65;

            instrucPosB = new Vector2();
            // Shares Y = 65 with the instructions because Draw shows only one of the two.
            instrucPosB.X = Game.Resolution.X / 2 - instrucFont.MeasureString("Levels require the full version of the game.").X / 2;
            instrucPosB.Y = 65;

            // Example: five levels give 3 tiles, two levels give 2.
            maxCount = (game.GameLevelData.Count > MAX_BUTTONS) ? MAX_BUTTONS : game.GameLevelData.Count;

            // Latches start set so a button still held from the previous screen doesn't fire here.
            for (int i = 0; i < 4; i++)
            {
                aDown[i] = bDown[i] = true;
            }

            dialogPosA = new Vector2(100, 55);
            dialogPosC = new Vector2(100, 55);
            dialogPosB = new Vector2(100, 100);

            // Positions A and C share Y = 55 because Draw picks one by whether level 0 is
            // selected.
            dialogPosA.X = Game.Resolution.X / 2 - instrucFontSmall.MeasureString("Your trial period has expired.").X / 2;
            dialogPosC.X = Game.Resolution.X / 2 - instrucFontSmall.MeasureString("This level is not available.").X / 2;
            dialogPosB.X = Game.Resolution.X / 2 - instrucFontSmall.MeasureString("For the full version of the game, please sign in to Xbox LIVE.").X / 2;

            // Indicator sits 135 px from the right edge, 10 px above the message line.
            ledPosition = new Vector2(Game.Resolution.X - 135, dialogPosA.Y - 10);
        }

        public override void Update(GameTime gameTime)
        {
            // Can overshoot 1 slightly on the last step, which only saturates the colour.
            if (textAlpha < 1)
                textAlpha += 0.4f * (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Input is read at most every 100 ms, so holding the stick or pad steps about ten
            // levels a second; left/right have no latch and repeat while held.
            if (gameTime.TotalGameTime.TotalMilliseconds - lastInput >= 100)
            {
                for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                {
                    GamePadState gamePadState = GamePad.GetState(i);

                    if (gamePadState.IsConnected)
                    {
                        // Any negative stick X counts as left, as well as the d-pad.
                        if (gamePadState.DPad.Left == ButtonState.Pressed ||
                            gamePadState.ThumbSticks.Left.X < 0)
                        {
                            currentLevel--;
                            // Moving the cursor dismisses any open message.
                            dialogOnScreen = false;

                            // While not unlocked, each move re-checks trial mode; the loop body
                            // only runs when at least one gamer is signed in, and a non-trial
                            // result marks the game full.
                            if (!Game.GameFull)
                            {
                                for (int j = 0; j < Gamer.SignedInGamers.Count; j++)
                                {
                                    if (!Guide.IsTrialMode)
                                            Game.GameFull = true;
                                }
                            }
                        }

                        if (gamePadState.DPad.Right == ButtonState.Pressed ||
                            gamePadState.ThumbSticks.Left.X > 0)
                        {
                            currentLevel++;
                            dialogOnScreen = false;

                            if (!Game.GameFull)
                            {
                                for (int j = 0; j < Gamer.SignedInGamers.Count; j++)
                                {
                                    if (!Guide.IsTrialMode)
                                        Game.GameFull = true;
                                }
                            }
                        }

                        // B is tested first, so holding A and B together acts as B.
                        if (gamePadState.IsButtonDown(Buttons.B))
                        {
                            // B leaves for the splash screen, or only closes the message if one is
                            // open; clearing aDown lets the next A press act at once.
                            if (!bDown[(int)i])
                            {
                                if (!dialogOnScreen)
                                {
                                    Game.GameState = TrivGame.GameStateEnum.Splash;
                                    aDown[(int)i] = false;
                                }
                                else
                                {
                                    dialogOnScreen = false;
                                    aDown[(int)i] = false;
                                }
                            }

                            bDown[(int)i] = true;
                        }
                        else if (gamePadState.IsButtonDown(Buttons.A))
                        {
                            // CanGameRun is called on every poll while A is held, latched or not,
                            // and may change HasRunOnce or GameFull as a side effect.
                            if (CanGameRun())
                            {
                                if (!aDown[(int)i])
                                {
                                    // Records which pad chose the level before switching state.
                                    Game.PlayerIndex = i;
                                    SelectLevel();
                                    bDown[(int)i] = false;
                                }

                                aDown[(int)i] = true;
                            }
                            else
                            {
                                // A pressed without permission: clearing bDown lets a following B
                                // act immediately.
                                if (!aDown[(int)i])
                                {
                                    bDown[(int)i] = false;
                                    bool somethingHappened = false;

                                    // Only acts in trial mode when the system guide is hidden and
                                    // no message is already showing.
                                    if (Guide.IsTrialMode && !Guide.IsVisible && !dialogOnScreen)
                                    {
                                        // Looks for the signed-in gamer on this pad: with purchase
                                        // rights the marketplace opens and the search stops;
                                        // without them the message shows for this slot.
                                        for (int j = 0; j < Gamer.SignedInGamers.Count; j++)
                                        {
                                            if (Gamer.SignedInGamers[j].PlayerIndex == i)
                                            {
                                                if (Gamer.SignedInGamers[j].Privileges.AllowPurchaseContent && !Guide.IsVisible)
                                                {
                                                    somethingHappened = true;
                                                    // Marketplace failures are swallowed so the screen
                                                    // keeps running.
                                                    try { Guide.ShowMarketplace(Gamer.SignedInGamers[j].PlayerIndex); }
                                                    catch { }

                                                    break;
                                                }
                                                else
                                                {
                                                    somethingHappened = true;
                                                    signedOffIndex = (int)i;
                                                    LaunchOnScreenMessage();
                                                }
                                            }
                                        }

                                        // No signed-in gamer on this pad, so the message shows
                                        // with this pad's slot.
                                        if (!somethingHappened)
                                        {
                                            signedOffIndex = (int)i;
                                            LaunchOnScreenMessage();
                                        }
                                    }
                                    else if (dialogOnScreen)
                                    {
                                        dialogOnScreen = false;
                                    }
                                }

                                aDown[(int)i] = true;
                            }
                        }
                        else
                        {
                            // Neither A nor B held on this pad, so both latches release.
                            aDown[(int)i] = bDown[(int)i] = false;
                        }
                    }
                }

                lastInput = gameTime.TotalGameTime.TotalMilliseconds;
            }

            // Scrolls the window one step per frame toward the cursor. Example: maxCount 3, Offset
            // 0, cursor moves to 3 → Offset becomes 1, showing levels 1 to 3.
            if (currentLevel >= Offset + maxCount)
            {
                Offset++;
            }
            else if (currentLevel < Offset)
            {
                Offset--;
            }

            // Message timers run only while it is visible; the 4 s close resets only its own
            // timer.
            if (dialogOnScreen)
            {
                dialogOnScreenTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (dialogOnScreenTimer > dialogOnScreenTime)
                {
                    dialogOnScreen = false;
                    dialogOnScreenTimer = 0.0f;
                }

                stopSearchTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (stopSearchTimer > stopSearchTime)
                {
                    // Stops cycling and lights just the slot recorded in signedOffIndex, which
                    // comes from a PlayerIndex and so is 0..3.
                    stopSearch = true;
                    for (int i = 0; i < showLeds.Length; i++)
                        showLeds[i] = false;
                    showLeds[signedOffIndex] = true;
                    stopSearchTimer = 0.0f;
                }

                // While cycling, the lit slot advances 0→1→2→3→0 every 0.2 s.
                if (!stopSearch)
                {
                    ledTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (ledTimer > ledTime)
                    {
                        ledIndex++;
                        if (ledIndex > 3)
                        {
                            ledIndex = 0;
                        }

                        for (int i = 0; i < showLeds.Length; i++)
                            showLeds[i] = false;
                        showLeds[ledIndex] = true;
                        ledTimer = 0.0f;
                    }
                }
            }
            
            base.Update(gameTime);
        }

        /// <summary>
        /// Opens the message and restarts both timers; showLeds and ledIndex keep their values, so
        /// cycling resumes from the last lit slot.
        /// </summary>
        private void LaunchOnScreenMessage()
        {
            dialogOnScreen = true;
            stopSearch = false;
            dialogOnScreenTimer = 0.0f;
            stopSearchTimer = 0.0f;
        }

        /// <summary>
        /// Play is allowed when the game is already full; otherwise level 0 may be played once,
        /// tracked by HasRunOnce; otherwise any signed-in gamer outside trial mode unlocks the full
        /// game.
        /// </summary>
        private bool CanGameRun()
        {
            bool canRun = false;

            if (Game.GameFull)
            {
                canRun = true;
            }
            else
            {
                // Returns early so the free run of level 0 is consumed on the same call that
                // grants it.
                if (!Game.HasRunOnce && currentLevel == 0)
                {
                    canRun = true;
                    Game.HasRunOnce = true;
                    return canRun;
                }

                for (int j = 0; j < Gamer.SignedInGamers.Count; j++)
                {
                    if (!Guide.IsTrialMode)
                    {
                        canRun = true;
                        Game.GameFull = true;
                    }
                }
            }

            return canRun;
        }

        /// <summary>
        /// Hands the chosen index to the game, switches to the question state, and stops background
        /// music before playing the press sound.
        /// </summary>
        private void SelectLevel()
        {
            Game.CurrentLevel = currentLevel;
            Game.GameState = TrivGame.GameStateEnum.Questions;
            MediaPlayer.Stop();

            Game.PlaySound("button-press");
        }

        public override void Draw(GameTime gameTime)
        {
            int buttonWidth = MAX_BUTTON_SIZE;
            // Tiles start at y = 225, so with height 400 they end at 625 and titles sit 20 px
            // below that.
            int buttonHeight = 400;
            // Free space is split into maxCount + 1 equal gaps around the buttons. Example: width
            // 1024 and 3 buttons of 300 give (1024 - 900) / 4 = 31.
            int buttonSpacing = (Game.Resolution.X - (buttonWidth * maxCount)) / (maxCount + 1);

            // Title banner inset 25 px from the left, right and top edges, 150 px tall.
            SpriteBatch.Draw(
                Game.Content.Load<Texture2D>(@"textures\levels_title_bg"),
                new Rectangle(25, 25, Game.Resolution.X - 50, 150),
                Color.White * textAlpha
            );

            // Maps slot 0..3 to the letter suffix of the indicator texture names.
            char[] letters = new char[]{'A','B','C','D'};

            if (dialogOnScreen)
            {
                if (dialogOnScreen)
                {
                    SpriteBatch.Draw(
                        Game.Content.Load<Texture2D>(@"textures\guide\buttonshadow"),
                        new Vector2(ledPosition.X + 4, ledPosition.Y + 4),
                        Color.Black * textAlpha
                    );

                    // Both yellow and green art are drawn for a lit slot; while cycling green
                    // lands on top, and once settled yellow does.
                    for (int i = 0; i < 4; i++)
                    {
                        if (showLeds[i])
                        {
                            if (!stopSearch)
                            {
                                SpriteBatch.Draw(
                                    Game.Content.Load<Texture2D>(@"textures\guide\ledyellow_" + letters[i].ToString().ToUpper()),
                                    ledPosition,
                                    Color.White * textAlpha
                                );

                                SpriteBatch.Draw(
                                    Game.Content.Load<Texture2D>(@"textures\guide\ledgreen_" + letters[i].ToString().ToUpper()),
                                    ledPosition,
                                    Color.White * textAlpha
                                );
                            }
                            else
                            {
                                SpriteBatch.Draw(
                                    Game.Content.Load<Texture2D>(@"textures\guide\ledgreen_" + letters[i].ToString().ToUpper()),
                                    ledPosition,
                                    Color.White * textAlpha
                                );

                                SpriteBatch.Draw(
                                    Game.Content.Load<Texture2D>(@"textures\guide\ledyellow_" + letters[i].ToString().ToUpper()),
                                    ledPosition,
                                    Color.White * textAlpha
                                );
                            }
                        }
                    }

                    // Base button art is green once settled and white while cycling.
                    if (stopSearch)
                    {
                        SpriteBatch.Draw(
                            Game.Content.Load<Texture2D>(@"textures\guide\buttongreen"),
                            ledPosition,
                            Color.White * textAlpha
                        );
                    }
                    else
                    {
                        SpriteBatch.Draw(
                            Game.Content.Load<Texture2D>(@"textures\guide\buttonwhite"),
                            ledPosition,
                            Color.White * textAlpha
                        );
                    }


                    // Level 0 shows the trial-expired line; any other level shows the
                    // not-available line.
                    if (currentLevel == 0)
                    {
                        SpriteBatch.DrawString(instrucFontSmall,
                                               "Your trial period has expired.",
                                               new Vector2(dialogPosA.X + 4, dialogPosA.Y + 4),
                                               Color.Black * textAlpha);

                        SpriteBatch.DrawString(instrucFontSmall,
                                               "Your trial period has expired.",
                                               dialogPosA,
                                               Color.White * textAlpha);
                    }
                    else
                    {
                        SpriteBatch.DrawString(instrucFontSmall,
                                              "This level is not available.",
                                              new Vector2(dialogPosC.X + 4, dialogPosC.Y + 4),
                                              Color.Black * textAlpha);

                        SpriteBatch.DrawString(instrucFontSmall,
                                               "This level is not available.",
                                               dialogPosC,
                                               Color.White * textAlpha);
                    }

                    SpriteBatch.DrawString(instrucFontSmall,
                                           "For the full version of the game, please sign in to Xbox LIVE.",
                                           new Vector2(dialogPosB.X + 4, dialogPosB.Y + 4),
                                           Color.Black * textAlpha);
                    SpriteBatch.DrawString(instrucFontSmall,
                                           "For the full version of the game, please sign in to Xbox LIVE.",
                                           dialogPosB,
                                           Color.White * textAlpha);
                }
            }
            else
            {
                // Instructions show when the game is full or level 0 is selected; otherwise the
                // full-version notice shows.
                if (Game.GameFull || currentLevel == 0)
                {
                    SpriteBatch.DrawString(instrucFont, instructions,
                                           new Vector2(instrucPos.X + 4, instrucPos.Y + 4),
                                           Color.Black * textAlpha);

                    SpriteBatch.DrawString(instrucFont, instructions,
                                           instrucPos,
                                           Color.White * textAlpha);
                }
                else if (!Game.GameFull && currentLevel != 0)
                {
                    SpriteBatch.DrawString(instrucFont,
                                           "Levels require the full version of the game.",
                                           new Vector2(instrucPosB.X + 4, instrucPosB.Y + 4),
                                           Color.Black * textAlpha);

                    SpriteBatch.DrawString(instrucFont,
                                           "Levels require the full version of the game.",
                                           instrucPosB,
                                           Color.White * textAlpha);
                }
            }

            // The panel reaches a screen edge only when more levels lie beyond that side, else it
            // is inset 15 px. Example: Offset 0 with all levels visible gives x 15 and width
            // Resolution.X - 30.
            int rectWidth = (Offset + maxCount) < Game.GameLevelData.Count ? Game.Resolution.X : Game.Resolution.X - 15;
            int rectX = (Offset != 0) ? 0 : 15;

            if (rectX > 0)
                rectWidth -= rectX;

            SpriteBatch.Draw(
                Game.Content.Load<Texture2D>(@"textures\levels_background"),
                new Rectangle(rectX, 200, rectWidth, Game.Resolution.Y - 250),
                Color.White * textAlpha
            );
            
            int cnt = 0;
            // cnt is the on-screen slot 0..maxCount-1, separate from the level index i.
            for (int i = Offset; i < Offset + maxCount && i < Game.GameLevelData.Count; i++)
            {
                // The selected tile is fully opaque with a lime title; others are dimmed to 25%.
                float alpha = (i == currentLevel) ? 1.0f : 0.25f;
                Color textColor = (i == currentLevel) ? Color.LimeGreen : Color.White;

                // Slot x = spacing + (width + spacing) * cnt; with width 1024 and spacing 31, slot
                // 2 starts at 31 + 331 * 2 = 693.
                Rectangle destRect = new Rectangle(
                    buttonSpacing + (buttonWidth + buttonSpacing) * cnt,
                    225,
                    buttonWidth,
                    buttonHeight);
                    
                SpriteBatch.Draw(
                    Game.Content.Load<Texture2D>(@"textures\level_images\level" + (i+1)),
                    destRect,
                    Color.White * textAlpha * alpha
                );

                string title = Game.GameLevelData[i].Title;
                Vector2 titleDrawPos = new Vector2();
                // Title centred under its tile, with a black copy offset 4 px drawn first as a
                // shadow.
                titleDrawPos.X = destRect.X + destRect.Width / 2 - instrucFont.MeasureString(title).X / 2;
                titleDrawPos.Y = destRect.Bottom + 20;

                SpriteBatch.DrawString(instrucFont, title,
                                       titleDrawPos + new Vector2(4, 4),
                                       Color.Black * textAlpha);

                SpriteBatch.DrawString(instrucFont, title,
                                       titleDrawPos,
                                       textColor * textAlpha);
                cnt++;
            }

            base.Draw(gameTime);
        }

        /// <summary>
        /// Restores the fade, the poll timer and the latches, and closes the message; currentLevel
        /// and Offset keep their values, so the screen reopens on the last selection.
        /// </summary>
        public override void Reset()
        {
            textAlpha = 0.0f;
            lastInput = 0;

            for (int i = 0; i < 4; i++)
            {
                aDown[i] = bDown[i] = true;
            }

            dialogOnScreen = false;
        }

    }
}
