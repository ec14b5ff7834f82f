namespace VALROVIA.Core.Framework
{
    /// <summary>
    /// Contract of a Unity object, met by <see cref="UnityEngine.Object"/> itself.
    /// </summary>
    public interface IUnityObject
    {
        string name { get; }
    }

    /// <summary>
    /// Contract of a scriptable object asset.
    /// </summary>
    public interface IScriptableObject : IUnityObject
    { }
}
