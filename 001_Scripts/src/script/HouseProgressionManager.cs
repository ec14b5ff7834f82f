/*
 * Owns one controller per registered house, ticks them, and keeps one save entry per house name in
 * step with them. RegisterHouse builds a controller from the progression matching the house, then
 * finds or creates that house's save and loads it into the controller once. Persisted data enters
 * through LoadDataToSave, which merges saves by name and pushes them into controllers already
 * registered. While the game is started, Update copies each controller's state, element index and
 * candy count back into its save, and LogicUpdate advances controller time and records it as
 * ticks.
 */
using System;
using System.Collections.Generic;
using TalreLin.BigNumbers.Core.House;
using TalreLin.BigNumbers.Core.Models;
using UnityEngine;
using Newtonsoft.Json;

namespace TalreLin.BigNumbers.Core.Progression
{
    public class HouseProgressionManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; the most recently awoken instance wins.
        /// </summary>
        public static HouseProgressionManager Inst;

        [Serializable]
        public class Save : PersistantData_Base
        {
            [SerializeField] public List<HouseSave> houseSaves = new List<HouseSave>();

            /// <summary>
            /// Returns the first save whose name matches, or null.
            /// </summary>
            public HouseSave GetHouseSave(string house)
            {
                return houseSaves.Find(h => h.name == house);
            }
        }
        /// <summary>
        /// Inspector list searched by GetHouseProgression; Start replaces it with the static
        /// definitions when it is empty, so houses registered before Start search only this list.
        /// </summary>
        [SerializeField] private List<HouseProgression> houseProgressions;
        [SerializeField] private List<HouseController> controllers = new List<HouseController>();
        [SerializeField] public float presentDelay = 0.85f;

        private readonly List<House.House> houses = new List<House.House>();
        /// <summary>
        /// Maps each registered house to its controller; UpdateSave walks it, and the string lookup
        /// searches its values.
        /// </summary>
        private readonly Dictionary<House.House, HouseController> houseControllerMap = new Dictionary<House.House, HouseController>();


        /// <summary>
        /// Fallback definitions, shared by every manager that falls back to them. Each element
        /// list's order is the index order used by GetElementDeal; the order of the houses does not
        /// matter, since lookup is by name.
        /// </summary>
        public static List<HouseProgression> houseProgressionDefinitions = new List<HouseProgression>
        {
            new HouseProgression(
                HouseName.House1,
                new HouseDeal(Model.Stone, 50, 1, 120),
                new List<HouseElementDeal>(
                    new HouseElementDeal[]
                    {
                        new HouseElementDeal(Model.Apple, 20, HouseElementName.House1_Garland, 20, 1, 2),
                        new HouseElementDeal(Model.Apple, 30, HouseElementName.House1_Cushion1, 20, 1, 2),
                        new HouseElementDeal(Model.Apple, 50, HouseElementName.House1_Cushion2, 20, 1, 2),
                        new HouseElementDeal(Model.Apple, 50, HouseElementName.House1_Cushion3, 20, 1, 2),
                        new HouseElementDeal(Model.Apple, 50, HouseElementName.House1_Cushion4, 20, 1, 2),
                        new HouseElementDeal(Model.Stone, 20, HouseElementName.House1_Periscope, 60, 1, 2),
                        new HouseElementDeal(Model.Apple, 70, HouseElementName.House1_CuddlyToy, 120, 10, 10),
                    }
                )
            ),

            new HouseProgression(
                HouseName.House2,
                new HouseDeal(Model.Stone, 100, 2, 500),
                new List<HouseElementDeal>(
                    new HouseElementDeal[]
                    {
                        new HouseElementDeal(Model.Stone, 20, HouseElementName.House2_Ladder, 20, 3, 5),
                        new HouseElementDeal(Model.Stone, 20, HouseElementName.House2_Garland, 40, 3, 5),
                        new HouseElementDeal(Model.Apple, 20, HouseElementName.House2_Flowers, 40, 3, 5),
                        new HouseElementDeal(Model.Fish, 2, HouseElementName.House2_Drums, 100, 3, 5),
                        new HouseElementDeal(Model.Stone, 40, HouseElementName.House2_Bed, 100, 3, 5),
                        new HouseElementDeal(Model.Coin, 2, HouseElementName.House2_Banjo, 500, 10, 10),
                    }
                )
            ),

            new HouseProgression(
                HouseName.House5,
                new HouseDeal(Model.Stone, 100, 3, 500),
                new List<HouseElementDeal>(
                    new HouseElementDeal[]
                    {
                        new HouseElementDeal(Model.FoodA, 3, HouseElementName.House5_Plant, 60, 6, 10),
                        new HouseElementDeal(Model.Fish, 1, HouseElementName.House5_Fountain, 60, 6, 10),
                        new HouseElementDeal(Model.Coin, 5, HouseElementName.House5_Stove, 120, 6, 10),
                        new HouseElementDeal(Model.FoodC, 2, HouseElementName.House5_Tea, 120, 6, 10),
                        new HouseElementDeal(Model.FoodB, 1, HouseElementName.House5_Hammock, 500, 6, 10),
                        new HouseElementDeal(Model.Coin, 10, HouseElementName.House5_Gramophone, 500, 20, 20),
                    }
                )
            ),

            new HouseProgression(
                HouseName.House3,
                new HouseDeal(Model.Stone, 100, 4, 500),
                new List<HouseElementDeal>(
                    new HouseElementDeal[]
                    {
                        new HouseElementDeal(Model.Apple, 150, HouseElementName.House3_Chest, 60, 10, 20),
                        new HouseElementDeal(Model.Coin, 1, HouseElementName.House3_PiggyBank1, 60, 10, 20),
                        new HouseElementDeal(Model.Coin, 2, HouseElementName.House3_PiggyBank2, 60, 10, 20),
                        new HouseElementDeal(Model.Coin, 2, HouseElementName.House3_PiggyBank3, 60, 10, 20),
                        new HouseElementDeal(Model.Coin, 3, HouseElementName.House3_PiggyBank4, 120, 10, 20),
                        new HouseElementDeal(Model.Coin, 3, HouseElementName.House3_PiggyBank5, 120, 10, 20),
                        new HouseElementDeal(Model.Coin, 5, HouseElementName.House3_PiggyBank6, 120, 19, 20),
                        new HouseElementDeal(Model.Gold, 1, HouseElementName.House3_Canvas2, 240, 10, 20),
                        new HouseElementDeal(Model.Coin, 15, HouseElementName.House3_Diamond, 240, 10, 20),
                        new HouseElementDeal(Model.Coin, 30, HouseElementName.House3_Throne, 500, 10, 20),
                        new HouseElementDeal(Model.Gold, 1, HouseElementName.House3_Canvas1, 500, 10, 20),
                        new HouseElementDeal(Model.Coin, 50, HouseElementName.House3_Crown, 500, 49, 50),
                    }
                )
            ),
        };

        [Serializable]
        public class HouseSave : PersistantData_Base
        {
            /// <summary>
            /// Not serialized, so every deserialized or newly created save starts uninitialized
            /// until Load runs.
            /// </summary>
            private bool initialized;
            [SerializeField] public string name;
            [SerializeField] public HouseControllerState state = HouseControllerState.Teasing;
            public HouseControllerState stateOld;
            [SerializeField] public int elementIndex;
            public int elementIndexOld = 0;
            [SerializeField] public long ticks;
            [SerializeField] public int candies;
            public int candiesOld = 0;

            /// <summary>
            /// Parameterless constructor for Json.NET deserialization; fields keep their
            /// initializers, so state starts as Teasing.
            /// </summary>
            [JsonConstructor]
            public HouseSave() { }

            /// <summary>
            /// Fresh save: Teasing state, index 0, zero ticks and zero candies.
            /// </summary>
            public HouseSave(string name)
            {
                this.name = name;
            }
            
            public HouseSave(string name, HouseControllerState state, int elementIndex, long ticks, int candies)
            {
                this.name = name;
                SetValues(state, elementIndex, ticks, candies);
            }


            public bool Initialized()
            {
                return initialized;
            }

            public void SetValues(HouseControllerState state, int elementIndex, long ticks, int candies)
            {
                this.state = state;
                this.elementIndex = elementIndex;
                this.ticks = ticks;
                this.candies = candies;
            }

            /// <summary>
            /// Pushes the saved state, element index and elapsed time into the controller and sets
            /// DontResetTimeSpan after restoring the span. Saved candies are generated once and
            /// then zeroed, so a repeat Load does not add them again; marking the save initialized
            /// lets UpdateSave start copying the live candy count back.
            /// </summary>
            public void Load(HouseController controller)
            {
                controller.State = state;
                controller.ElementDealIndex = elementIndex;
                controller.StateTimeSpan = TimeSpan.FromTicks(ticks);
                controller.DontResetTimeSpan = true;
                controller.GenerateCandies(candies);
                candies = 0;
                initialized = true;
            }
        }

        public Save save = new Save();

        /// <summary>
        /// Merges incoming saves by name. Existing entries get their values overwritten but keep
        /// their initialized flag, new names are appended, and local entries absent from the data
        /// stay. Every save with a registered controller is then loaded again, even if it is
        /// already initialized.
        /// </summary>
        public void LoadDataToSave(PersistantData_HouseManager _data)
        {
            foreach (HouseSave other in _data.houseSaves)
            {
                HouseSave h = this.save.GetHouseSave(other.name);
                if (h == null)
                {
                    h = new HouseSave(other.name,other.state, other.elementIndex, other.ticks, other.candies);
                    this.save.houseSaves.Add(h);
                }
                else
                {
                    h.SetValues(other.state, other.elementIndex, other.ticks, other.candies);
                }
            }
            LoadDataToHouseControllers();
        }

        /// <summary>
        /// Saves whose house is not registered yet stay unloaded; RegisterHouse loads them later.
        /// </summary>
        private void LoadDataToHouseControllers()
        {
            foreach (HouseSave house in save.houseSaves)
            {
                HouseController controller = this.GetHouseController(house.name);
                if (controller != null)
                {
                    house.Load(controller);
                }
            }
        }

        /// <summary>
        /// Finds or creates the house's save and loads it into the controller only the first time,
        /// so runtime progress is not overwritten if the same house registers again.
        /// </summary>
        private void ObtainHouseSaveForController(House.House house, HouseController controller)
        {
            HouseSave h = save.GetHouseSave(house.HouseName);
            if (h == null)
            {
                h = new HouseSave(house.HouseName);
                save.houseSaves.Add(h);
            }
            if (!h.Initialized())
            {
                h.Load(controller);
            }
        }

        public void Awake()
        {
            Inst = this;
        }

        /// <summary>
        /// An empty inspector list falls back to the static definitions.
        /// </summary>
        public void Start()
        {
            houseProgressions = houseProgressions.Count > 0
                ? houseProgressions
                : houseProgressionDefinitions;
        }

        /// <summary>
        /// Saves track controllers only after the game has started, but controllers are updated
        /// every frame regardless.
        /// </summary>
        public void Update()
        {
            if (ScTreasure.Inst.m_GameIsStarted)
            {
                UpdateSave();
            }

            controllers.ForEach(c => c.Update());
        }

        public void LateUpdate()
        {
            controllers.ForEach(c => c.LateUpdate());
        }

        /// <summary>
        /// RegisterHouse gave every mapped house a save, so the lookup finds one. Candies are
        /// copied only once Load has consumed the saved count; otherwise the pending count would be
        /// overwritten.
        /// </summary>
        private void UpdateSave()
        {
            foreach (KeyValuePair<House.House, HouseController> kv in houseControllerMap)
            {
                var house = kv.Key;
                var controller = kv.Value;
                var houseSave = save.GetHouseSave(house.HouseName);

                if (houseSave.Initialized())
                {
                    houseSave.candies = controller.candies.Count;
                }

                houseSave.state = controller.State;

                if (controller.ElementDealIndex != houseSave.elementIndex)
                {
                    houseSave.elementIndex = controller.ElementDealIndex;
                }
            }
        }
        
        /// <summary>
        /// Builds a controller from the progression matching the house enum, which is null if none
        /// matches, registers it, then restores or creates its save. Registering the same house
        /// twice adds a second controller to the list, while the map keeps only the newest.
        /// </summary>
        public void RegisterHouse(House.House house)
        {
            HouseController controller = new HouseController(house,
                GetHouseProgression(house.HouseNameEnum));
            controllers.Add(controller);
            houses.Add(house);
            houseControllerMap[house] = controller;

            ObtainHouseSaveForController(house, controller);
        }

        /// <summary>
        /// Advances each controller by the given span and stores its resulting elapsed time as
        /// ticks, so the save holds the time reached, not the increment.
        /// </summary>
        public void LogicUpdate(TimeSpan timeSpan)
        {
            foreach (var hc in controllers)
            {
                hc.UpdateTimeSpan(timeSpan);
                save.GetHouseSave(hc.House.HouseName).ticks = hc.StateTimeSpan.Ticks;
            }
        }

        public House.House GetHouse(string houseName)
        {
            return houses.Find(h => h.HouseName == houseName);
        }

        /// <summary>
        /// Linear search over registered controllers by house name; returns null when none matches.
        /// </summary>
        public HouseController GetHouseController(string houseName)
        {
            foreach (KeyValuePair<House.House, HouseController> kv in houseControllerMap)
            {
                if (kv.Value.House.HouseName == houseName)
                    return kv.Value;
            }

            return null;
        }

        /// <summary>
        /// Matches the enum's name against the houses' string names; Unity's null check returns
        /// null when no house matches.
        /// </summary>
        public HouseController GetHouseController(HouseName houseName)
        {
            House.House house = houses.Find(h => h.HouseName == houseName.ToString());
            if (!house) return null;
            return houseControllerMap[house];
        }

        /// <summary>
        /// Returns null when no progression has that name; RegisterHouse passes that null on to the
        /// controller.
        /// </summary>
        public HouseProgression GetHouseProgression(HouseName houseName)
        {
            return houseProgressions.Find(hp => hp.houseName == houseName);
        }
    }
}
