// Stand-in for the Xbox LIVE gamer profiles of XNA 4.0's Microsoft.Xna.Framework.GamerServices,
// which MonoGame does not have: only the members the game calls. Profiles are signed in by
// Guide.ShowSignIn.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        internal static readonly List<SignedInGamer> signedIn = new List<SignedInGamer>();

        /// <summary>The gamers signed in on this machine; the indexer throws out of range as a list does.</summary>
        public static ReadOnlyCollection<SignedInGamer> SignedInGamers { get; } = signedIn.AsReadOnly();

        internal AvatarBodyType BodyType = AvatarBodyType.Male;
    }

    public class SignedInGamer : Gamer
    {
        public static event EventHandler<SignedInEventArgs> SignedIn;
        /// <summary>Nothing signs out here.</summary>
        public static event EventHandler<SignedOutEventArgs> SignedOut { add { } remove { } }

        public PlayerIndex PlayerIndex { get; internal set; }

        public GamerPrivileges Privileges { get; } = new GamerPrivileges();

        internal static void SignIn(SignedInGamer gamer)
        {
            signedIn.Add(gamer);
            SignedIn?.Invoke(gamer, new SignedInEventArgs());
        }
    }

    public class GamerPrivileges
    {
        /// <summary>A local profile that is not on Xbox LIVE may not purchase.</summary>
        public bool AllowPurchaseContent { get; }
    }

    public class SignedInEventArgs : EventArgs
    {
    }

    public class SignedOutEventArgs : EventArgs
    {
    }
}
