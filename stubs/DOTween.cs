// Stand-in for DOTween (DG.Tweening): the game only names the namespace.
namespace DG.Tweening
{
    public static class DOTween { }
}
