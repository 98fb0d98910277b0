/*
 * A single social hook that receives a code string.
 */
namespace LanvoRix
{
    public interface ISocialBindings
    {
        void SomethingCompletelyDifferent(string code);
    }
}
