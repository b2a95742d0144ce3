// Stand-in for XNA 4.0's GamerServicesComponent, which runs the Xbox LIVE services each frame.
// Here it plugs in the controller stand-in and updates it from the window's keys every frame.
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game)
        {
            VirtualGamePad.PlugIn();
        }

        public override void Update(GameTime gameTime)
        {
            VirtualGamePad.Apply(Keyboard.GetState());
            base.Update(gameTime);
        }
    }
}
