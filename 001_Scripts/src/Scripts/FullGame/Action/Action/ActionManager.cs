/*
 * Owns the list of running top-level actions and ticks them from the host's Update, FixedUpdate
 * and OnGUI calls. Adding an action links it back to this manager and starts it at once, and each
 * tick drops the actions whose update returns false. Removals are collected in actionsToRemove and
 * applied after the pass over the list, so indices stay valid while actions run. Lookup helpers
 * search the running list by type, optionally descending into the children of ActionSerie and
 * ActionParallel.
 */
using System;
using System.Collections.Generic;
using TalreLin.BigNumbers.Maths;
using UnityEngine;

namespace TalreLin.BigNumbers.Actions
{
    public class ActionManager
    {
        private List<ActionBase> actions;
        private readonly List<ActionBase> actionsToRemove = new List<ActionBase>();

        public ActionManager()
        {
            actions = new List<ActionBase>();
            actionsToRemove = new List<ActionBase>();
        }

        public void Start()
        {
            // Existing actions are ended through Clear before the list is replaced, rather than
            // dropped silently.
            if (actions != null)
                Clear();
            actions = new List<ActionBase>();
        }

        public int GetNbAction()
        {
            return actions.Count;
        }

        public void Add(ActionBase _Action)
        {
            // The root link is set before StartAction so the action can reach its manager while it
            // starts.
            _Action.m_Root = this;
            actions.Add(_Action);
            _Action.StartAction();
        }

        public void PutOnTop(ActionBase _action)
        {
            // Moving an action to the end makes it update and draw last. Actions that are not in
            // the list are ignored.
            if (actions.Contains(_action))
            {
                actions.Remove(_action);
                actions.Add(_action);
            }
        }

        public void Remove(ActionBase _Action)
        {
            // Removal is only queued. The action is still ticked in the next Update or FixedUpdate
            // pass and is taken out after that pass.
            actionsToRemove.Add(_Action);
            _Action = null;
        }

        public void Update()
        {
            if (actions == null)
                Start();

            // Count is read on every iteration, so an action added during this pass is also ticked
            // within it.
            for (int l_iAction = 0; l_iAction < actions.Count; ++l_iAction)
            {
                if (!actions[l_iAction].Update())
                    actionsToRemove.Add(actions[l_iAction]);
            }

            // Removing an entry that is not in the list, or one that was queued twice, just makes
            // List.Remove return false.
            for (int l_iActionRemove = 0; l_iActionRemove < actionsToRemove.Count; ++l_iActionRemove)
                actions.Remove(actionsToRemove[l_iActionRemove]);
            actionsToRemove.Clear();
        }

        public void FixedUpdate()
        {
            if (actions == null)
                Start();

            for (int l_iAction = 0; l_iAction < actions.Count; ++l_iAction)
            {
                if (!actions[l_iAction].FixedUpdate())
                    actionsToRemove.Add(actions[l_iAction]);
            }

            for (int l_iActionRemove = 0; l_iActionRemove < actionsToRemove.Count; ++l_iActionRemove)
                actions.Remove(actionsToRemove[l_iActionRemove]);
            actionsToRemove.Clear();
        }

        public void OnGUI()
        {
            // Drawn in list order, so an action moved by PutOnTop draws over the others.
            if (actions != null)
                for (int l_iAction = 0; l_iAction < actions.Count; ++l_iAction)
                    actions[l_iAction].OnGUI();
        }

        public void RemoveAll()
        {
            if (actions == null)
                return;
            // Unlike Clear, this drops the actions without calling their EndAction.
            actions.Clear();
            actions = new List<ActionBase>();
        }

        public void Clear()
        {
            if (actions == null)
                return;

            for (int l_iAction = 0; l_iAction < actions.Count; ++l_iAction)
            {
                // Each action gets EndAction so it can snap to its final state before the list is
                // discarded.
                actions[l_iAction].EndAction();
                actions[l_iAction] = null;
            }
            actions.Clear();
            actions = new List<ActionBase>();
        }

        /// <summary>
        /// Uses an is-test, so subclasses and interface types match. After that test, the cast in
        /// Encode cannot throw.
        /// </summary>
        public List<T> GetLActFromType<T>()
        {
            List<T> l_returnActions = new List<T>();
            for (int l_iAction = 0; l_iAction < actions.Count; ++l_iAction)
                if (actions[l_iAction] is T)
                    l_returnActions.Add(Encode<T>(actions[l_iAction]));

            return l_returnActions;
        }

        private T Encode<T>(object _obj)
        {
            if (_obj is T)
                return (T) _obj;
            throw new Exception("Obj is not : " + typeof (T));
        }

        public List<ActionBase> GetActionsOfType(Type _t)
        {
            List<ActionBase> l_LActDeploy = new List<ActionBase>();

            for (int l_iAction = 0; l_iAction < actions.Count; ++l_iAction)
            {
                // Matches the exact runtime type only: subclasses of _t are not returned.
                if (actions[l_iAction].GetType() == _t)
                    l_LActDeploy.Add(actions[l_iAction]);
            }
            return l_LActDeploy;
        }

        public List<ActionBase> GetActionsOfTypeRecursive(Type _t)
        {
            List<ActionBase> l_LActDeploy = new List<ActionBase>();

            for (int l_iAction = 0; l_iAction < actions.Count; ++l_iAction)
            {
                if (actions[l_iAction].GetType() == _t)
                    l_LActDeploy.Add(actions[l_iAction]);

                // A matching container is both collected and searched, so nested matches come
                // after their parent in the result.
                if (actions[l_iAction] is ActionSerie)
                    (actions[l_iAction] as ActionSerie).GetActionOfType(_t, ref l_LActDeploy);
                else if (actions[l_iAction] is ActionParallel)
                    (actions[l_iAction] as ActionParallel).GetActionOfType(_t, ref l_LActDeploy);
            }
            return l_LActDeploy;
        }


        public void ToTheEnd()
        {
            // The paired decrement and increment leave the index at 0. Each pass aborts and
            // removes the first action until the list is empty.
            for (int l_iAction = 0; l_iAction < actions.Count; l_iAction--, l_iAction++)
            {
                ActionBase l_act = actions[l_iAction];
                actions[l_iAction].Abort();
                actions.Remove(l_act);
            }
        }
    }
}
