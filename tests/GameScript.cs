using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TriviaGame;
using Xunit;

// One Game per process at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TriviaGame.Tests
{
    /// <summary>
    /// Runs the real TrivGame as Program does, with a script of steps that the game's own loop
    /// calls: each step after its number of frames (60 a second), then the game exits.
    /// </summary>
    class GameScript : GameComponent
    {
        readonly Queue<(int frames, Action<TrivGame> act)> steps;
        int frames;

        GameScript(TrivGame game, (int, Action<TrivGame>)[] steps) : base(game)
        {
            this.steps = new Queue<(int, Action<TrivGame>)>(steps);
        }

        /// <summary>Returns false when the game quit before the script ended.</summary>
        public static bool Play(params (int frames, Action<TrivGame> act)[] steps)
        {
            try
            {
                using TrivGame game = new TrivGame();
                var script = new GameScript(game, steps);
                game.Components.Add(script);
                game.Run();
                return script.steps.Count == 0;
            }
            finally
            {
                // MonoGame deletes a disposed game's GL context in the next game's loop, after SDL
                // has quit and restarted, which crashes; SDL_Quit already let it go with the window.
                ((IList)typeof(GraphicsDevice).GetField("_disposeContexts", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (steps.Count == 0) { Game.Exit(); return; }
            if (++frames < steps.Peek().frames) return;
            frames = 0;
            steps.Dequeue().act((TrivGame)Game);
        }
    }
}
