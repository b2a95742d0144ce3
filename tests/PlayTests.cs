/*
 * Each test feeds a list of timed steps to GameScript.Play, which runs the real game and returns
 * true only if every step ran before the game quit. Tap and Answer press a virtual pad button and
 * release it some frames later, while Check asserts on the game a few frames after the previous
 * step. Guide.SimulateTrialMode is static and starts true, so a test plays the trial unless it
 * wraps its script in WithTrialOff. Steps run one after another within a script, so each wait
 * counts from the previous step, not from the start.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;
using static TriviaGame.TrivGame.GameStateEnum;

namespace TriviaGame.Tests
{
    /// <summary>
    /// Each test plays the real game through the controller stand-in.
    /// The level select polls the pad every 6 frames, and a question takes input once its text
    /// has faded in (76 frames).
    /// </summary>
    public class PlayTests
    {
        /// <summary>Waits, then holds the button for the given number of level select polls.</summary>
        static (int, Action<TrivGame>)[] Tap(Buttons button, int polls = 1, int wait = 10)
        {
            // The button goes down after wait frames and stays down 6 * polls frames, so the level
            // select sees it on that many polls; polls: 3 holds it 18 frames and steps three
            // times.
            return [(wait, g => VirtualGamePad.Press(button)), (6 * polls, g => VirtualGamePad.Release(button))];
        }

        /// <summary>
        /// 80 frames is past the 76-frame fade-in, so the press lands once the question accepts
        /// input.
        /// </summary>
        static (int, Action<TrivGame>)[] Answer(Buttons button) { return Tap(button, wait: 80); }

        /// <summary>
        /// The default 3 frames let the game react to the release that ends the previous Tap.
        /// </summary>
        static (int, Action<TrivGame>) Check(Action<TrivGame> check, int wait = 3) { return (wait, check); }

        static (int, Action<TrivGame>) Check(TrivGame.GameStateEnum state) { return Check(g => Assert.Equal(state, g.GameState)); }

        static void WithTrialOff(Action test)
        {
            // The flag is static and shared by every later test, so the finally puts trial mode
            // back even when an assertion throws.
            Guide.SimulateTrialMode = false;
            try { test(); }
            finally { Guide.SimulateTrialMode = true; }
        }

        [Fact]
        public void StartShowsTheSplashWithTheSongLooping()
        {
            Assert.True(GameScript.Play(Check(g =>
            {
                Assert.Equal(Splash, g.GameState);
                Assert.Equal(new Point(1024, 768), new Point(g.GraphicsDevice.Viewport.Width, g.GraphicsDevice.Viewport.Height));
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                Assert.True(MediaPlayer.IsRepeating);
            }, 30)));
        }

        [Fact]
        public void StartSignsInAndSelectsLevelsBackQuits()
        {
            Assert.True(GameScript.Play([.. Tap(Buttons.Start), Check(g =>
            {
                Assert.Equal(LevelSelect, g.GameState);
                Assert.Equal(PlayerIndex.One, g.PlayerIndex);
                Assert.Contains(Gamer.SignedInGamers, gamer => gamer.PlayerIndex == PlayerIndex.One);
            })]));
            // Back on the splash quits the game, so the queued Check never runs and Play returns
            // false.
            Assert.False(GameScript.Play([.. Tap(Buttons.Back), Check(g => { }, 30)]));
        }

        [Fact]
        public void LeftAndRightStepThroughTheLevelsClampedAndBGoesBack()
        {
            // Three lefts and two rights end on level 2, and B leaves to the splash. Then three
            // rights and one left land on level 2 again, whether the select keeps level 2 or
            // restarts at 0, because 3 is the highest level.
            WithTrialOff(() => Assert.True(GameScript.Play([
                .. Tap(Buttons.Start),
                .. Tap(Buttons.DPadLeft, polls: 3),
                .. Tap(Buttons.DPadRight, polls: 2),
                .. Tap(Buttons.B),
                Check(Splash),
                .. Tap(Buttons.Start),
                .. Tap(Buttons.DPadRight, polls: 3),
                .. Tap(Buttons.DPadLeft),
                .. Tap(Buttons.A),
                Check(g =>
                {
                    Assert.Equal(Questions, g.GameState);
                    Assert.Equal(2, g.CurrentLevel);
                    Assert.True(g.GameFull);
                })])));
        }

        [Fact]
        public void TrialRunsTheFirstLevelOnceAndNoOther()
        {
            // In trial, the level to the right does not start and B does not leave the select.
            // Level 0 starts once and stops the music. After it is answered and B returns, A no
            // longer starts it.
            Assert.True(GameScript.Play([
                .. Tap(Buttons.Start),
                .. Tap(Buttons.DPadRight),
                .. Tap(Buttons.A),
                Check(LevelSelect),
                .. Tap(Buttons.B),
                Check(LevelSelect),
                .. Tap(Buttons.DPadLeft),
                .. Tap(Buttons.A),
                Check(g =>
                {
                    Assert.Equal(Questions, g.GameState);
                    Assert.Equal(0, g.CurrentLevel);
                    Assert.True(g.HasRunOnce);
                    Assert.False(g.GameFull);
                    Assert.Equal(MediaState.Stopped, MediaPlayer.State);
                }),
                .. Answer(Buttons.X), .. Answer(Buttons.X), .. Answer(Buttons.X),
                .. Tap(Buttons.B),
                Check(LevelSelect),
                .. Tap(Buttons.A),
                Check(LevelSelect)]));
        }

        [Fact]
        public void AnswersAddTheirPointsAndTheLastStoresTheScore()
        {
            Assert.True(GameScript.Play([
                .. Tap(Buttons.Start),
                .. Tap(Buttons.A),
                .. Answer(Buttons.X),
                .. Answer(Buttons.Y),
                Check(Questions),
                .. Answer(Buttons.A),
                Check(g =>
                {
                    var level = g.GameLevelData[0];
                    // The sum takes answer q of question q, matching X, Y and A pressed for
                    // questions 0, 1 and 2.
                    int points = Enumerable.Range(0, 3).Sum(q => level.Questions[q].PossibleAnswers[q].Points);
                    Assert.Equal(Complete, g.GameState);
                    // LastScore is a fraction of the level's TotalPoints, which is 36 for each
                    // loaded level.
                    Assert.Equal((float)points / level.TotalPoints, g.LastScore);
                })]));
        }

        [Fact]
        public void LevelCompleteReplaysWithAAndReturnsWithB()
        {
            WithTrialOff(() => Assert.True(GameScript.Play([
                .. Tap(Buttons.Start),
                .. Tap(Buttons.DPadRight),
                .. Tap(Buttons.A),
                .. Answer(Buttons.A), .. Answer(Buttons.A), .. Answer(Buttons.A),
                Check(Complete),
                .. Tap(Buttons.A),
                Check(g => Assert.Equal((Questions, 1), (g.GameState, g.CurrentLevel))),
                .. Answer(Buttons.Y), .. Answer(Buttons.Y),
                Check(Questions),
                .. Answer(Buttons.Y),
                Check(Complete),
                .. Tap(Buttons.B),
                Check(LevelSelect)])));
        }

        [Fact]
        public void LevelsLoadFromTheContentInNameOrder()
        {
            Assert.True(GameScript.Play(Check(g =>
            {
                Assert.Equal(new[] { "Space", "Animals", "Geography", "Science" }, g.GameLevelData.Select(l => l.Title));
                Assert.All(g.GameLevelData, l => Assert.Equal((3, 36), (l.QuestionCount, l.TotalPoints)));
            }, 1)));
        }

        [Fact]
        public void CurrentLevelIsClampedToTheLoadedLevels()
        {
            Assert.True(GameScript.Play(Check(g =>
            {
                // The setter clamps -1 to 0 and 99 to 3, the last of the four loaded levels.
                g.CurrentLevel = -1;
                Assert.Equal(0, g.CurrentLevel);
                g.CurrentLevel = 99;
                Assert.Equal(3, g.CurrentLevel);
            }, 1)));
        }
    }
}
