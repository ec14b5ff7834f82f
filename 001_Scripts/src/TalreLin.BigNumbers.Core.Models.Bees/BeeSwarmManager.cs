/*
 * Schedules bee swarms. Each registered swarm gets a cooldown spawner, a stage and a cached state,
 * kept in three dictionaries keyed by the swarm. When logic is enabled, LogicUpdate advances every
 * swarm and spawner. For each swarm it restarts the spawner with a random cooldown when the swarm
 * has just become Empty. It launches an Empty swarm once that swarm's spawner is Ready and its
 * stage equals the one set by OnEnterStage. A new spawner starts Ready, so a newly registered
 * Empty swarm flies on the first tick its stage is current.
 */
using System;
using System.Collections.Generic;
using TalreLin.BigNumbers.Core.Bank;
using TalreLin.BigNumbers.Core.Progression;
using TalreLin.BigNumbers.Utilities;
using TalreLin.Commands;
using UnityEngine;
using Zenject;

namespace TalreLin.BigNumbers.Core.Models.Bees
{
    public class BeeSwarmManager : MonoBehaviour
    {
        
        public bool logicEnabled = true;
        [SerializeField]
        List<BeeSwarmSpawner> spawners = new List<BeeSwarmSpawner>();
        [SerializeField]
        List<BeeSwarm> swarms = new List<BeeSwarm>();
        /// <summary>
        /// Every swarm in swarms must also be a key here and in the two maps below, because
        /// LogicUpdate indexes them directly.
        /// </summary>
        Dictionary<BeeSwarm, BeeSwarmSpawner> beeSwarmSpawnerMap = new Dictionary<BeeSwarm, BeeSwarmSpawner>();
        Dictionary<BeeSwarm, BeeSwarm.State> beeSwarmStateMap = new Dictionary<BeeSwarm, BeeSwarm.State>();
        Dictionary<BeeSwarm, ScTreasure.StageChoice> beeSwarmStageMap = new Dictionary<BeeSwarm, ScTreasure.StageChoice>();
        ScTreasure.StageChoice currentStage;

        /// <summary>
        /// The int overload of Random.Range excludes its maximum. Cooldowns are therefore 30 to 299
        /// s, flights 10 to 29 s, swarms 3 to 14 bees, and escapes always 4 s.
        /// </summary>
        public int minCoolDownDuration = 30;
        public int maxCoolDownDuration = 300;
        public int minFlyDuration = 10;
        public int maxFlyDuration = 30;
        public int minNbBees = 3;
        public int maxNbBees = 15;
        public int minEscapeDuration = 4;
        public int maxEscapeDuration = 5;

        public void LogicUpdate(TimeSpan time)
        {
            if(logicEnabled)
            {
                swarms.ForEach(s => s.LogicUpdate(time));
                spawners.ForEach(sp => sp.LogicUpdate(time));

                foreach (var swarm in swarms) 
                {
                    var spawner = beeSwarmSpawnerMap[swarm];
                    var swarmState = swarm.GetState();
                    var swarmStateCache = GetSwarmStateCache(swarm);
                    if (swarmState != swarmStateCache)
                    {
                        // On the transition into Empty, Reset pauses the spawner and Play starts a
                        // fresh cooldown. This takes it out of Ready, so the swarm is not
                        // relaunched at once.
                        if (swarmState == BeeSwarm.State.Empty)
                        {
                            spawner.Reset();
                            spawner.Play(UnityEngine.Random.Range(minCoolDownDuration, maxCoolDownDuration));
                        }
                        beeSwarmStateMap[swarm] = swarm.GetState();
                    }

                    switch (swarmState)
                    {
                        case BeeSwarm.State.Empty:
                            var spawnerReady = spawner.Ready;
                            var sameStage = GetSwarmStage(swarm) == currentStage;
                            if (spawnerReady && sameStage)
                            {
                                // Fly sets the swarm to Flying immediately, so this branch fires
                                // once per launch. The spawner stays Ready until the swarm returns
                                // to Empty.
                                swarm.Fly(Mathf.FloorToInt(UnityEngine.Random.Range(minFlyDuration, maxFlyDuration)),UnityEngine.Random.Range(minNbBees, maxNbBees), UnityEngine.Random.Range(minEscapeDuration, maxEscapeDuration));
                            }
                            break;
                        case BeeSwarm.State.Flying:
                            break;
                        case BeeSwarm.State.Escaping:
                            break;
                    }
                }
            }
        }

        public void RegisterSwarm(BeeSwarm swarm, ScTreasure.StageChoice stage)
        {
            // A repeat registration is ignored and does not change the stage recorded first.
            if (!beeSwarmSpawnerMap.ContainsKey(swarm))
            {
                swarms.Add(swarm);
                beeSwarmSpawnerMap[swarm] = new BeeSwarmSpawner();
                beeSwarmStageMap[swarm] = stage;
                beeSwarmStateMap[swarm] = swarm.GetState();
                spawners.Add(beeSwarmSpawnerMap[swarm]);
            }
        }

        public void UnregisterSwarm(BeeSwarm swarm)
        {
            if (beeSwarmSpawnerMap.ContainsKey(swarm))
            {
                swarms.Remove(swarm);
                spawners.Remove(beeSwarmSpawnerMap[swarm]);
                beeSwarmSpawnerMap.Remove(swarm);
                beeSwarmStageMap.Remove(swarm);
                beeSwarmStateMap.Remove(swarm);
            }
        }

        public void OnEnterStage(ScTreasure.StageChoice stageChoice)
        {
            currentStage = stageChoice;
        }

        ScTreasure.StageChoice GetSwarmStage(BeeSwarm swarm)
        {
            return beeSwarmStageMap[swarm];
        }

        BeeSwarm.State GetSwarmStateCache(BeeSwarm swarm)
        {
            return beeSwarmStateMap[swarm];
        }

        BeeSwarmSpawner GetSpawner(BeeSwarm swarm)
        {
            return beeSwarmSpawnerMap[swarm];
        }
    }


    [System.Serializable]
    public class BeeSwarmSpawner
    {
		public enum State
		{
            Playing,
            Paused,
            Ready
		}

        [Range(0.0f, 1.0f)]
        [SerializeField]
        float progress;
        /// <summary>
        /// The default of 20 s applies only until Play is given a duration.
        /// </summary>
        public float coolDownDuration = 20;
        public TimeSpan coolDownElapsed = new TimeSpan(0);
        public State state = State.Ready;

        public bool Playing => state == State.Playing;
        public bool Paused => state == State.Paused;
        public bool Ready => state == State.Ready;

        public void Play(float coolDownDuration)
        {
            this.coolDownDuration = coolDownDuration;
            Play();
        }

        void Play()
        {
            state = State.Playing;
        }

        public void Pause()
        {
            state = State.Paused;
        }

        public void Reset()
        {
            coolDownElapsed = new TimeSpan(0);
            state = State.Paused;
        }

        public void LogicUpdate( TimeSpan time )
        {
            switch( state)
            {
                case State.Playing:
                    // Example: with a 30 s cooldown and 1 s ticks, elapsed reaches 30 on the 30th
                    // tick, and the 31st tick resets it and sets Ready. That last tick does not
                    // update progress. Paused and Ready ignore ticks.
                    if ( coolDownElapsed.TotalSeconds < coolDownDuration)
                    {
                        coolDownElapsed += time;
                        progress = (float)(coolDownElapsed.TotalSeconds / coolDownDuration);
                    }
                    else
                    {
                        coolDownElapsed = new TimeSpan(0);
                        state = State.Ready;
                    }
                    break;
            }
        }
    }
}
