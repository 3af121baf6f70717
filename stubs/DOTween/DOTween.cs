// Stand-in for the DOTween tweening library: one empty type so that `using DG.Tweening;` resolves.
namespace DG.Tweening
{
    public static class DOTween
    {
    }
}
