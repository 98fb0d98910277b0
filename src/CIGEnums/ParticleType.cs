/*
 * Particle effects that can be spawned; only the cash fountain exists.
 */
namespace CIGEnums
{
    public enum ParticleType
    {
        CashFountain
    }
}
