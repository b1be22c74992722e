// Stand-in for DOTween's DG.Tweening.Core namespace (a tweening library's internals). The game's files import the
// namespace and call nothing from it: this type only makes the namespace exist.
namespace DG.Tweening.Core
{
	internal static class DOTweenCoreNamespace
	{
	}
}
