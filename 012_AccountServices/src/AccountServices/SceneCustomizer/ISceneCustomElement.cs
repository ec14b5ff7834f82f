/*
 * Describes a prefab together with its anchor and sibling-ordering data, whose mode is First, Last
 * or Index.
 */
using UnityEngine;

namespace TalreLin.AccountServices.SceneCustomizer
{
    public enum SiblingIndexMode
    {
        First,
        Last,
        Index
    }

    public interface ISceneCustomElement
    {
        GameObject Prefab { get; }
        TextAnchor Anchor { get; }
        int SiblingIndex { get; }
        SiblingIndexMode SiblingMode { get; }
    }
}
