// Stand-in for Unity's UI module (namespace UnityEngine.UI): MainGameManager imports the namespace and
// uses none of its types, so it holds nothing the game calls.
namespace UnityEngine.UI
{
	internal static class Module { }
}
