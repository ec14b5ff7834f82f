// Stand-in for the Unium plug-in: its component, which the project only names as a prefab field; no automation server runs.
using UnityEngine;

public class UniumComponent : MonoBehaviour { }
