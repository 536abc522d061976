// Stand-in for DOTween's plugin options (DG.Tweening.Plugins.Options): the option types in the tweens' type names.
namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions
    {
    }

    public struct VectorOptions
    {
    }

    public struct ColorOptions
    {
    }

    public struct QuaternionOptions
    {
    }
}
