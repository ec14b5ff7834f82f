namespace TalreLin.Zenject.SceneContextHierarchy
{
    /// <summary>
    /// Where a loaded scene's context joins the hierarchy: a root (under the ProjectContext),
    /// a child of the loading context, or a sibling of it (a child of its parent).
    /// </summary>
    public enum LoadSceneRelationship
    {
        None,
        Child,
        Sibling
    }
}
