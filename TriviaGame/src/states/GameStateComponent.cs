/*
 * Base for the game's screens: it keeps the owning TrivGame and the SpriteBatch that the game
 * shares among all states, exposes them to subclasses, and requires a Reset that returns a screen
 * to its starting condition.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TriviaGame.states
{
    public abstract class GameStateComponent : DrawableGameComponent
    {
        TrivGame _game;
        SpriteBatch _spriteBatch;

        public TrivGame Game
        {
            get { return _game; }
            private set { _game = value; }
        }

        protected SpriteBatch SpriteBatch
        {
            get { return _spriteBatch; }
            private set { _spriteBatch = value; }
        }

        public GameStateComponent(TrivGame game, SpriteBatch spriteBatch)
            : base(game)
        {
            Game = game;
            SpriteBatch = spriteBatch;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        /// <summary>
        /// Called by TrivGame.GameState each time this state is entered.
        /// </summary>
        public abstract void Reset();
    }
}
