// Our own pointer/keyboard feed for the start and the tests (not a Unity API): it does the part of
// Unity's input module that sends pointer, select and submit events to the object under the pointer.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class PointerFeed
    {
        private static readonly List<GameObject> s_Hovered = new List<GameObject>();
        private static readonly GameObject[] s_Pressed = new GameObject[3];

        // The innermost object the pointer is over, or null.
        public static GameObject Hovered
        {
            get { s_Hovered.RemoveAll(g => g == null); return s_Hovered.Count > 0 ? s_Hovered[0] : null; }
        }

        private static PointerEventData Data(PointerEventData.InputButton button)
        {
            return new PointerEventData(EventSystem.current)
            {
                button = button,
                position = Input.mousePosition,
                pointerEnter = Hovered
            };
        }

        // An object the pointer can hit: active, and no canvas group above it blocks raycasts.
        public static bool Reachable(GameObject go)
        {
            if (go == null || !go.activeInHierarchy)
                return false;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.blocksRaycasts) return false;
                    stop |= g.ignoreParentGroups;
                }
                if (stop) break;
            }
            return true;
        }

        private static List<T> Handlers<T>(GameObject go) where T : class
        {
            List<T> found = new List<T>();
            if (go == null || !go.activeInHierarchy)
                return found;
            foreach (Component c in go.GetComponents<Component>())
                if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled))
                    found.Add(h);
            return found;
        }

        // Calls the handlers of T on the object; true if there were any.
        internal static bool Execute<T>(GameObject go, Action<T> call) where T : class
        {
            List<T> handlers = Handlers<T>(go);
            foreach (T h in handlers)
                call(h);
            return handlers.Count > 0;
        }

        // The object itself or its nearest parent that handles T, as Unity bubbles events.
        internal static GameObject HandlerOf<T>(GameObject go) where T : class
        {
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Count > 0)
                    return t.gameObject;
            return null;
        }

        private static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> call) where T : class
        {
            GameObject target = HandlerOf<T>(go);
            Execute(target, call);
            return target;
        }

        // The pointer moves onto the object: objects it left get exit, the object and parents it newly entered get enter.
        public static bool Enter(GameObject go)
        {
            if (!Reachable(go))
                return false;
            List<GameObject> chain = new List<GameObject>();
            for (Transform t = go.transform; t != null; t = t.parent)
                chain.Add(t.gameObject);
            PointerEventData data = Data(PointerEventData.InputButton.Left);
            foreach (GameObject old in s_Hovered.ToArray())
                if (old != null && !chain.Contains(old))
                    Execute<IPointerExitHandler>(old, h => h.OnPointerExit(data));
            data.pointerEnter = go;
            foreach (GameObject g in chain)
                if (!s_Hovered.Contains(g))
                    Execute<IPointerEnterHandler>(g, h => h.OnPointerEnter(data));
            s_Hovered.Clear();
            s_Hovered.AddRange(chain);
            return true;
        }

        // The pointer leaves the object (to its parent): it and the objects inside it that were entered get exit.
        public static bool Exit(GameObject go)
        {
            int index = s_Hovered.IndexOf(go);
            if (go == null || index < 0)
                return false;
            PointerEventData data = Data(PointerEventData.InputButton.Left);
            GameObject[] left = s_Hovered.GetRange(0, index + 1).ToArray();
            s_Hovered.RemoveRange(0, index + 1);
            data.pointerEnter = Hovered;
            foreach (GameObject g in left)
                Execute<IPointerExitHandler>(g, h => h.OnPointerExit(data));
            return true;
        }

        // A button goes down over the object: the selection is dropped unless the object selects the same,
        // and the nearest handler of pointer down (else of click) becomes the pressed object.
        public static bool Down(GameObject go, PointerEventData.InputButton button)
        {
            if (!Reachable(go))
                return false;
            PointerEventData data = Data(button);
            EventSystem es = EventSystem.current;
            if (es != null && HandlerOf<ISelectHandler>(go) != es.currentSelectedGameObject)
                es.SetSelectedGameObject(null, data);
            GameObject press = ExecuteHierarchy<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            if (press == null)
                press = HandlerOf<IPointerClickHandler>(go);
            s_Pressed[(int)button] = press;
            return press != null;
        }

        // The button is released over the object: the pressed object gets up, and click if it also handles clicks here.
        public static bool Up(GameObject go, PointerEventData.InputButton button)
        {
            GameObject press = s_Pressed[(int)button];
            s_Pressed[(int)button] = null;
            if (press == null)
                return false;
            PointerEventData data = Data(button);
            data.pointerPress = press;
            Execute<IPointerUpHandler>(press, h => h.OnPointerUp(data));
            if (Reachable(go) && HandlerOf<IPointerClickHandler>(go) == press)
                Execute<IPointerClickHandler>(press, h => h.OnPointerClick(data));
            return true;
        }

        public static bool Click(GameObject go, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            return Down(go, button) & Up(go, button);
        }

        // Typing into an input field: it takes focus and its text becomes the given one.
        public static bool Type(GameObject go, string text)
        {
            InputField field = go != null ? go.GetComponent<InputField>() : null;
            if (field == null || !Reachable(go) || !field.IsActive() || !field.IsInteractable())
                return false;
            if (EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(go);
            field.ActivateInputField();
            field.text = text;
            return true;
        }

        // The submit key: a focused input field ends editing (a new-line field takes a new line);
        // anything else gets the submit event (a button clicks).
        public static bool Submit(GameObject go)
        {
            InputField field = go != null ? go.GetComponent<InputField>() : null;
            if (field != null && field.isFocused)
            {
                if (field.lineType == InputField.LineType.MultiLineNewline)
                    field.text += "\n";
                else
                    field.DeactivateInputField();
                return true;
            }
            return Reachable(go) && Execute<ISubmitHandler>(go, h => h.OnSubmit(new BaseEventData(EventSystem.current)));
        }
    }
}
