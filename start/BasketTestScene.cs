// The basket test scene "ScBasketTest" (part 001, opened by name as the editor plays it): the camera, the models' item
// templates, the basket with its tools and counters, the cards and bubbles of the treasure world's stand-in, and the
// launcher's panel where two numbers, plus or minus, the model and the guide mode are chosen before the basket opens.
using UnityEngine;
using UnityEngine.UI;
using static Start.Scenes;

namespace Start
{
    public static class BasketTestScene
    {
        public static void Register() => Host.RegisterScene("ScBasketTest", Build);

        static void Build()
        {
            TreasureScene.Build();
            Object("ScBasketTest").AddComponent<ScBasketTest>();
            Add<BasketViewMgr>("BasketViewMgr", null).m_BasketLauncher = Launcher();
        }

        // The launcher's panel on its canvas: the numbers' fields, the addition toggle, the two dropdowns and the open button.
        static BasketLauncher Launcher()
        {
            var launcher = Add<BasketLauncher>("BasketLauncher", Add<Canvas>("Canvas", null).transform);
            Set(launcher, "m_InputFirstNumber", Add<InputField>("FirstNumber", launcher.transform));
            Set(launcher, "m_InputSecondNumber", Add<InputField>("SecondNumber", launcher.transform));
            var addition = Add<Toggle>("IsAddition", launcher.transform);
            Add<Text>("Label", addition.transform).text = "Addition";
            Set(launcher, "m_ToggleIsAddition", addition);
            Set(launcher, "m_DropdownModel", Add<Dropdown>("Model", launcher.transform));
            Set(launcher, "m_DropdownGuideMode", Add<Dropdown>("GuideMode", launcher.transform));
            var open = Add<Button>("OpenBasket", launcher.transform);
            Add<Text>("Label", open.transform).text = "Open basket";
            Set(launcher, "m_OpenBasketButton", open);
            return launcher;
        }
    }
}
