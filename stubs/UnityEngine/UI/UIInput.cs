// Hooks for the start program and the tests (no Unity counterpart; stands in for the user's mouse and keyboard on
// the UI): they send the events that Unity's input module sends for a click, a pick in a dropdown and typing.
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class UIInput
    {
        private static GameObject hovered;

        /// <summary>The element's centre on the screen (screen-space canvases are laid out in screen pixels).</summary>
        private static Vector2 ScreenPoint(GameObject target)
        {
            if (!(target.transform is RectTransform rt))
                return target.transform.position;
            Vector3[] corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            return (corners[0] + corners[2]) / 2f;
        }

        private static PointerEventData Pointer(GameObject target)
        {
            return new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = ScreenPoint(target) };
        }

        /// <summary>Moves the pointer onto an element: exit to the old hovered objects, enter to the new ones up to
        /// their common parent. Null moves the pointer off the UI.</summary>
        public static void Hover(GameObject target)
        {
            if (target == hovered)
                return;
            PointerEventData data = target != null ? Pointer(target) : new PointerEventData(EventSystem.current);
            Transform common = null;
            for (Transform t = hovered != null ? hovered.transform : null; t != null && common == null; t = t.parent)
                if (target != null && target.transform.IsChildOf(t))
                    common = t;
            for (Transform t = hovered != null ? hovered.transform : null; t != null && t != common; t = t.parent)
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
            hovered = target;
            for (Transform t = target != null ? target.transform : null; t != null && t != common; t = t.parent)
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
        }

        public static void Exit() => Hover(null);

        /// <summary>A left click as Unity's input module does it: enter, the selection changes, down (up the hierarchy),
        /// up, then click when the pressed object is the click handler. False when the element is inactive or a
        /// CanvasGroup lets no click through to it.</summary>
        public static bool Click(GameObject target)
        {
            if (target == null || !target.activeInHierarchy)
                return false;
            CanvasGroup.Combine(target, out _, out _, out bool blocksRaycasts);
            if (!blocksRaycasts)
                return false;
            Hover(target);
            EventSystem system = EventSystem.current;
            PointerEventData data = Pointer(target);
            if (system != null && ExecuteEvents.GetEventHandler<ISelectHandler>(target) != system.currentSelectedGameObject)
                system.SetSelectedGameObject(null, data);
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            pressed ??= ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerUpHandler);
            if (pressed != null && pressed == ExecuteEvents.GetEventHandler<IPointerClickHandler>(target))
                ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerClickHandler);
            return true;
        }

        /// <summary>Picks an option of a Dropdown or TMP_Dropdown as a user does in the opened list: the value changes
        /// (onValueChanged fires when it differs) and the list closes, giving focus back to the dropdown.</summary>
        public static bool Choose(GameObject target, int index)
        {
            if (target == null || !target.activeInHierarchy)
                return false;
            if (target.GetComponent<TMP_Dropdown>() is TMP_Dropdown tmp && tmp.IsActive() && tmp.IsInteractable() && index >= 0 && index < tmp.options.Count)
            {
                tmp.value = index;
                tmp.Select();
                return true;
            }
            if (target.GetComponent<Dropdown>() is Dropdown legacy && legacy.IsActive() && legacy.IsInteractable() && index >= 0 && index < legacy.options.Count)
            {
                legacy.value = index;
                legacy.Select();
                return true;
            }
            return false;
        }

        /// <summary>Clicks an input field (TMP or legacy, on the object or under it), types the text into it and
        /// presses Enter. False when there is no field or it can't take focus.</summary>
        public static bool Type(GameObject target, string text)
        {
            if (target == null || !target.activeInHierarchy)
                return false;
            TMP_InputField tmp = target.GetComponentInChildren<TMP_InputField>();
            InputField legacy = tmp == null ? target.GetComponentInChildren<InputField>() : null;
            if (tmp == null && legacy == null || !Click(tmp != null ? tmp.gameObject : legacy.gameObject))
                return false;
            return tmp != null ? tmp.Type(text) : legacy.Type(text);
        }

        /// <summary>For each active root canvas (in scene order): its visible texts (active and enabled, not empty, not
        /// faded out by a CanvasGroup or under a disabled canvas) and the names of its active interactable selectables.</summary>
        public static List<(Canvas canvas, List<string> texts, List<string> selectables)> VisibleTexts()
        {
            var result = new List<(Canvas, List<string>, List<string>)>();
            foreach (Canvas canvas in Object.FindObjectsOfType<Canvas>())
            {
                if (!canvas.isRootCanvas || !canvas.isActiveAndEnabled)
                    continue;
                List<string> texts = new List<string>(), selectables = new List<string>();
                foreach (UIBehaviour ui in canvas.GetComponentsInChildren<UIBehaviour>())
                {
                    if (!ui.isActiveAndEnabled || !Shown(ui, canvas))
                        continue;
                    string text = ui is TMP_Text tmp ? tmp.text : ui is Text legacy ? legacy.text : null;
                    if (!string.IsNullOrEmpty(text))
                        texts.Add(text);
                    if (ui is Selectable s && s.IsInteractable())
                        selectables.Add(s.name);
                }
                result.Add((canvas, texts, selectables));
            }
            return result;
        }

        private static bool Shown(Component ui, Canvas root)
        {
            CanvasGroup.Combine(ui.gameObject, out float alpha, out _, out _);
            if (alpha <= 0f)
                return false;
            foreach (Canvas c in ui.GetComponentsInParent<Canvas>())
            {
                if (!c.enabled)
                    return false;
                if (c == root)
                    break;
            }
            return true;
        }
    }
}
