// Stand-in for the Xbox 360 avatars of XNA 4.0's GamerServices: only the members the game calls.
// Descriptions load at once; the renderer stands in for the console's and draws nothing.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum AvatarBodyType { Female, Male }

    public enum AvatarRendererState { Loading, Ready, Unavailable }

    public enum AvatarAnimationPreset { Stand0, Celebrate, Clap, FemaleAngry, FemaleConfused, MaleAngry, MaleConfused }

    public struct AvatarExpression
    {
    }

    public class AvatarDescription
    {
        AvatarDescription(AvatarBodyType bodyType) { BodyType = bodyType; }

        public AvatarBodyType BodyType { get; }

        /// <summary>Completes at once and calls the callback before it returns.</summary>
        public static IAsyncResult BeginGetFromGamer(Gamer gamer, AsyncCallback callback, object state)
        {
            var load = new TaskCompletionSource<AvatarDescription>(state);
            load.SetResult(new AvatarDescription(gamer.BodyType));
            callback?.Invoke(load.Task);
            return load.Task;
        }

        public static AvatarDescription EndGetFromGamer(IAsyncResult result)
        {
            return ((Task<AvatarDescription>)result).Result;
        }
    }

    public class AvatarRenderer : IDisposable
    {
        public AvatarRenderer(AvatarDescription description, bool useLoadingEffect)
        {
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }

        public AvatarRendererState State { get { return AvatarRendererState.Ready; } }

        /// <summary>Draws nothing: there is no avatar model here.</summary>
        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
        }

        /// <summary>Frees nothing: there are no graphics resources here.</summary>
        public void Dispose()
        {
        }
    }

    public class AvatarAnimation
    {
        public AvatarAnimation(AvatarAnimationPreset preset)
        {
        }

        /// <summary>There is no skeleton to move.</summary>
        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
        }

        public IList<Matrix> BoneTransforms { get; } = new Matrix[0];

        public AvatarExpression Expression { get; }
    }
}
