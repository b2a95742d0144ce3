/*
 * Hosts the trivia game: it sets up a 1024x768 window, loads the string table, the level list and
 * the XACT sound banks, and builds one state object per GameStateEnum value. Each frame it updates
 * and draws only the current state, inside a single SpriteBatch pass that first paints the
 * background, then raises AfterSpritebatchEnd. States switch through the GameState setter, which
 * resets the target state first. They share data through public properties such as CurrentLevel,
 * LastScore, PlayerIndex and GameFull.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using System.IO;
using TriviaData;
using TriviaGame.states;

namespace TriviaGame
{
    public class TrivGame : Microsoft.Xna.Framework.Game
    {
        public enum GameStateEnum
        {
            Splash, LevelSelect, Questions, Complete
        }

        /// <summary>
        /// Keys into GameStrings; the splash state looks up the same strings by literal key.
        /// </summary>
        public static class GameStringKeys
        {
            public const string GAME_TITLE = "GameTitle";
            public const string START_SCREEN_MSG = "StartScreenMessage";
            public const string XBOX_START_BUTTON = "XboxStartButton";
            public const string LEVEL_SELECT_INSTRUCTIONS = "LevelSelectInstructions";
            public const string POINTS_CAPTION = "PointsCaption";
            public const string LEVEL_COMPLETE_CORRECT = "LevelCompleteCorrectPercent";
            public const string LEVEL_COMPLETE_RETURN = "LevelCompleteReturnInstructions";
        }

        /// <summary>
        /// Set by the splash state once its trial-mode check runs: true when the game is not in
        /// trial mode.
        /// </summary>
        public bool GameFull { get; set; }

        public bool HasRunOnce { get; set; }

        public PlayerIndex PlayerIndex { get; set; }



        GraphicsDeviceManager graphics;
        public SpriteBatch spriteBatch;
        /// <summary>
        /// Raised in every Draw after spriteBatch.End, so handlers draw outside the shared
        /// Begin/End pair.
        /// </summary>
        public delegate void AfterSpritebatchEndHandler(GameTime gameTime);
        public event AfterSpritebatchEndHandler AfterSpritebatchEnd;

        AudioEngine audioEngine;
        SoundBank soundBank;
        WaveBank waveBank;

        int currentLevel;
        /// <summary>
        /// Clamps to the loaded levels: with five levels, 7 becomes 4 and -2 becomes 0; with none,
        /// the result is -1.
        /// </summary>
        public int CurrentLevel { get { return currentLevel; }
            set {
                if (value < 0) value = 0;
                if (value >= GameLevelData.Count) value = GameLevelData.Count - 1;
                currentLevel = value;
            }
        }
        float lastScore;
        public float LastScore { get { return lastScore; } set { lastScore = value; } }

        Dictionary<GameStateEnum, GameStateComponent> gameStates;
        GameStateEnum gameState;
        public GameStateEnum GameState {
            get { return gameState; }
            // Resets the target component before switching, so re-entering a state, even the
            // current one, starts it afresh; values without a component throw.
            set {
                if (gameStates.ContainsKey(value)) { 
                    gameStates[value].Reset();
                    gameState = value;
                }
                else throw new InvalidOperationException("No game state component found for that value.");
            }
        }
        Dictionary<string, string> game_strings;
        public Dictionary<string, string> GameStrings
        {
            get { return game_strings; }
            private set { game_strings = value; }
        }

        List<TriviaLevelData> game_level_data;
        public List<TriviaLevelData> GameLevelData
        {
            get { return game_level_data; }
            private set { game_level_data = value; }
        }

        public TrivGame()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            graphics.IsFullScreen = false;
            graphics.PreferredBackBufferWidth = 1024;
            graphics.PreferredBackBufferHeight = 768;
            graphics.ApplyChanges();
        }

        /// <summary>
        /// Reports the preferred back buffer size set in the constructor.
        /// </summary>
        public Point Resolution { get { return new Point(graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight); } }

        protected override void Initialize()
        {
            // Created here because base.Initialize calls LoadContent, which fills it.
            gameStates = new Dictionary<GameStateEnum, GameStateComponent>();
            Components.Add(new GamerServicesComponent(this));
            
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            GameStrings = Content.Load<Dictionary<string, string>>(@"data\GameStrings");
            GameLevelData = LoadLevels();

            // States are built after GameStrings is loaded since the splash constructor reads it;
            // they are not added to Components, so only Update and Draw below drive them.
            gameStates.Add(GameStateEnum.Splash, new SplashState(this, spriteBatch));
            gameStates.Add(GameStateEnum.LevelSelect, new LevelSelectState(this, spriteBatch));
            gameStates.Add(GameStateEnum.Questions, new QuestionsState(this, spriteBatch));
            gameStates.Add(GameStateEnum.Complete, new LevelCompleteState(this, spriteBatch));

            // XACT files are opened by path relative to the working directory, not through the
            // content manager.
            audioEngine = new AudioEngine(@"Content\sfx\sound.xgs");
            soundBank = new SoundBank(audioEngine, @"Content\sfx\SoundBank.xsb");
            waveBank = new WaveBank(audioEngine, @"Content\sfx\WaveBank.xwb");
        }

        List<TriviaLevelData> LoadLevels()
        {
            List<TriviaLevelData> levels = new List<TriviaLevelData>();
            DirectoryInfo dirInfo = new DirectoryInfo(Path.Combine(Content.RootDirectory, "data", "levels"));
            if (!dirInfo.Exists) throw new DirectoryNotFoundException();
            FileInfo[] files = dirInfo.GetFiles();
            // Ordinal, case-insensitive name order puts level10 before level2.
            foreach (FileInfo info in files.OrderBy(f => f.Name, StringComparer.OrdinalIgnoreCase))
            {
                
                // The content name is the file name up to its first dot, so names must not contain
                // other dots; levels load in name order, as Windows lists them, so that level N
                // shows the level<N> pictures.
                levels.Add(Content.Load<TriviaLevelData>(@"data\levels\" + info.Name.Split('.')[0]));
            }
            return levels;
        }

        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Returns the playing cue so the caller can later pass it to StopSound.
        /// </summary>
        public Cue PlaySound(string title) {
            Cue cue = soundBank.GetCue(title);
            cue.Play();
            return cue;
        }

        public void StopSound(Cue c) { 
            c.Stop(AudioStopOptions.Immediate);
        }

        protected override void Update(GameTime gameTime)
        {
            // gameState starts as Splash, the enum's first value, so the first frame drives the
            // splash state.
            gameStates[gameState].Update(gameTime);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);

            spriteBatch.Begin();
            // The content manager caches loaded assets, so this per-frame Load returns the same
            // texture; it is drawn before the state so the state draws on top.
            spriteBatch.Draw(Content.Load<Texture2D>(@"textures\background"), new Rectangle(0, 0, graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight), Color.White);
            gameStates[gameState].Draw(gameTime);
            spriteBatch.End();

            AfterSpritebatchEnd(gameTime);

            base.Draw(gameTime);
        }


    }
}
