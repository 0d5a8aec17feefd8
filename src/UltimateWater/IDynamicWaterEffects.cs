/*
 * Contract for water effects that can be switched on and off.
 */
namespace UltimateWater
{
	public interface IDynamicWaterEffects
	{
		void Enable();
		void Disable();
	}
}
