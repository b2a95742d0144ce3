// Stand-in for XNA 4.0's Guide, the Xbox LIVE overlay and its billing: only the members the game
// calls. There is no overlay; sign-in gives a local profile and the trial answers unpaid.
namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        /// <summary>
        /// The game is never bought here. Only a test's own call may set this to false.
        /// </summary>
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        public static bool IsVisible { get { return false; } }

        /// <summary>
        /// Signs in one local profile on PlayerIndex.One, not on Xbox LIVE, unless one is already
        /// signed in there.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                if (gamer.PlayerIndex == PlayerIndex.One) return;
            SignedInGamer.SignIn(new SignedInGamer { PlayerIndex = PlayerIndex.One });
        }

        /// <summary>There is no marketplace: nothing is purchased.</summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }
}
