/*
 * Forces repeated immediate layout rebuilds of every RectTransform below this object, deepest
 * first, on the LateUpdate after a request. ForceUpdateOnNextLateUpdate stores a callback and sets
 * a flag. LateUpdate clears the flag, runs the rebuilds and then invokes the callback. Descendants
 * are gathered one generation at a time, so walking the list backwards rebuilds children before
 * their parents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ForceUpdateRectTransforms : MonoBehaviour
{
    [SerializeField]
    private bool waitingForLateUpdate = false;

    [SerializeField]
    private int iterations = 3;
    private System.Action onComplete;

    /// <summary>
    /// A second call before the next LateUpdate replaces the stored callback, so only the last one
    /// runs.
    /// </summary>
    public void ForceUpdateOnNextLateUpdate(System.Action onComplete = null)
    {
        this.onComplete = onComplete;
        waitingForLateUpdate = true;
    }

    void LateUpdate()
    {
        if (!waitingForLateUpdate)
            return;

        // The flag is cleared before the work, so each request runs once, and a callback may
        // re-arm it for the following frame.
        waitingForLateUpdate = false;
        ForceUpdate();
        onComplete?.Invoke();
    }

    void ForceUpdate()
    {
        for (int i = 0; i < iterations; i++)
        {
            // The descendant list is gathered again on every outer pass.
            List<RectTransform> descendents = GetAllDescendentsOrderedByNumberOfAncestors((RectTransform)this.transform);

            // Each descendant is rebuilt iterations squared times, for example 9 times with the
            // default of 3.
            for (int descentIndex = descendents.Count - 1; descentIndex >= 0; descentIndex--)
            {
                for (int j = 0; j < iterations; j++)
                    LayoutRebuilder.ForceRebuildLayoutImmediate(descendents[descentIndex]);
            }
        }
    }

    /// <summary>
    /// Works breadth-first: it starts with the direct children and keeps appending the next
    /// generation while any current member has children. It excludes the parent itself and returns
    /// an empty list when there are no children.
    /// </summary>
    List<RectTransform> GetAllDescendentsOrderedByNumberOfAncestors(RectTransform parent)
    {
        List<RectTransform> descendents = new List<RectTransform>();

        List<RectTransform> currentGeneration = GetChildren(parent);

        descendents = descendents.Concat(currentGeneration).ToList();
        do
        {
            if (HasChildren(currentGeneration))
            {
                List<RectTransform> children = new List<RectTransform>();

                foreach (RectTransform currentGenerationGeneration in currentGeneration)
                    children = children.Concat(GetChildren(currentGenerationGeneration)).ToList();

                descendents = descendents.Concat(children).ToList();
                
                currentGeneration = children;
            }
        }
        while (HasChildren(currentGeneration));

        return descendents;
    }
    private bool HasChildren(List<RectTransform> generation) => generation.Any(x => x.childCount > 0);

    private List<RectTransform> GetChildren(RectTransform parent)
    {
        List<RectTransform> children = new List<RectTransform>();

        for (int i = 0; i < parent.childCount; i++)
        {
            // Every child must be a RectTransform, or this cast throws.
            RectTransform child = (RectTransform)parent.GetChild(i);
            children.Add(child);
        }

        return children;
    }
}
