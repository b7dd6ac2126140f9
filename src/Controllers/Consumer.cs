/*
 * Mirrors the player's consumable for this ID: Value reads and writes it, and each change raises
 * the ready event when above zero and the depleted event otherwise.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Controllers{
	public class Consumer : MonoBehaviour
	{
		public Consumable.ConsumeID ID;

		public float Value
		{
			get { return Player.INSTANCE.GetConsumable(ID); }
			set { Player.INSTANCE.GetConsumable(ID).Value = value; }
		}

		public bool IsReady{get{return Value > 0;}}

		public UnityEvent SetToReadyEvent;
		public UnityEvent SetToDepletedEvent;

		Consumable mConsumable;
		void Awake(){
			mConsumable = Player.INSTANCE.GetConsumable(ID);
			mConsumable.ValueChangedEvent.AddListener(OnValueChanged);
			// Applies the initial state at once, since no change event has fired yet.
			OnValueChanged(mConsumable.Value);
		}

		void OnDestroy(){
			mConsumable.ValueChangedEvent.RemoveListener(OnValueChanged);
		}

		void OnValueChanged(float v){
			if(v > 0)
			{
				SetToReadyEvent.Invoke();
			}
			else
			{
				SetToDepletedEvent.Invoke();
			}
		}

		/// <summary>
		/// Consuming more than remains ends at 0 because of the Consumable clamp.
		/// </summary>
		public void Consume(float amt){
			Value -= amt;
		}

		public void Charge(float amt){
			Value += amt;
		}

		public void Set(float amt){
			Value = amt;
		}
	}
}
