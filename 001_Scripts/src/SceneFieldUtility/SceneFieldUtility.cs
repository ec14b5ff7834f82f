namespace SceneFieldUtility
{
}
