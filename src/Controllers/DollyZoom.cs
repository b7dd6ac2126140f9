/*
 * Slides the camera along its local z axis to zoom toward a focus object. While a workspace is
 * open, scroll input moves a target approach clamped to [0, MaxApproach], and the camera eases
 * toward it but stops MinDistance short of a plane through the focus. Outside a workspace the
 * approach eases back to zero. Listeners added in Awake turn focus requests and min/max
 * field-of-view limits into approach distances through DistFromFoV.
 */
using UnityEngine;

namespace Controllers{
	public class DollyZoom : MonoBehaviour
	{
		public static DollyZoom INSTANCE;

		[SerializeField] float ZoomScrollSpeed = -10;
		[SerializeField] float ZoomReactionSpeed = 1;
		[SerializeField] float MaxApproach = 1;
		[SerializeField] float MinDistance = 0.1f;
		[SerializeField] float TargetApproach =1;
		[SerializeField]
		private PlayerFocus mFocus;
		[SerializeField] float SetApproach;
		float FocusZoomSpeed = 1;
		[SerializeField] float FoVToZoomRatio = .02f;
		[SerializeField] float OriginalMaxApproach = 1;
		[SerializeField] float OriginalMinDistance = 0.1f;

		[SerializeField] bool DEBUG;
		[SerializeField] float DEV_D;

		void Awake()
		{
			if(mFocus==null)
			{
				Debug.LogError($"{this} doesn't have dependencies!");
			}

			if(INSTANCE == null)
				INSTANCE = this;
			else
			{
				Debug.LogError($"Duplicate {this}!");
			}

			ManageEvents.CameraFocusEvent.AddListener(OnFocusRequest);
			ManageEvents.SetMinFov.AddListener(OnSetMinFov);
			ManageEvents.SetMaxFov.AddListener(OnSetMaxFov);

			SetApproach = 0;
		}

		void Update()
		{	
			if(Player.CURRENT_WORKSPACE)
			{
				if(!InGameCameraZoomBlock.IS_ZOOM_BLOCKED)
				{
					//User input
					var zoomVal = InputAxis.GET(RedefinableID.Range).Value * ZoomScrollSpeed * Time.deltaTime * Settings.ZOOM_SPEED;

					TargetApproach -= zoomVal;
					// When scrolling toward a larger approach, a target left below SetApproach is
					// raised to it, and the reverse when scrolling toward a smaller one, so
					// scrolling always continues from the applied value.
					if(TargetApproach < SetApproach && zoomVal < 0)
						TargetApproach = SetApproach;
					else if(TargetApproach > SetApproach && zoomVal > 0)
						TargetApproach = SetApproach;

					TargetApproach = Mathf.Clamp(TargetApproach, 0, MaxApproach);
					SetApproach = TargetApproach;
				}
				//Move fov

				var p = new Plane(transform.forward, mFocus.transform.position);
				float d;

				// d is the distance along the view ray from the parent to the focus plane; for
				// example, d 1.5 with MinDistance 0.1 limits the approach to 1.4.
				if(p.Raycast(new Ray(transform.parent.position, transform.forward), out d))
				{

					DEV_D = d;
					float MaxD = d - MinDistance;

					float m = Mathf.Clamp(SetApproach, 0, MaxD);

					if(TargetApproach > MaxD) TargetApproach = MaxD;

					transform.localPosition = Vector3.MoveTowards(transform.localPosition, new Vector3(0,0,m), Time.deltaTime * ZoomReactionSpeed * Settings.FOCUS_ZOOM_SPEED);
				}

				if(InputAxis.GET(RedefinableID.Cancel).Down)
				{
				}
			}
			else
			{
				TargetApproach = 0;
				// Both values return to zero at the focus zoom speed.
				SetApproach = Mathf.MoveTowards(SetApproach, TargetApproach, ZoomReactionSpeed * Time.deltaTime * Settings.FOCUS_ZOOM_SPEED);
				transform.localPosition = Vector3.MoveTowards(transform.localPosition, new Vector3(0,0,SetApproach), Time.deltaTime * ZoomReactionSpeed * Settings.FOCUS_ZOOM_SPEED);
			}
		}

		float DistFromFoV(float fov)
		{
			// 0 gives MaxApproach; with ratio 0.02, a FoV of 25 gives half of it, and 50 or more
			// gives 0.
			return Mathf.Lerp(MaxApproach, 0, Mathf.Clamp01(FoVToZoomRatio * fov));
		}

		void OnFocusRequest(Transform tr, float zoom, float time)
		{
			// Only a positive zoom changes the target; tr and time are only logged.
			if(zoom > 0f)
			{
				TargetApproach = DistFromFoV(zoom);
				if(DEBUG)Debug.Log($"<color=#6e4a35>Dolly request focus on: {tr}, zoom: {zoom} => {TargetApproach}, time: {time}</color>");
			}
			else
			{
				if(DEBUG)Debug.Log($"<color=#6e4a35>Dolly request focus on: {tr}, zoom: {zoom}, time: {time}</color>");
			}
		}

		void Unzoom(float f){
			f = DistFromFoV(f);
			if(DEBUG)Debug.Log($"<color=#6e4a35>Dolly: Unzoom requested to: {f}</color>");
			if(TargetApproach < f)
				TargetApproach = f;
		}

		void ZoomIn(float f){
			f = DistFromFoV(f);
			if(DEBUG)Debug.Log($"<color=#6e4a35>Dolly: Zoom in requested to: {f}</color>");
			if(TargetApproach > f)
				TargetApproach = f;
		}

		void SetZoom(float f){
			if(DEBUG)Debug.Log($"<color=#6e4a35>Dolly: Zoom requested to: {f}</color>");
			TargetApproach = DistFromFoV(f);
		}

		void OnSetMinFov(float min){
			if(DEBUG)Debug.Log($"<color=#6e4a35>Dolly: Set min zoom: {min}</color>");
			// Values under 5 restore the stored original limit instead of converting the FoV.
			if(min < 5)
			{
				MinDistance = OriginalMinDistance;
			}
			else
				MinDistance = DistFromFoV(min);
		}
		void OnSetMaxFov(float max){
			if(DEBUG)Debug.Log($"<color=#6e4a35>Dolly: Set max zoom: {max}</color>");
			if(max < 5)
			{
				MaxApproach = OriginalMaxApproach;
			}
			else
				MaxApproach = DistFromFoV(max);
		}
	}
}
