// The game's scene stand-ins (part 001): its ProjectContext (the app context's installer asset), "ScIntroPuzzle" (the
// menu bubbles, the age gate, the parent zone, the profile context manager that its boot loader creates) and "ScLoading"
// (the loading animation that it plays between two scenes), with the prefabs and sounds that the code loads by name.
using System;
using System.Linq;
using System.Reflection;
using TalreLin.BigNumbers.App;
using TalreLin.BigNumbers.Localization;
using TalreLin.BigNumbers.Menus.AgeGate.Scripts;
using TalreLin.BigNumbers.Menus.Common;
using TalreLin.BigNumbers.Menus.IntroPuzzle;
using TalreLin.BigNumbers.Menus.Loading;
using TalreLin.BigNumbers.Menus.ParentZone;
using TalreLin.BigNumbers.Sound;
using TalreLin.BigNumbers.Utilities;
using UnityEngine;
using Zenject;

namespace Start
{
    public static partial class Scenes
    {
        static void RegisterIntro()
        {
            Host.RegisterResource("ProjectContext", Host.Asset(() =>
            {
                var context = new GameObject("ProjectContext").AddComponent<ProjectContext>();
                context.ScriptableObjectInstallers = new ScriptableObjectInstaller[] { Resources.Load<AppContextScriptableInstaller>("BigNumbers/AppContextScriptableInstaller") };
                return context.gameObject;
            }));
            Host.RegisterResource("SoundObject", Host.Asset(() =>
            {
                var sound = new GameObject("SoundObject", typeof(AudioSource));
                sound.AddComponent<TimedAutodestroy>();
                return sound;
            }));
            foreach (string clip in new[] { "LOAD_appear", "LOAD_disappear", "INTRO_Clic_open", "INTRO_Clic_negative", "INTRO_Profil_Appear" })
            {
                Host.RegisterResource("Sound/" + clip, AudioClip.Create(clip, 44100, 1, 44100, false));
            }
            // The nooms' reactions that the age gate's number buttons play: as many for each noom as the buttons draw from.
            var reactions = (int[])typeof(BT_AgeGateNum).GetField("ANumberReac", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            for (int noom = 1; noom <= 9; noom++)
            {
                for (int reaction = 1; reaction <= reactions[noom]; reaction++)
                {
                    string clip = BT_AgeGateNum.GetReacFileName(noom, reaction);
                    Host.RegisterResource(clip, AudioClip.Create(clip.Substring(clip.LastIndexOf('/') + 1), 44100, 1, 44100, false));
                }
            }
            Host.RegisterResource("Prefab/LoadAnimRod", Host.Asset(LoadAnimRodPrefab));
            Host.RegisterScene("ScIntroPuzzle", IntroPuzzleScene);
            Host.RegisterScene("ScLoading", () =>
            {
                GameCamera();
                Object("ScLoading").AddComponent<ScLoading>();
            });
        }

        // The intro menu: the play bubble loads the treasure world, the parents' bubble opens the parent zone behind the age gate.
        static void IntroPuzzleScene()
        {
            Object("SceneContext").AddComponent<SceneContext>();
            var loader = Add<BootLoader>("ProfileContextManagerLoader", null);
            loader.prefabToInstantiate = Host.Asset(() => new GameObject("ProfileContextManager", typeof(ProfileContextManager)));
            loader.keepAlive = true;
            GameCamera();
            AgeGatePopUpNum gate = AgeGate();
            GameObject zone = ParentsZone(gate);

            var menu = Add<MenuBubble>("MenuBubble", null);
            BubbleChild puzzle = Bubble("BubblePuzzle", menu, -3f);
            puzzle.m_SceneToLoad = "ScTreasure";
            BubbleChild parents = Bubble("BubbleParents", menu, 3f);
            parents.UseAgeGate = true;
            Set(parents, "m_WinToOpen1", zone);
            Set(menu, "m_BblPuzzle", puzzle);
            Set(menu, "m_BblParents", parents);
        }

        static void GameCamera()
        {
            var camera = Add<Camera>("Main Camera", null);
            camera.tag = "MainCamera";
            camera.orthographic = true;
            camera.transform.position = new Vector3(0f, 0f, -10f);
        }

        // A touchable bubble of the menu, with the cache that covers it while it is inactive.
        static BubbleChild Bubble(string name, MenuBubble menu, float x)
        {
            var bubble = Touchable<BubbleChild>(name, menu.transform, x, 0f);
            Set(bubble, "m_Tch", bubble.gameObject.AddComponent<Touchable>());
            GameObject cache = Object("Cache", bubble.transform);
            cache.SetActive(false);
            Set(bubble, "m_Cache", cache);
            menu.m_LBubble.Add(bubble);
            return bubble;
        }

        // A component on an object with a collider (what the touch manager's ray finds), at a local position.
        static T Touchable<T>(string name, Transform parent, float x, float y) where T : Component
        {
            T touchable = Add<T>(name, parent);
            touchable.transform.localPosition = new Vector3(x, y, 0f);
            touchable.gameObject.AddComponent<BoxCollider>();
            return touchable;
        }

        // The age gate in front of the menu: it asks for two numbers in words, the nine number buttons answer, the cross closes it.
        static AgeGatePopUpNum AgeGate()
        {
            var gate = Add<AgeGatePopUpNum>("AgeGate", null);
            gate.transform.position = new Vector3(0f, 0f, -3f);
            Set(gate, "m_CamSync", gate.gameObject.AddComponent<CamOrthoSync>());
            GameObject root = Object("Root", gate.transform), quad = Object("Quad", gate.transform);
            Set(gate, "m_Root", root);
            Set(gate, "m_Quad", quad);
            Set(gate, "m_Tilte", Text("Title", root.transform, "AgeGate.Title"));
            Set(gate, "m_Content", Text("Content", root.transform, "AgeGate.Content"));
            Set(gate, "m_X", Add<TextMesh>("X", root.transform));
            Set(gate, "m_Y", Add<TextMesh>("Y", root.transform));
            Set(gate, "m_LBT", Enumerable.Range(1, 9).Select(value =>
            {
                var button = Touchable<BT_AgeGateNum>(value.ToString(), root.transform, 1.5f * value - 7.5f, -2f);
                Set(button, "m_Value", value);
                return Set(button, "m_AgeGate", gate);
            }).ToList());
            Set(Touchable<BT_CloseAgeGateNum>("Close", root.transform, 7f, 4f), "m_AgeGate", gate);
            // The locker over the screen, behind the gate's buttons and before the menu and the parent zone: a tap beside them shuts the gate.
            var locker = Add<AgeGateLocker>("Locker", gate.transform);
            locker.transform.localPosition = new Vector3(0f, 0f, 0.5f);
            locker.gameObject.AddComponent<BoxCollider>().size = new Vector3(20f, 12f, 0.1f);
            locker.m_AgeGate = gate;
            root.SetActive(false);
            quad.SetActive(false);
            return gate;
        }

        // A text that the current language gives.
        static TextMesh Text(string name, Transform parent, string key)
        {
            var text = Add<TextMesh>(name, parent);
            text.gameObject.AddComponent<AutoMultiligual>().Key = key;
            return text;
        }

        // The parent zone, closed until the age gate lets a parent in: the settings tab (languages, French regions, music
        // volume, rating) and the buy tab (a panel for each app that the store sells, behind the age gate).
        static GameObject ParentsZone(AgeGatePopUpNum gate)
        {
            GameObject zone = Object("ParentsZone");
            zone.transform.position = new Vector3(0f, 0f, -2f);
            var parentZone = zone.AddComponent<Pn_ParentZone>();
            Transform settings = Tab("bouton1", "Onglet1", parentZone, -6f);
            Transform buy = Tab("bouton2", "Onglet2", parentZone, -4.5f);
            Touchable<BT_CloseGameObject>("Close", zone.transform, 7f, 4f).m_ToClose = zone;

            Languages(settings);
            // The music volume's knob slides along its track.
            GameObject music = Object("Music", settings);
            music.transform.localPosition = new Vector3(4f, -3f, 0f);
            Touchable<BT_MusicOnOff>("Knob", music.transform, 0f, 0f);
            Touchable<BT_RateApp>("RateApp", settings, 6f, 2f);

            Carousel(buy, gate);
            zone.SetActive(false);
            return zone;
        }

        // A button for each language that the game is in, showing its name; French also has its regions' buttons.
        static void Languages(Transform page)
        {
            foreach (TextManager.Language language in Enum.GetValues(typeof(TextManager.Language)).Cast<TextManager.Language>().Where(l => l != TextManager.Language.None))
            {
                int i = (int)language;
                var button = Touchable<BT_Language>(language.ToString(), page, 1.5f * (i % 5) - 6f, 2f - 1.5f * (i / 5));
                button.m_Language = language;
                Set(button, "m_LngName", button.gameObject.AddComponent<TextMesh>());
                if (language != TextManager.Language.French) continue;
                (string name, string label, TextManager.SubLanguage subLanguage)[] regions =
                {
                    ("France", "France", TextManager.SubLanguage.None), ("Belgium", "Belgique", TextManager.SubLanguage.Belgium), ("Switzerland", "Suisse", TextManager.SubLanguage.Switzerland),
                };
                for (int r = 0; r < regions.Length; r++)
                {
                    var region = Touchable<BT_LanguageRegion>(regions[r].name, page, 3f, 2f - 1.5f * r);
                    Set(region, "m_SubLang", regions[r].subLanguage);
                    var label = region.gameObject.AddComponent<TextMesh>();
                    label.text = regions[r].label;
                    Set(button, "m_TxtRegion" + (r + 1), label);
                }
            }
        }

        // The buy page's carousel of the apps that the store sells, each behind the age gate, and its arrows.
        static void Carousel(Transform page, AgeGatePopUpNum gate)
        {
            // The panels before the carousel: the one of this app hides itself before the carousel leaves out the hidden ones.
            var panels = new[] { "Read", "BigNumbers" }.Select(app =>
            {
                var panel = Add<BT_AddPannel>(app, page);
                panel.m_Root = Object("Root", panel.transform);
                panel.m_Root.AddComponent<SpriteRenderer>();
                var button = Touchable<BT_BuyApp>("Buy", panel.transform, 0f, -1f);
                button.m_AppConf = Resources.Load<com.talrelin.store.AppConfig>("ParentZone/AppConfig_" + app);
                button.m_AgaGate = gate;
                return panel;
            }).ToList();
            var carousel = page.gameObject.AddComponent<AddPannel>();
            Set(carousel, "m_Center", Object("Center", page));
            Set(carousel, "m_Left", Object("Left", page));
            Set(carousel, "m_Right", Object("Right", page));
            carousel.m_LBtAdd = panels;
            carousel.m_LBtAddLeft = new();
            carousel.m_LBtAddRight = new();
            Set(carousel, "m_BTLeft", Arrow("Previous", carousel, -1));
            Set(carousel, "m_BTRight", Arrow("Next", carousel, 1));
        }

        // A tab of the parent zone and the page that it shows (the first tab's page is open).
        static Transform Tab(string name, string page, Pn_ParentZone zone, float x)
        {
            var tab = Touchable<BT_OngletParentCorner>(name, zone.transform, x, 4f);
            tab.gameObject.AddComponent<Animator>();
            tab.m_Page = Object(page, zone.transform);
            tab.m_Page.SetActive(zone.m_lBT.Count == 0);
            zone.m_lBT.Add(tab);
            return tab.m_Page.transform;
        }

        static GameObject Arrow(string name, AddPannel carousel, int direction)
        {
            var arrow = Touchable<BT_AddNextPrec>(name, carousel.transform, 3f * direction, -1f);
            arrow.m_Ctrl = carousel;
            arrow.m_Sens = direction;
            return arrow.gameObject;
        }

        // The loading animation: rods fall in over the screen, seen by its own camera, in front of a background.
        static GameObject LoadAnimRodPrefab()
        {
            var rod = new GameObject("LoadAnimRod");
            var anim = rod.AddComponent<LoadAnimRod>();
            var bloc = new GameObject("Rod");
            Add<RodSprite>("Sprite", bloc.transform);
            Set(anim, "m_RodPrefab", bloc);
            GameObject background = Object("Background", rod.transform);
            background.AddComponent<MeshRenderer>();
            Set(anim, "m_Background", background);
            Set(anim, "m_Cam", Add<Camera>("Camera", rod.transform));
            return rod;
        }
    }
}
