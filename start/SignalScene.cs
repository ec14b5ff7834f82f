// The scene stand-in of the image-signal sample (part 001): "SgSignalSample", the sample with its texture, a blank
// placeholder of the scene's picture.
using UnityEngine;
using static Start.Scenes;

namespace Start
{
    public static class SignalScene
    {
        public static void Register()
        {
            Host.RegisterScene("SgSignalSample", () => Add<SgSignalSample>("SgSignalSample", null).m_Texture = Resources.Load<Texture2D>("SgSignalSample"));
        }
    }
}
