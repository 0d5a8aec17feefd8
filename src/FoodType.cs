/// <summary>
/// Food kinds; Cropplot accepts only Water, never SaltWater, for watering.
/// </summary>
public enum FoodType
{
	Food,
	Water,
	SaltWater
}
