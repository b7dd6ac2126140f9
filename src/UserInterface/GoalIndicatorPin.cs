/*
 * Keeps a screen-space pin over a world target seen through Player.PLAYER_CAMERA. SetPinTarget
 * chooses the target and icon from the goal or point-of-interest interface. Update then moves the
 * pin at the end of every frame, clamped to screen bounds computed in OnEnable. If the target is
 * behind the camera, the pin is pushed to an edge and an arrow shows on that side. The pin is
 * hidden when the camera comes within minDistance of the target.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
	public class GoalIndicatorPin : MonoBehaviour
	{
		[SerializeField] private RectTransform pinRect;
		[SerializeField] private GameObject pin;
		[SerializeField] private GameObject defaultPin;
		[SerializeField] private Image pinBG;
		[SerializeField] private Image pinIcon;
		[SerializeField] private Image pinRing;
		[SerializeField] private Image leftArrow;
		[SerializeField] private Image rightArrow;
		[SerializeField] private CanvasGroup visibility;
		[SerializeField] private float minDistance = 2;
		[SerializeField] private bool DEBUG;

		private MonoBehaviour targetMono;
		private Transform target;
		private float minX, maxX, minY, maxY;
		private bool isPinDefault;
		private Vector3 lastPinPos, lastCamPos;

		/// <summary>
		/// Bounds are taken from the screen size each time the object is enabled. Example: pinBG 80
		/// wide, arrow 20 wide, screen 1920 gives minX 50 and maxX 1870.
		/// </summary>
		private void OnEnable()
		{
			minX = (pinBG.rectTransform.sizeDelta.x + leftArrow.rectTransform.sizeDelta.x) / 2;
			maxX = Screen.width - minX;
			minY = pinRect.sizeDelta.y / 4;
			maxY = Screen.height - minY;
			visibility.alpha = 0;
		}

		private void Update()
		{
			if (target != null)
			{
				// Starts one coroutine per frame so that the position is set after that frame's
				// rendering.
				StartCoroutine(WaitUntilEndOfFrameAndSetPosition());
			}
		}

		private IEnumerator WaitUntilEndOfFrameAndSetPosition()
		{
			yield return new WaitForEndOfFrame();
			SetPinPositionOnTarget();
		}

		private void SetPinPositionOnTarget()
		{
			var visible = Vector3.Distance(target.position, Player.PLAYER_CAMERA.transform.position) > minDistance;

			if (visible)
			{
				var pos = Player.PLAYER_CAMERA.WorldToScreenPoint(target.position);
				if (DEBUG)
				{
					Debug.Log($"Set pin pos for: {target}. Pos: {pos}, Cam: {Player.PLAYER_CAMERA.transform.position}, {Player.PLAYER_CAMERA}.");
				}

				// A negative z means the target is behind the camera. With minX 50 on a 1920-wide
				// screen, an x of 400 becomes 1520 and an x of 20 becomes 1870. y snaps to the
				// bottom bound unless it was below minY.
				if (pos.z < 0)
				{
					pos.x = pos.x < minX ? maxX : pos.x > maxX ? minX : Screen.width - pos.x;
					pos.y = pos.y < minY ? maxY : minY;
				}

				pos.x = Mathf.Clamp(pos.x, minX, maxX);
				pos.y = Mathf.Clamp(pos.y, minY, maxY);
				pos.z = 0;
				transform.position = pos;
				// An arrow shows only when the clamp leaves x exactly at its edge value.
				leftArrow.enabled = (pos.x == minX);
				rightArrow.enabled = (pos.x == maxX);
			}

			pin.SetActive(visible);
		}

		public void EnablePin(bool enable)
		{
			gameObject.SetActive(enable);
			if (enable)
			{
				visibility.alpha = 1;
			}
		}

		/// <summary>
		/// Returns true and shows the pin only when the clickable is a MonoBehaviour and provides a
		/// target transform. IGoalSprite is checked before IPointOfInterest. In every other case
		/// the object is deactivated.
		/// </summary>
		public bool SetPinTarget(IClickable clickableTarget)
		{
			if (DEBUG)
			{
				Debug.Log($"Set pin for: {clickableTarget}.");
			}
			
			target = null;
			targetMono = clickableTarget as MonoBehaviour;

			if (targetMono)
			{
				Sprite pinSprite = null;

				var goal = clickableTarget as IGoalSprite;
				var poi = clickableTarget as IPointOfInterest;
				pinIcon.enabled = true;

				if (goal != null)
				{
					pinSprite = goal.GetGoalSprite();
					target = goal.GetGoalTransformOverride();
				}
				else if (poi != null)
				{
					pinSprite = poi.GetPointSprite();
					target = poi.GetPointTransformOverride();
				}
				else
				{
					pinIcon.enabled = false;
				}

				if (target != null)
				{
					pinIcon.sprite = pinSprite;
					
					gameObject.SetActive(true);
					visibility.alpha = 1;
					return true;
				}
			}

			gameObject.SetActive(false);
			return false;
		}

		/// <summary>
		/// targetMono keeps its value even when SetPinTarget returns false. If no MonoBehaviour
		/// target is stored, a null or non-MonoBehaviour clickable also matches, because both sides
		/// are null.
		/// </summary>
		public bool IsPin(IClickable clickable)
		{
			if (targetMono == clickable as MonoBehaviour)
			{
				return true;
			}

			return false;
		}

		private void OnDisable()
		{
			visibility.alpha = 0;
		}
	}
}
