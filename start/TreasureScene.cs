// The scene stand-ins of the treasure world: "ScTreasure" (the camera with the map and menu buttons, the models' item
// templates, the basket with its tools and counters, the bubbles, cards, tutorials and cloud transition, and ScTreasure
// with its managers and the stage-module manager) and the stage modules that the manager loads additively: each a root
// object named like its scene, with its StageModule and its stage (the five markets share one module).
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.BigNumbers.Core;
using TalreLin.BigNumbers.Core.Animation;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Gauge;
using TalreLin.BigNumbers.Core.House;
using TalreLin.BigNumbers.Core.Map;
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Models.Apples;
using TalreLin.BigNumbers.Core.Models.Bees;
using TalreLin.BigNumbers.Core.Models.Candies;
using TalreLin.BigNumbers.Core.Models.Coins;
using TalreLin.BigNumbers.Core.Models.Diamonds;
using TalreLin.BigNumbers.Core.Models.Fishes;
using TalreLin.BigNumbers.Core.Models.Foods;
using TalreLin.BigNumbers.Core.Models.Gold;
using TalreLin.BigNumbers.Core.Models.Stones;
using TalreLin.BigNumbers.Core.Parallax;
using TalreLin.BigNumbers.Core.Progression;
using TalreLin.BigNumbers.Core.Stages;
using TalreLin.BigNumbers.Core.UI;
using TalreLin.BigNumbers.Utilities;
using UnityEngine;
using Zenject;
using static Start.Scenes;
using Choice = TalreLin.BigNumbers.Core.ScTreasure.StageChoice;
using Dealer = TalreLin.BigNumbers.Core.Market.MarketDeal.Dealer;
using Icon = TalreLin.BigNumbers.Core.Market.MarketBubbleManager.IconEnum;
using Object = UnityEngine.Object;

namespace Start
{
    public static class TreasureScene
    {
        // The stage modules that ScTreasure's module manager loads at start, and what each holds.
        static readonly (string scene, Action<GameObject> build)[] Modules =
        {
            ("MapStage", MapModule), ("DiamondStage", DiamondModule), ("Markets", MarketsModule),
            ("AppleStage", AppleModule), ("FishStage", FishModule), ("StStage", StoneModule), ("GoldStage", GoldModule),
        };

        // The models' item templates (TypeModel/<model>) and the component of their items.
        static readonly (Model model, Type item)[] ItemModels =
        {
            (Model.Coin, typeof(CoinItem)), (Model.Apple, typeof(AppleItem)), (Model.Fish, typeof(FishItem)), (Model.Stone, typeof(StItemStone)),
            (Model.Gold, typeof(GoldItem)), (Model.Bees, typeof(BeeItem)), (Model.FoodA, typeof(FoodAItem)), (Model.FoodB, typeof(FoodBItem)),
            (Model.FoodC, typeof(FoodCItem)), (Model.Candy, typeof(CandyItem)), (Model.Diamond, null),
        };

        // The sounds and music that the world plays by name (the intro's are the intro's), and those it numbers.
        static readonly string[] Sounds =
        {
            "FX/NOOM_REACTION_YEAH_04", "FX/NOOM_REACTION_YEAH_06", "FX/RND00_forest", "FX/RND00_map", "FX/RND00_mine", "FX/RND00_water",
            "FX/RND01_desert", "FX/RND01_map", "FX/RND01_mine", "FX/RND01_tresor", "FX/RND01_water", "FX/RND02_forest", "FX/RND02_mine",
            "FX/RND03_tresor", "FX/RND04_forest2", "FX/RND05_mine", "FX/RND06_mine", "FX/RND07_mine", "FX/caisseEnregistreuse", "FX/cut", "FX/door",
            "FX/toc", "Musique/DB5 - MARCHE 07", "Musique/DB5 - MINE DOR 10", "Musique/DB5 - MYSTIQUE 11", "Musique/DB5 - PARTY",
            "Musique/DB5 - PECHE 12", "Musique/DB5 - PIERRE 04", "Musique/DB5 - POMME 13", "Sound/AccountantAppear", "Sound/AccountantEffect",
            "Sound/AppleBirth", "Sound/AppleBounce", "Sound/ApplePlantTree", "Sound/BasketClose", "Sound/BasketOpen", "Sound/BeesFizz",
            "Sound/BubbleAcceptDeal", "Sound/BubbleDeclineDeal", "Sound/CaveBuyDiam", "Sound/CaveConstellation", "Sound/CaveMoveTrain",
            "Sound/Characters/NOOM 03_REAC 02", "Sound/Characters/NOOM 03_REAC 04", "Sound/Characters/NOOM 05_REAC 03",
            "Sound/Characters/NOOM 07_REAC 01", "Sound/Characters/NOOM 07_REAC 02", "Sound/Characters/NOOM 07_REAC 03",
            "Sound/Characters/NOOM 07_REAC 04", "Sound/Characters/NOOM 07_REAC 06", "Sound/ChestClose", "Sound/ChestOpen", "Sound/CoinToCounter",
            "Sound/DecorBounceBack", "Sound/DiamantGoToConstellation", "Sound/EnterInStage", "Sound/FishCaMord", "Sound/FishSleep",
            "Sound/GiftOpening", "Sound/HandCollect", "Sound/HandRelease", "Sound/HandReleaseInChest", "Sound/HandReleaseInTransfo",
            "Sound/INGAME_Bonus_Writing_appear 2", "Sound/INGAME_Loop_finger", "Sound/MineDig", "Sound/MineDigEnd", "Sound/MineGoDown",
            "Sound/MoveDecor#01", "Sound/MoveDecor#03", "Sound/MoveToBubbleEnter", "Sound/MoveToCounter1", "Sound/MoveToCounter3",
            "Sound/MoveToCounterEnter", "Sound/Packer", "Sound/PackerCreateTen", "Sound/PackerReceive", "Sound/RecoUnknown", "Sound/RockExplose",
            "Sound/StoneBounce", "Sound/StoneCrack", "Sound/StoneExplose", "Sound/SubToZero", "Sound/SuperWinBegining#01", "Sound/SuperWinEnding#04",
            "Sound/SuperwinEarthquake", "Sound/TransfoClose", "Sound/TransfoDoOnes", "Sound/TransfoDoTen", "Sound/TransfoOpen", "Sound/atmo_desert",
            "Sound/atmo_forest", "Sound/atmo_map", "Sound/atmo_mine", "Sound/atmo_water"
        };

        static IEnumerable<string> NumberedSounds => Enumerable.Range(1, 5).Select(i => "Sound/AppleDetach#0" + i).Concat(Enumerable.Range(1, 8).Select(i => "Sound/TransfoEjectItem#0" + i));

        public static void Register()
        {
            Host.RegisterScene("ScTreasure", Build);
            foreach ((string scene, Action<GameObject> build) in Modules)
            {
                Host.RegisterScene(scene, () =>
                {
                    GameObject root = Object(scene);
                    root.AddComponent<StageModule>();
                    build(root);
                });
            }
            Host.RegisterResource("JaugePref", Host.Asset(GaugePrefab));
            // Three seconds: the cave's train sound is played from 2.4 s on.
            foreach (string sound in Sounds.Concat(NumberedSounds)) Host.RegisterResource(sound, AudioClip.Create(sound.Substring(sound.LastIndexOf('/') + 1), 3 * 44100, 1, 44100, false));
        }

        internal static void Build()
        {
            Object("SceneContext").AddComponent<SceneContext>();
            Transform camera = Camera();
            TypeModels();
            Tools();
            BkBasket basket = Basket(camera);
            var map = ButtonParent<ButGoToMap>("MapButton", camera, new Vector3(7.5f, 4f, 5f));
            Set(map, "bkBasket", basket);
            ButtonParent<ButGoToMenu>("MenuButton", camera, new Vector3(7.5f, 4f, 5f));
            Cards();
            Bubbles();
            Icons();
            Tutorials(map.transform.parent);
            Clouds("Transition", null, false).AddComponent<Transition>();
            Treasure();
        }

        // The orthographic main camera that the stages move over the world (one word: the typed drag takes two paths).
        static Transform Camera()
        {
            var camera = Add<Camera>("MainCamera", null);
            camera.gameObject.tag = "MainCamera";
            camera.orthographic = true;
            camera.orthographicSize = 5;
            camera.transform.localPosition = new Vector3(0, 0, -20);
            return camera.transform;
        }

        // A button that its class shows and hides through its parent.
        static T ButtonParent<T>(string parent, Transform camera, Vector3 at) where T : Touchable
        {
            Transform holder = Object(parent, camera).transform;
            holder.localPosition = at;
            return Touchable<T>(typeof(T).Name, holder);
        }

        // An object that a finger can touch: a flat collider, as a sprite's, and its touchable component.
        static T Touchable<T>(string name, Transform parent) where T : Component
        {
            GameObject go = Object(name, parent);
            go.AddComponent<BoxCollider>().size = new Vector3(1, 1, 0.1f);
            return go.AddComponent<T>();
        }

        static SpriteRenderer Sprite(string name, Transform parent)
        {
            var renderer = Add<SpriteRenderer>(name, parent);
            renderer.sprite = UnityEngine.Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(32, 32));
            return renderer;
        }

        static TextMesh Text(string name, Transform parent)
        {
            GameObject go = Object(name, parent);
            go.AddComponent<MeshRenderer>();
            return go.AddComponent<TextMesh>();
        }

        // Ten clouds, as the start's cover shows them and the transition between stages hides them until it plays.
        static GameObject Clouds(string name, Transform parent, bool shown)
        {
            GameObject go = Object(name, parent);
            for (int i = 0; i < 10; i++)
            {
                SpriteRenderer cloud = Sprite("Cloud" + i, go.transform);
                cloud.transform.localPosition = new Vector3(i - 4.5f, i % 3 - 1, -5);
                cloud.gameObject.SetActive(shown);
            }
            return go;
        }

        // TypeModel/<model>: the icons and the item templates that each model instantiates, out of the cameras' sight.
        static void TypeModels()
        {
            Transform root = Object("TypeModel").transform;
            root.localPosition = new Vector3(0, 1000, 0);
            foreach ((Model model, Type item) in ItemModels)
            {
                Transform type = Object(model.ToString(), root).transform;
                Transform icon = Object("Icon", type).transform;
                foreach (string size in new[] { "1", "10", "100" }) Sprite("Sprite", Object("Icon" + size, icon).transform);
                Sprite("Plus", icon);
                Transform items = Object("Items", type).transform;
                foreach (string size in new[] { "1", "10", "100" }) ItemSet(items, "Item" + size, size, item);
                if (model == Model.Stone) ItemSet(items, "Item1Bis", "1", item);
                if (model == Model.Candy) for (int k = 2; k <= 7; k++) ItemSet(items, "Item" + k, "1", item);
                if (model == Model.Diamond) for (int k = 1; k <= 6; k++) Diamond("Diamond" + k, icon.Find("Icon1"));
            }
            StoneTemplates(root.Find("Stone"));
            GoldTemplates(root.Find("Gold"));
        }

        // Items/<dir>: the positive, negative and zero item and the trace of one size.
        static void ItemSet(Transform items, string dir, string size, Type item)
        {
            Transform set = Object(dir, items).transform;
            foreach (string name in new[] { "Item" + size, "ItemNeg" + size, "ItemZero" + size, "Trace" })
            {
                GameObject go = Object(name, set);
                go.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
                go.AddComponent<Rigidbody>();
                Component component = item != null ? go.AddComponent(item) : null;
                if (component is AppleItem apple)
                {
                    apple.m_Sprite = Object("Apple", go.transform);
                    apple.m_SpriteApple = Sprite("Ripe", apple.m_Sprite.transform);
                    apple.m_SpriteAppleShadow = Sprite("Shadow", apple.m_Sprite.transform);
                    apple.m_SpriteAppleGrowing = Sprite("Growing", apple.m_Sprite.transform);
                    apple.m_SpriteGroundShadow = Sprite("GroundShadow", go.transform);
                }
                else if (component is FishItem fish) fish.m_SpriteFish = Sprite("Sprite", go.transform);
                else if (component is BeeItem)
                {
                    SpriteAnimation("Wings", go.transform);
                    go.AddComponent<Steering>().wanderEnabled = false;
                    go.GetComponent<Rigidbody>().isKinematic = true;
                }
                else
                {
                    // The sprite's trigger, that a finger still touches while the item's physics is off (a deal's gain).
                    var touch = Sprite("Sprite", go.transform).gameObject.AddComponent<BoxCollider>();
                    touch.size = new Vector3(0.3f, 0.3f, 0.3f);
                    touch.isTrigger = true;
                }
                if (component is GoldItem) go.GetComponent<Collider>().isTrigger = true;
            }
        }

        // Tool/: the basket's trays, transformers, separation and hand, and the counter that the counters copy.
        static void Tools()
        {
            Transform tool = Object("Tool").transform;
            Transform basket = Object("Basket", tool).transform;
            Object("grill", Object("Tray", basket).transform);
            SlotBox("TrayChest", basket);
            Object("Separation", basket);
            SlotBox("Transfo2", basket);
            Object("Hand", basket);

            var component = Touchable<BkCounter>("Counter", tool);
            Set(component, "m_NumTextMesh", Text("Num", component.transform));
            Set(component, "m_NumUnknowImg", Sprite("Img", Object("Unknown", component.transform).transform));
            Set(component, "m_IconDir", Object("IconDir", component.transform));
            Set(component, "m_BackgroundON", Sprite("On", component.transform));
            Set(component, "m_BackgroundOFF", Sprite("Off", component.transform));
        }

        // A basket box that shows what is written in it: its frames and its writing particles.
        static void SlotBox(string name, Transform parent)
        {
            GameObject go = Object(name, parent);
            var slot = Add<BkSlotBox>("Slot", go.transform);
            slot.m_ASprite = Enumerable.Range(0, 3).Select(i => Sprite("Frame" + i, slot.transform)).ToArray();
            slot.m_ParticuleWriting = Object("Particles", slot.transform);
            go.AddComponent<AutoBounce>();
        }

        // The basket, that goes with the camera: its background, signs, subtraction boxes, the areas where digits are traced,
        // the visual-mode button, and the counters' parent.
        static BkBasket Basket(Transform camera)
        {
            GameObject go = Object("Basket", camera);
            go.AddComponent<BoxCollider>();
            var basket = go.AddComponent<BkBasket>();
            GameObject background = Object("Background", go.transform);
            background.AddComponent<MeshRenderer>();
            background.AddComponent<BoxCollider>();
            Set(basket, "m_Background", background);
            Object("Instance", go.transform);
            Transform created = Object("Created", go.transform).transform;
            Object("Level", created);
            Object("Item", created);
            Text("Text", Object("Bubble", go.transform).transform);
            basket.m_SignNegSubstract = Object("SignNeg", go.transform);
            Object("Minus", basket.m_SignNegSubstract.transform);
            basket.m_SignPlus = Object("SignPlus", go.transform);
            basket.m_ACaisseSubstract = Enumerable.Range(0, 5).Select(i => Sprite("Box" + i, go.transform).gameObject).ToArray();
            basket.m_ArrowToCarrySubstract = Object("Arrow", go.transform);
            basket.m_Curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
            basket.m_CurveSimple = AnimationCurve.EaseInOut(0, 0, 1, 1);

            var mode = Touchable<BkButtonVisuMode>("VisuMode", go.transform);
            mode.m_Fond = Object("Fond", mode.transform);
            mode.m_IconResource = Object("IconResource", mode.transform);
            mode.m_Letter = Object("Letter", mode.transform);

            Transform areas = Object("DrawAreas", go.transform).transform;
            Set(basket, "m_ANumberDrawMgr", Enumerable.Range(0, 11).Select(i => DrawArea("Draw" + i, areas)).ToArray());
            return basket;
        }

        // Where a digit is traced: the tutor's and the finger's trails, the explosion, the hand that shows how.
        static NbrDrawMgr DrawArea(string name, Transform parent)
        {
            GameObject go = Object(name, parent);
            go.SetActive(false);
            go.AddComponent<BoxCollider>();
            var area = go.AddComponent<NbrDrawMgr>();
            foreach (string field in new[] { "GOTutorTrail", "GOTutorHead", "GOSubTutorHead", "GOFingerTrail", "GOFingerHead", "GOExplosion" }) Set(area, field, Add<ParticleSystem>(field, go.transform).gameObject);
            area.transform.Find("GOExplosion").gameObject.AddComponent<TimedAutodestroy>();
            Set(area, "m_HandTuto", Add<Animator>("HandTuto", go.transform).gameObject);
            Set(area, "GODirectory", Object("Directory", go.transform));
            Set(area, "m_BackGround", Sprite("Background", go.transform).gameObject);
            return area;
        }

        // The number cards that the basket lays in its trays, copied from its prefabs.
        static void Cards()
        {
            GameObject go = Object("CardManager");
            var cards = go.AddComponent<CardManager>();
            cards.m_GOCardWhite = Card("CardWhite");
            cards.m_GOCardBlack = Card("CardBlack");
            cards.m_InstanceDir = Object("Instance", go.transform);
            cards.m_InstanceBasketDir = Object("InstanceBasket", go.transform);
        }

        static GameObject Card(string name) => Host.Asset(() =>
        {
            GameObject card = Object(name);
            card.AddComponent<Card>();
            card.AddComponent<AutoBounce>();
            Object("fnd_card_pos", card.transform);
            return card;
        });

        // The bubbles that deals, costs and the map's places show, copied from its prefabs.
        static void Bubbles()
        {
            GameObject go = Object("MarketBubbleManager");
            var bubbles = go.AddComponent<MarketBubbleManager>();
            bubbles.m_GOBubbleInt = Bubble<MarketBubble>("BubbleInt");
            bubbles.m_GOBubbleIcon = Bubble<MarketBubble>("BubbleIcon");
            bubbles.m_GOBubbleIntIcon = Bubble<MarketBubble>("BubbleIntIcon");
            bubbles.m_GOBubbleIntIconIcon = Bubble<MarketBubble>("BubbleIntIconIcon");
            bubbles.m_GOBubbleIntIconIntIcon = Bubble<MarketBubble>("BubbleIntIconIntIcon");
            bubbles.m_GOIconIcon = Bubble<MarketBubble>("BubbleIconIcon");
            bubbles.m_GOBubbleMap = Bubble<MapBubble>("BubbleMap");
            bubbles.m_GOBubbleMapDiamond = Bubble<MapBubble>("BubbleMapDiamond");
            bubbles.m_InstanceDir = Object("Instance", go.transform);
        }

        // A bubble prefab: its numbers, icons and signs.
        static GameObject Bubble<T>(string name) where T : MarketBubble => Host.Asset(() =>
        {
            var bubble = Touchable<T>(name, null);
            Set(bubble, "m_TextNum1", Text("Num1", bubble.transform));
            Set(bubble, "m_TextNum2", Text("Num2", bubble.transform));
            Set(bubble, "m_Icon1", Object("Icon1", bubble.transform));
            Set(bubble, "m_Icon2", Object("Icon2", bubble.transform));
            Set(bubble, "m_TextBull", Object("Bull", bubble.transform));
            Set(bubble, "m_TextNullWithoutLink", Object("NullWithoutLink", bubble.transform));
            return bubble.gameObject;
        });

        // IconBk/<icon>: the icons that the bubbles copy.
        static void Icons()
        {
            Transform icons = Object("IconBk").transform;
            foreach (Icon icon in Enum.GetValues(typeof(Icon))) Sprite(icon.ToString(), icons);
        }

        // The tutorials' manager, its hand, and a tutorial for each thing that it shows how to do (going back to the map: its button;
        // toward the diamond cave: in the forest the same button, on the map the cave, that the map's scene gives it).
        static void Tutorials(Transform mapButton)
        {
            var tutorials = Add<TutoManager>("TutoManager", null);
            GameObject hand = Object("Hand", tutorials.transform);
            hand.SetActive(false);
            hand.AddComponent<GUIAnchor>();
            hand.AddComponent<Animator>().transitions = new() { ["Apparition"] = "Apparition", ["Drag"] = "Down", ["!Drag"] = "Up", ["Disparition"] = "Disparition" };
            tutorials.m_Hand = hand;
            tutorials.m_TutoClicPosition_Back = Add<TutoClicPosition_Back>("Back", tutorials.transform);
            tutorials.m_TutoClicPosition_Back.m_TargetToClic = mapButton;
            tutorials.m_TutoClicPosition_AppleOnTree = Add<TutoClicPosition_AppleOnTree>("AppleOnTree", tutorials.transform);
            tutorials.m_TutoClicPosition_AppleOnFloor = Add<TutoClicPosition_AppleOnFloor>("AppleOnFloor", tutorials.transform);
            tutorials.m_TutoClicPosition_OpenCountingPanel = Add<TutoClicPosition_OpenCountingPanel>("OpenCountingPanel", tutorials.transform);
            tutorials.m_TutoClicListPosition_Counting = Add<TutoClicListPosition_Counting>("Counting", tutorials.transform);
            Add<TutoClickCavern>("Cavern", tutorials.transform);
            Add<TutoClick_InForestAndEnoughForDiamond>("InForestAndEnoughForDiamond", tutorials.transform).m_TargetToClic = mapButton;
        }

        // ScTreasure with the managers that it finds in its children, and the module manager that loads the stages.
        static void Treasure()
        {
            GameObject root = Object("ScTreasure");
            var treasure = root.AddComponent<ScTreasure>();
            treasure.m_ImageHideStart = Clouds("ImageHideStart", root.transform, true);
            treasure.m_LoadingTextStart = Text("LoadingText", root.transform);
            treasure.nonIntegratedStages = new List<Choice> { Choice.Bee, Choice.Casino };
            Add<DiamondProgressionManager>("DiamondProgressionManager", root.transform);
            Add<MapProgressionManager>("MapProgressionManager", root.transform).gameObject.AddComponent<BeeSwarmManager>();
            Add<MapBubbleManager>("MapBubbleManager", root.transform);
            Add<MapMusicManager>("MapMusicManager", root.transform);
            Add<HackManager>("HackManager", root.transform);
            Add<HouseProgressionManager>("HouseProgressionManager", root.transform);
            var modules = Add<StageModuleManager>("StageModuleManager", root.transform);
            Set(modules, "bootstrapModules", Modules.Select(m => Set(new SceneField(), "sceneName", m.scene)).ToList());
        }

        // The map: a place per stage on it, with its bubble and its shops, the diamond cave's ceiling of stars.
        static void MapModule(GameObject root)
        {
            Transform container = Object("Container", root.transform).transform;
            var places = new List<MapSubStage>
            {
                Place<MapSubStage>(Choice.Apple, Model.Apple, Icon.Apple, container, new Vector3(-2.5f, 0.5f), (Dealer.Apple, Icon.Apple, Icon.Coin)),
                Place<MapSubStage>(Choice.Stone, Model.Stone, Icon.Stone, container, new Vector3(-0.5f, 1f)),
                Place<MapSubStage>(Choice.Fish, Model.Fish, Icon.Fish, container, new Vector3(1.5f, 0.5f), (Dealer.Fish, Icon.Fish, Icon.Coin)),
                Place<MapSubStage>(Choice.Bee, Model.MaxModel, Icon.Bee, container, new Vector3(-2.5f, -1.5f), (Dealer.Food, Icon.Food, Icon.FoodA), (Dealer.Alea, Icon.Alea, Icon.Coin)),
                Place<MapSubStage>(Choice.Gold, Model.Gold, Icon.Gold, container, new Vector3(3f, -1.5f), (Dealer.Gold, Icon.Gold, Icon.Coin)),
                Place<MapSubStage>(Choice.Casino, Model.MaxModel, Icon.Coin, container, new Vector3(0.5f, -2f), (Dealer.Bees, Icon.Bee, Icon.Gold), (Dealer.Casino, Icon.Gold, Icon.Coin)),
            };
            var cave = Place<MapDiamondSubStage>(Choice.Diamond, Model.Diamond, Icon.Diamond6, container, new Vector3(3f, 1f));
            Touchable<Touchable>("Ceiling", cave.transform.Find("Stage")).transform.localPosition = new Vector3(0, 0.75f, -0.1f);
            Set(cave, "constellations", Enumerable.Range(1, 6).Reverse().Select(n => Stars("Stars" + n, n, cave.transform)).ToList());
            places.Add(cave);
            // The hint toward the cave, beside the others in ScTreasure (that stay active while the map is hidden), shows the cave.
            GameObject.Find("TutoManager/Cavern").GetComponent<TutoClickCavern>().m_TargetToClic = cave.transform;
            var map = root.AddComponent<MapStage>();
            Set(map, "subStages", places);
            Set(map, "shops", places.SelectMany(p => p.Shops).ToList());
            Set(map, "container", container);
        }

        // A place on the map: its stage picture, its bubble's container (the bees have none: their swarm plays instead) and its shops.
        static T Place<T>(Choice choice, Model model, Icon icon, Transform container, Vector3 at, params (Dealer dealer, Icon icon1, Icon icon2)[] shops) where T : MapSubStage
        {
            var place = Touchable<Touchable>(choice.ToString(), container).gameObject;
            place.transform.localPosition = at;
            GameObject stage = Object("Stage", place.transform);
            Sprite("Background", stage.transform);
            if (choice == Choice.Bee) Add<ParticleSystem>("Bees", stage.transform);
            else Object("BubbleContainer", place.transform).transform.localPosition = new Vector3(0, 0.5f, -1);
            var mapShops = shops.Select((s, i) => Shop(s.dealer, s.icon1, s.icon2, place.transform, new Vector3(0.6f * (i + 1), -0.4f))).ToList();
            Gate(place.transform);
            var sub = place.AddComponent<T>();
            Set(sub, "stageChoice", choice);
            Set(sub, "model", model);
            Set(sub, "bubbleIcon", icon);
            Set(sub, "stage", stage);
            Set(sub, "shops", mapShops);
            return sub;
        }

        // The gate over a place that the level has not opened yet: its picture, its shape, its door (a finger on it), the clouds it leaves in.
        static void Gate(Transform place)
        {
            SpriteRenderer gate = Sprite("Gate", place);
            gate.transform.localPosition = new Vector3(0, 0, -0.5f);
            Sprite("Shape", Object("Polygon", gate.transform).transform);
            var door = Add<Touchable>("Door", gate.transform);
            door.gameObject.AddComponent<CapsuleCollider>();
            door.gameObject.AddComponent<Levitator>();
            Add<ParticleSystem>("Clouds", gate.transform).loop = false;
            gate.gameObject.AddComponent<MapGate>();
        }

        // A dealer's shop on the map: built or in progress, with its bubble; the stage (the market) where it deals.
        static MapShop Shop(Dealer dealer, Icon icon1, Icon icon2, Transform place, Vector3 at)
        {
            var shop = Touchable<Touchable>("Shop" + dealer, place).gameObject;
            shop.transform.localPosition = at;
            Object("BubbleContainer", shop.transform).transform.localPosition = new Vector3(0, 0.4f, -1);
            Sprite("Built", shop.transform);
            Sprite("InProgress", shop.transform);
            var mapShop = shop.AddComponent<MapShop>();
            Set(mapShop, "dealer", dealer);
            Set(mapShop, "stage", Markets.Single(m => m.dealers.Contains(dealer)).choice);
            Set(mapShop, "icon1", icon1);
            Set(mapShop, "icon2", icon2);
            return mapShop;
        }

        // The markets and the dealers that have a shop in each.
        static readonly (Type stage, Choice choice, Dealer[] dealers)[] Markets =
        {
            (typeof(MarketStage), Choice.Market, new[] { Dealer.Apple }),
            (typeof(Market2Stage), Choice.Market2, new[] { Dealer.Fish }),
            (typeof(Market3Stage), Choice.Market3, new[] { Dealer.Food, Dealer.Alea }),
            (typeof(Market4Stage), Choice.Market4, new[] { Dealer.Gold }),
            (typeof(Market5Stage), Choice.Market5, new[] { Dealer.Bees, Dealer.Casino }),
        };

        // A constellation of stars (the map's cave ceiling, the diamond cave's sky).
        static StarConstellation Stars(string name, int count, Transform parent)
        {
            GameObject go = Object(name, parent);
            var stars = Enumerable.Range(1, count).Select(i =>
            {
                SpriteRenderer sprite = Sprite("Star" + i, go.transform);
                var star = sprite.gameObject.AddComponent<Star>();
                Set(star, "sprite", sprite);
                return Set(star, "particles", sprite.gameObject.AddComponent<ParticleSystem>());
            }).ToList();
            return Set(go.AddComponent<StarConstellation>(), "stars", stars);
        }

        // A diamond: its rock, achieved or not, its shine, glow, beam and explosion.
        static Diamond Diamond(string name, Transform parent)
        {
            var diamond = Touchable<Touchable>(name, parent).gameObject;
            Transform rock = Object("Rock", diamond.transform).transform;
            Sprite("Achieved", rock);
            Sprite("Unachieved", rock);
            foreach (string particles in new[] { "Shining", "Glow", "Beam" }) Add<ParticleSystem>(particles, rock);
            Add<ParticleSystem>("Explosion", diamond.transform);
            Add<ParticleSystem>("ExplosionRing", diamond.transform);
            Add<SpritePulsion>("Pulsion", diamond.transform);
            return diamond.AddComponent<Diamond>();
        }

        // The diamond cave: its decor and ladder, its constellations of diamonds and stars, the aubergine that deals.
        static void DiamondModule(GameObject root)
        {
            GameObject decor = Object("DiamondDecor", root.transform);
            decor.AddComponent<Animator>().clipEvents["GoToChest"] = new[] { "BeginAubergineGoToChest", "EndAubergineGoToChest" };
            decor.AddComponent<DiamondDecor>();
            Touchable<Touchable>("Ladder", decor.transform).transform.localPosition = new Vector3(2, -2, 0);
            var constellations = new List<DiamondConstellation>();
            foreach (int n in new[] { 6, 5, 4, 3, 2, 1 })
            {
                GameObject go = Object("Constellation" + n, root.transform);
                go.transform.localPosition = new Vector3(-4, 2.5f, 0);
                var constellation = go.AddComponent<DiamondConstellation>();
                Set(constellation, "diamonds", Enumerable.Range(1, n).Select(i => Diamond("Diamond" + i, go.transform)).ToList());
                constellation.Diamonds.ForEach(d => d.transform.localPosition = new Vector3(1.2f * constellation.Diamonds.IndexOf(d) - 0.6f * (n - 1), 0, 0));
                constellations.Add(constellation);
                Stars("StarConstellation" + n, n, root.transform).transform.localPosition = new Vector3(-4, 4, 1);
            }
            var aubergine = Touchable<Touchable>("Aubergine", root.transform).gameObject.AddComponent<DiamondAubergine>();
            aubergine.transform.localPosition = new Vector3(-4, -1.5f, 0);
            Set(aubergine, "diamondContainer", Object("DiamondContainer", aubergine.transform).transform);
            aubergine.DiamondContainer.localPosition = new Vector3(0, 1.6f, -0.5f);
            Set(aubergine, "bubbleContainer", Object("BubbleContainer", aubergine.transform).transform);
            aubergine.BubbleContainer.localPosition = new Vector3(0, 1.8f, -1);
            aubergine.gameObject.AddComponent<ParticleSystem>();
            Transform character = Object("Character", aubergine.transform).transform;
            foreach (DiamondAubergineState state in Enum.GetValues(typeof(DiamondAubergineState)))
            {
                if (state != DiamondAubergineState.None) SpriteAnimation(state.ToString(), character);
            }
            Set(aubergine, "animator", aubergine.gameObject.AddComponent<Animator>());
            Touchable<ParallaxBackground>("ParallaxBackground", root.transform);
            var parallax = root.AddComponent<ParallaxMgr>();
            parallax.m_CamXMin = -4;
            parallax.m_CamXMax = -2;
            var stage = root.AddComponent<DiamondStage>();
            Set(stage, "constellations", constellations);
            Set(stage, "aubergine", aubergine);
            Set(stage, "m_GOTheEnd", Object("TheEnd", root.transform));
        }

        // The five markets, each with its generators' manager and its dealers' shops.
        static void MarketsModule(GameObject root)
        {
            foreach ((Type type, Choice choice, Dealer[] dealers) in Markets)
            {
                GameObject go = Object(type.Name, root.transform);
                var generators = Add<MarketGeneratorManager>("Generators", go.transform);
                foreach (Dealer dealer in dealers) MarketShop(dealer, choice, generators.transform);
                if (choice == Choice.Market3) House(HouseName.House5, go.transform, new Vector3(-5, -1, 1));
                if (choice == Choice.Market4) House(HouseName.House3, go.transform, new Vector3(-5, -1, 1));
                var market = (MarketStage)go.AddComponent(type);
                market.m_InstanceDir = Object("Instance", go.transform);
                market.generatorManager = generators;
            }
        }

        // A dealer's shop in a market, a generator that is bought, built, unboxed and then deals (the casino spins its roulette).
        static void MarketShop(Dealer dealer, Choice choice, Transform parent)
        {
            GameObject go = Generator("Shop" + dealer, parent);
            Add<ParticleSystem>("InBoxExplosion", go.transform);
            MarketShop shop;
            if (dealer == Dealer.Casino)
            {
                var casino = go.AddComponent<MarketCasino>();
                Set(casino, "animator", go.AddComponent<Animator>());
                Set(casino, "noom", SpriteAnimation("Noom", go.transform));
                Set(casino, "textMesh", Text("Times", go.transform));
                Set(casino, "autoGauge", Add<AutoGauge>("Jauge", go.transform));
                Transform roulette = Object("Roulette", go.transform).transform;
                Set(casino, "roulette", roulette);
                foreach ((bool bigWin, Model model, int min, int max) in new[] { (true, Model.Coin, 5, 10), (false, Model.Apple, 5, 15), (false, Model.Coin, 1, 3), (false, Model.FoodA, 1, 3), (false, Model.Stone, 5, 15), (false, Model.FoodB, 1, 2) })
                {
                    var item = Add<MarketCasinoRouletteItem>("Item" + model + max, roulette);
                    Set(item, "gains", new List<MarketCasinoRouletteItem.Gain> { Set(Set(Set(new MarketCasinoRouletteItem.Gain(), "modelName", model), "amountMin", min), "amountMax", max) });
                    Set(item, "bigWin", bigWin);
                }
                shop = casino;
            }
            else shop = go.AddComponent<MarketShop>();
            shop.m_Dealer = dealer;
            shop.m_StageChoice = choice;
            shop.m_Logic.m_CostModelName = Model.Stone;
            foreach ((string position, Vector3 at) in new[] { ("m_DealerCostPosition", new Vector3(3, 1.5f, 0)), ("m_DealerGainPosition", new Vector3(1, -2.5f, -1)), ("m_DealerPosition", new Vector3(3, 1, 0)) })
            {
                Transform place = Object(position.Substring(2), go.transform).transform;
                place.localPosition = at;
                Set(shop, position, place);
            }
        }

        // A generator's object: its states' children, each a touchable that hands its touch to the generator.
        static GameObject Generator(string name, Transform parent, string[] states = null)
        {
            GameObject go = Object(name, parent);
            foreach (string state in states ?? new[] { "Buyable", "Constructing", "InBox", "Opened" }) Touchable<ButClickOnMe>(state, go.transform);
            return go;
        }

        // A generator, that the level data (the .csv, the save) names by its key.
        static T Generator<T>(string name, Transform parent, Vector3 at, string key = null, string[] states = null) where T : GeneratorBase
        {
            GameObject go = Generator(name, parent, states);
            go.transform.localPosition = at;
            var generator = go.AddComponent<T>();
            generator.m_KeyNameForLD = key ?? name;
            return generator;
        }

        // Where a generator's items appear: its sources under its open state (a rock's are touched to crack it).
        static void Sources(GeneratorBase generator, int count, bool touchable = false)
        {
            Transform opened = generator.transform.Find("Opened");
            for (int i = 1; i <= count; i++)
            {
                GameObject source = touchable ? Touchable<ButClickOnMe>("Source" + i, opened).gameObject : Object("Source" + i, opened);
                source.AddComponent<GeneratorSource>().transform.localPosition = new Vector3(i - (count + 1) / 2f, 0.5f, -0.1f);
            }
        }

        // The packer that the apples and the stones go to, once it is bought.
        static ApplePacker Packer(Transform parent, Vector3 at)
        {
            var packer = Generator<ApplePacker>("Packer", parent, at);
            Object("PackerTube", packer.transform.Find("Opened")).transform.localPosition = new Vector3(0.8f, 0.5f, 0);
            return packer;
        }

        // The apple forest: its trees (one per line of AppleGeneratorMgr.csv), the packer and the accountant, on the ground that the apples fall to.
        static void AppleModule(GameObject root)
        {
            root.AddComponent<ParallaxMgr>();
            Transform forest = Object("Forest", root.transform).transform;
            var trees = Add<AppleGeneratorManager>("Trees", forest);
            for (int i = 1; i <= 12; i++)
            {
                var tree = Generator<AppleTree>($"AppleTree{i:00}", trees.transform, new Vector3(10 + 2.5f * i, 0.5f, 0));
                Add<ParticleSystem>("Clouds", tree.transform);
                Add<AutoGauge>("Jauge", tree.transform);
                Sources(tree, 3);
            }
            Packer(forest, new Vector3(12, -2, 0));
            Generator<AppleAccountant>("Accountant", forest, new Vector3(15, -2, 0));
            GameObject swarm = Object("BeeSwarm", forest);
            swarm.transform.localPosition = new Vector3(20, 2, -1);
            Object("Center", swarm.transform);
            Object("Container", swarm.transform);
            swarm.AddComponent<BeeSwarm>();
            House(HouseName.House1, forest, new Vector3(26, -1, 1));
            root.AddComponent<AppleStage>();
        }

        // The lake: its fishermen (one per line of FishGeneratorMgr.csv; one bought fishes at once: he is not built), each with his hats, his line, his gauge and the finger that shows when to pull.
        static void FishModule(GameObject root)
        {
            var lake = Add<FishGeneratorManager>("Lake", root.transform);
            for (int i = 1; i <= 4; i++)
            {
                var fisher = Generator<FishGeneratorFisherman>($"Fishrman{i:00}", lake.transform, new Vector3(3.5f * i - 9, -1, 0), $"Fisherman{i:00}", new[] { "Buyable", "Opened" });
                Add<AutoGauge>("Jauge", fisher.transform);
                Transform noom = Object("noom1", fisher.transform.Find("Opened")).transform;
                noom.gameObject.AddComponent<Animator>();
                Transform hats = Object("chapeaux", noom).transform;
                foreach (string hat in new[] { "casquette", "chapeaupaille", "bob", "veston" }) Sprite(hat, hats);
                fisher.m_FishFXFil = Add<FishFXFil>("Fil", noom);
                fisher.m_FingerUP = Sprite("FingerUp", fisher.transform).gameObject;
                fisher.m_FingerDown = Sprite("FingerDown", fisher.transform).gameObject;
            }
            House(HouseName.House2, root.transform, new Vector3(6, 1, 1));
            root.AddComponent<FishStage>();
        }

        // The quarry, that the stage fills with rocks scene after scene; its walls, the cracks it draws on the rocks, its packer and accountant.
        static void StoneModule(GameObject root)
        {
            root.AddComponent<ParallaxMgr>();
            var stage = root.AddComponent<StStage>();
            stage.m_LeftWall = Object("LeftWall", root.transform);
            stage.m_RightWall = Object("RightWall", root.transform);
            stage.m_LFissurePrefabs = Enumerable.Range(1, 3).Select(i => Host.Asset(() =>
            {
                GameObject fissure = Object("Fissure" + i);
                fissure.AddComponent<MeshRenderer>();
                fissure.AddComponent<MeshCollider>();
                return fissure;
            })).ToList();
            Packer(root.transform, new Vector3(-3, -2.5f, 0)).gameObject.AddComponent<ParallaxScript>();
            Generator<StToolAccountant>("Accountant", root.transform, new Vector3(3, -2.5f, 0)).gameObject.AddComponent<ParallaxScript>();
        }

        // TypeModel/Stone/Generators: the rocks that the quarry copies (kept hidden) and its tool blocker.
        static void StoneTemplates(Transform stone)
        {
            Transform generators = Object("Generators", stone).transform;
            for (int i = 1; i <= 3; i++)
            {
                var rock = Generator<StGeneratorRock>("Rock" + i, generators, Vector3.zero);
                rock.gameObject.AddComponent<SpriteRenderer>().sprite = Sprite("Halo", rock.transform).sprite;
                rock.gameObject.AddComponent<ParallaxScript>();
                rock.m_ParticleSystem = Add<ParticleSystem>("Dust", rock.transform);
                Sources(rock, 2, true);
                rock.gameObject.SetActive(false);
            }
            var blocker = Generator<StToolBlocker>("ToolBlocker", generators, Vector3.zero);
            blocker.m_Logic.m_State = GeneratorBase.State.Opened;
            blocker.gameObject.AddComponent<ParallaxScript>();
        }

        // The gold mine: its door (a sub-stage's height above the first, where the stage shows it before the descent), the first
        // of its sub-stages, and the sub-stage it copies as the miners dig deeper.
        static void GoldModule(GameObject root)
        {
            GameObject door = Object("GoldDoor", root.transform);
            door.transform.localPosition = new Vector3(0, 20, 0);
            Touchable<Touchable>("Door", door.transform);
            root.AddComponent<GoldGenerationProgression>();
            GoldSubStage(root.transform);
            Set(root.AddComponent<GoldStage>(), "subStagePrefab", Host.Asset(() => GoldSubStage(null)));
        }

        // A level of the mine: where its gold and rocks go, its door, its miner (in front of the rocks, aside) and the decor (rocks, torches, beams) it picks from.
        static GoldSubStage GoldSubStage(Transform parent)
        {
            GameObject go = Object("GoldSubStage", parent);
            Object("Elements", go.transform);
            Object("Door", Object("Foreground", go.transform).transform);
            var miner = Touchable<Touchable>("Miner", go.transform).gameObject;
            miner.transform.localPosition = new Vector3(5.5f, -2.5f, -5);
            foreach (string animation in new[] { "Idle", "Digging", "LookingDown" }) SpriteAnimation(animation, miner.transform);
            Object("BubbleContainer", miner.transform).transform.localPosition = new Vector3(0, 1.5f, 0);
            Add<ParticleSystem>("Dust", miner.transform);
            Add<AutoGauge>("Jauge", miner.transform);
            miner.AddComponent<GoldMiner>();
            for (int i = 1; i <= 7; i++)
            {
                SpriteRenderer decor = Sprite("Decor" + i, go.transform);
                Sprite("Beam", decor.transform);
                Sprite("DoubleBeam", decor.transform);
                GameObject torch = Object("Torch", decor.transform);
                Sprite("Flame1", Object("Flames", torch.transform).transform);
                Sprite("Halo", torch.transform);
                torch.AddComponent<GoldTorch>();
                decor.gameObject.AddComponent<GoldDecorElement>();
            }
            return go.AddComponent<GoldSubStage>();
        }

        // TypeModel/Gold/Rocks: the rocks that hide the gold, copied into the mine.
        static void GoldTemplates(Transform gold)
        {
            Transform rocks = Object("Rocks", gold).transform;
            for (int i = 1; i <= 3; i++)
            {
                var rock = Touchable<GoldDigRock>("Rock" + i, rocks);
                rock.gameObject.AddComponent<SpriteRenderer>();
                Add<ParticleSystem>("Explosion", rock.transform);
            }
        }

        // An animation of two frames that it shows one after the other.
        static SpriteAnimation SpriteAnimation(string name, Transform parent)
        {
            GameObject go = Object(name, parent);
            Sprite("Frame1", go.transform);
            Sprite("Frame2", go.transform);
            return go.AddComponent<SpriteAnimation>();
        }

        // A noom's house: its wall, that is knocked on, its elements (named as HouseElementName without "<house>_"), the idle
        // and happy nooms, the generator that sells and builds it, and the mole that sells its presents.
        static void House(HouseName name, Transform parent, Vector3 at)
        {
            GameObject go = Object(name.ToString(), parent);
            go.transform.localPosition = at;
            Transform body = Object("House", go.transform).transform;
            var wall = Touchable<Touchable>("Wall", body);
            Sprite("Bricks", wall.transform);
            Add<ParticleSystem>("Smoke", wall.transform);
            Add<ParticleSystem>("InBoxExplosion", go.transform);
            Transform ground = Object("OutsideGround", go.transform).transform;
            ground.localPosition = new Vector3(0, -1.5f, 0);
            Sprite("Outline", go.transform).gameObject.AddComponent<VisibilityDispatcher>();

            Transform elements = Object("Elements", body).transform;
            HouseElement Element(string element, bool noom)
            {
                GameObject e = Object(element, elements);
                Sprite("Element", e.transform);
                if (noom) Sprite("Noom", e.transform);
                Sprite("Mole", e.transform);
                return e.AddComponent<HouseElement>();
            }
            HouseElement idle = Element("Idle", true), happy = Element("Happy", true);
            List<HouseElement> named = Enum.GetValues(typeof(HouseElementName)).Cast<HouseElementName>().Where(e => e.ToString().StartsWith(name + "_"))
                .Select(e => Element(e.ToString().Substring(name.ToString().Length + 1), false)).ToList();

            GameObject generator = Object("Generator", go.transform);
            Transform states = Object("States", generator.transform).transform;
            foreach (string state in new[] { "Teasing", "WaitingForBuilding", "Building", "WaitingForOpening" }) Touchable<Touchable>(state, states);
            Transform waiting = states.Find("WaitingForBuilding");
            foreach (string part in new[] { "Idle", "Happy", "DealCostPosition", "BubbleContainer" }) Object(part, waiting);
            waiting.Find("BubbleContainer").localPosition = new Vector3(0, 1.5f, -0.5f);
            Add<AutoGauge>("Jauge", generator.transform);
            generator.AddComponent<HouseGenerator>();

            var mole = Touchable<Touchable>("Mole", go.transform).gameObject;
            mole.transform.localPosition = new Vector3(2.5f, -0.5f, -0.5f);
            mole.AddComponent<Animator>().clipEvents["Closed+Present"] = new[] { "PushPresent" };
            Transform container = Object("Container", mole.transform).transform;
            foreach (string part in new[] { "BubbleContainer", "DealCostPosition" }) Object(part, container);
            container.Find("BubbleContainer").localPosition = new Vector3(0, 1.5f, -0.5f);
            Add<AutoGauge>("Gauge", container);
            Add<ParticleSystem>("Clouds", Sprite("Present", Object("Hands", Object("Mole", container).transform).transform).transform);
            mole.AddComponent<HouseMole>();

            var house = go.AddComponent<House>();
            Set(house, "elements", named);
            Set(house, "outsideGround", ground);
            Set(house, "idleElement", idle);
            Set(house, "happyElement", happy);
            var knocker = go.AddComponent<HouseKnocker>();
            Set(knocker, "knockTextPrefab", KnockText());
            Set(knocker, "knockTarget", 3);
            Set(knocker, "knockingDuration", 2f);
        }

        // The number that pops up as the wall is knocked on.
        static HouseKnockText KnockText() => Host.Asset(() =>
        {
            GameObject go = Object("KnockText");
            go.AddComponent<MeshRenderer>();
            go.AddComponent<TextMesh>();
            go.AddComponent<Animator>();
            return go.AddComponent<HouseKnockText>();
        });

        // The gauge that AutoGauge shows: its four parts, its number, and the touchable gauge.
        static GameObject GaugePrefab()
        {
            var gauge = Touchable<Gauge>("JaugePref", null);
            GameObject go = gauge.gameObject;
            for (int i = 1; i <= 4; i++) Sprite("MiniJauge" + i, go.transform);
            Set(gauge, "text", Text("Num", go.transform));
            return go;
        }
    }
}
