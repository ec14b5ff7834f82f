/*
 * Owns the scene's GeneratorBase children and drives them as a group. Start collects them,
 * ManualStart and DecodeCSV sort them by m_Logic.m_Order, and LogicUpdate advances each one, fills
 * it to its maximum, then opens the next generator when none is waiting to be bought, built or
 * unboxed. DecodeCSV reads a text asset from Resources, turns each row into a GeneratorBase.Logic
 * and hands it to the generator whose m_KeyNameForLD matches the row key. ApparitionOneGenerator
 * takes the first Closed generator in list order, so the order values set from CSV row positions
 * decide the sequence in which generators unlock. The remaining public methods only query or
 * forward calls over the same list.
 */
using System;
using System.Collections.Generic;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.Persistence;
using TalreLin.SceneFieldUtility;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Models
{
    public class GeneratorManager : MonoBehaviour
    {
        /// <summary>
        /// Persisted container for per-generator saved data; no code in this class reads or writes
        /// the list.
        /// </summary>
        public class Logic : PersistantData_Base
        {
            public List<PersistantData_TsGeneratorBase> m_LDataGenerator = new List<PersistantData_TsGeneratorBase>();
        }

        /// <summary>
        /// Filled in Start and re-sorted by m_Logic.m_Order; every other method walks it in that
        /// order.
        /// </summary>
        public List<GeneratorBase> m_LGenerator = new List<GeneratorBase>();

        // Use this for initialization
        private void Start()
        {
            // The true argument includes inactive children, so generators that start hidden are
            // still managed.
            GeneratorBase[] AGens = transform.GetComponentsInChildren<GeneratorBase>(true);
            m_LGenerator.AddRange(AGens);
        }

        //-----------------------------------------------------------------------//
        // UPDATE
        //-----------------------------------------------------------------------//
        // Called at the beginning of the manager
        public virtual void ManualStart()
        {
            // Sorting depends on each generator's m_Order already being set, normally by
            // DecodeCSV; List.Sort is unstable, so generators with equal orders keep no fixed
            // relative position.
            m_LGenerator.Sort(CompareOrderOfGenerator);
        }

        //-----------------------------------------------------------------------//
        // Called after Logic for Gameplay and by the hand during the game
        public virtual void ManualUpdate()
        {
            for (int i = 0; i < m_LGenerator.Count; i++)
            {
                bool Found = false;
                GeneratorBase G = m_LGenerator[i];
                // Generators whose previous state is still None are skipped; only those that have
                // been through a state change get their visuals refreshed.
                if (G.m_Logic.m_StatePrec != GeneratorBase.State.None)
                {
                    for (int j = 0; j < m_LGenerator.Count; j++)
                    {
                        if (m_LGenerator[j] == G)
                        {
                            m_LGenerator[j].ShowStateVisual();
                            Found = true;

                            break;
                        }
                    }

                    if (!Found)
                    {
                        Debug.Log("Generator non trouvé dans la scene: " + G.m_Logic.m_Key);
                    }
                }
            }
        }

        //-----------------------------------------------------------------------//
        public virtual void LogicUpdate(TimeSpan _TS)
        {
            for (int i = 0; i < m_LGenerator.Count; i++)
            {
                m_LGenerator[i].LogicUpdate(_TS);
            }

            // Production top-up runs after every generator has advanced by _TS, so it sees the
            // updated state.
            GenerateToMax(false);

            // At most one generator opens per call, so several empty ticks in a row unlock
            // generators one at a time.
            if (TestGeneratorApparition())
            {
                ApparitionOneGenerator();
            }
        }
        
        //-----------------------------------------------------------------------//
        public virtual bool TestGeneratorApparition()
        {
            // True only when no generator is Buyable, Constructing or InBox: counts of 0, 0 and 0
            // give true, while a single Buyable generator gives false. Closed and Opened
            // generators are not counted.
            int NbBuyable = GetNbGeneratorInState(GeneratorBase.State.Buyable);
            int NbConstructing = GetNbGeneratorInState(GeneratorBase.State.Constructing);
            int NbInBox = GetNbGeneratorInState(GeneratorBase.State.InBox);
            int NbTotal = NbInBox + NbConstructing + NbBuyable;
            if (NbTotal == 0)
                return true;
            return false;
        }

        //-----------------------------------------------------------------------//
        public bool ApparitionOneGenerator()
        {
            // Scans in sorted order and unlocks only the first Closed generator; returns false
            // when none is left Closed.
            for (int i = 0; i < m_LGenerator.Count; i++)
            {
                if (m_LGenerator[i].m_Logic.m_State == GeneratorBase.State.Closed)
                {
                    // Both the previous and the new state are written before
                    // LaunchStateHasChanged, so the change is reported with Closed as previous and
                    // Buyable as current.
                    m_LGenerator[i].m_Logic.m_StatePrec = GeneratorBase.State.Closed;
                    m_LGenerator[i].m_Logic.m_State = GeneratorBase.State.Buyable;
                    m_LGenerator[i].LaunchStateHasChanged();
                    return true;
                }
            }

            return false;
        }

        //-----------------------------------------------------------------------//
        public void GenerateToMax(bool _DoImmediate)
        {
            for (int i = 0; i < m_LGenerator.Count; i++)
            {
                m_LGenerator[i].GenerateToMax(_DoImmediate);
            }
        }

        //-----------------------------------------------------------------------//
        public bool ThereIsAGeneratorToBuy()
        {
            // Returns on the first Buyable generator; an empty list gives false.
            for (int i = 0; i < m_LGenerator.Count; i++)
            {
                if (m_LGenerator[i].m_Logic.m_State == GeneratorBase.State.Buyable)
                {
                    return true;
                }
            }

            return false;
        }

        //-----------------------------------------------------------------------//
        public int CountProductionToCollect()
        {
            int Nb = 0;
            for (int i = 0; i < m_LGenerator.Count; i++)
            {
                // Generators in any other state add nothing, even if they hold items.
                if (m_LGenerator[i].m_Logic.m_State == GeneratorBase.State.Opened)
                {
                    Nb += m_LGenerator[i].CountItemToCollect();
                }
            }

            return Nb;
        }

        //-----------------------------------------------------------------------//
        public int GetNbGeneratorInState(GeneratorBase.State _State)
        {
            int Cpt = 0;
            for (int i = 0; i < m_LGenerator.Count; i++)
            {
                if (m_LGenerator[i].m_Logic.m_State == _State)
                {
                    Cpt++;
                }
            }

            return Cpt;
        }

        //-----------------------------------------------------------------------//
        public virtual void EnterStage()
        {
            for (int i = 0; i < m_LGenerator.Count; i++)
            {
                m_LGenerator[i].EnterStage();
            }
        }

        //-----------------------------------------------------------------------//
        public List<ItemBase> GetLItemToCollect()
        {
            // Unlike CountProductionToCollect, this gathers items from every generator whatever
            // its state, into a new list on each call.
            List<ItemBase> LItem = new List<ItemBase>();
            for (int i = 0; i < m_LGenerator.Count; i++)
            {
                LItem.AddRange(m_LGenerator[i].GetLItemToCollect());
            }

            return LItem;
        }

        //-----------------------------------------------------------------------//
        // CSV
        //-----------------------------------------------------------------------//
        public virtual void DecodeCSV(string fileName)
        {
            int TitleL = 0;
            // Loads a TextAsset by path from a Resources folder; if the asset is missing, Load
            // returns null and the .text access throws.
            string DataAsText = Resources.Load<TextAsset>(fileName).text;
            // Row 0 is treated as the title row and skipped.
            TitleL = 1;

            // Splitting on \r and \n separately turns each CRLF break into an empty entry. An
            // empty line splits into a single word, so the Words.Length > 1 test drops it,
            // together with any one-column line.
            string[] ALines = DataAsText.Split(new char[] {'\r', '\n'});
            for (int i = TitleL; i < ALines.Length; i++)
            {
                string[] Words = ALines[i].Split(new char[] {';', ','});
                if (Words.Length > 1)
                {
                    GeneratorBase.Logic Generator = new GeneratorBase.Logic();
                    DecodeSheetLine(ref Generator, Words);
                    // The order is the row's index in the split array: with CRLF endings the data
                    // rows get 2, 4, 6, and with LF endings 1, 2, 3. Only the relative order
                    // matters to the sort.
                    Generator.m_Order = i;
                    SetInfoToGoodGenerator(Generator);
                }
            }

            // Re-sorts once the new orders are applied, so unlocking follows CSV row order.
            m_LGenerator.Sort(CompareOrderOfGenerator);
        }

        //-----------------------------------------------------------------------//
        protected virtual void DecodeSheetLine(ref GeneratorBase.Logic _generator, string[] AWords)
        {
            // Columns are read in a fixed order: key, state name, max items, growing delay, cost,
            // then a Model name. For example, Gen1;Closed;5;10;100 followed by a model name gives
            // state Closed, max 5, delay 10 and cost 100. Fewer than six fields throws
            // IndexOutOfRangeException, and a non-numeric number field throws FormatException.
            int Idx = 0;
            _generator.m_Key = AWords[Idx++];
            // Every row starts with Closed as its previous state, whatever state the row itself
            // sets.
            _generator.m_StatePrec = GeneratorBase.State.Closed;
            // Enum.Parse is case-sensitive here and throws ArgumentException on a name that is not
            // a GeneratorBase.State.
            _generator.m_State = (GeneratorBase.State) Enum.Parse(typeof(GeneratorBase.State), AWords[Idx++]);
            _generator.m_MaxItem = int.Parse(AWords[Idx++]);
            _generator.m_AppleGrowingDelay = int.Parse(AWords[Idx++]);
            _generator.m_Cost = int.Parse(AWords[Idx++]);
            _generator.m_CostModelName = ModelUtility.GetModelFromName(AWords[Idx++]);
        }

        //-----------------------------------------------------------------------//
        protected virtual void SetInfoToGoodGenerator(GeneratorBase.Logic _Info)
        {
            bool Found = false;
            for (int i = 0; i < m_LGenerator.Count; i++)
            {
                // Only the first generator with a matching key receives the data; an unmatched key
                // is just logged.
                if (m_LGenerator[i].m_KeyNameForLD == _Info.m_Key)
                {
                    m_LGenerator[i].SetInfoToGenerator(_Info);
                    Found = true;
                    break;
                }
            }

            if (!Found)
            {
                Debug.Log("Generator non trouvé dans la scene: " + _Info.m_Key);
            }
        }

        //-----------------------------------------------------------------------------------------------------//
        private static int CompareOrderOfGenerator(GeneratorBase G1, GeneratorBase G2)
        {
            // The subtraction gives a negative, zero or positive result as Sort expects; orders 2
            // and 5 give -3, so the first generator is placed earlier.
            return G1.m_Logic.m_Order - G2.m_Logic.m_Order;
        }
    }
}
