/*
 * Stores one consumable amount tagged by an ID. The Value setter clamps negatives to zero and then
 * notifies listeners, and the type converts implicitly to its float value.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Controllers
{
	[System.Serializable]
	public class Consumable
	{
		public Consumable(){}
		public Consumable(ConsumeID id, float v)
		{
			ID = id;
			val = v;
		}
		public ConsumeID ID;
		public int ProgressionLevel;
		[SerializeField] float val;
		public float Value
		{
			get {return val;}
			set 
			{
				val = value;
				// The clamp runs before the event, so listeners never receive a negative amount.
				if(val < 0)
					val = 0;
				ValueChangedEvent.Invoke(val);
			}
		}

		public  UnityEvent<float> ValueChangedEvent = new UnityEvent<float>();

		public enum ConsumeID
		{
			NONE = 0, 
			CNCSteel = 10,
			CNCAluminimum = 11,

			WoodMatching = 20,
			WoodPremiumWalnut = 21,

			BluingGas = 100,
			SandblastingMedium = 101
		}

		public static implicit operator float(Consumable c)
		{
			return c.Value;
		}
	}
}
