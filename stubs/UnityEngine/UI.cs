// Stand-in for UnityEngine.Events, UnityEngine.UI and UnityEngine.SceneManagement: UI components keep their
// values and raise their events; scenes are the setups registered with the host.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract partial class UnityEventBase { }

    public partial class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction a) => calls.Add(a);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
    }

    public partial class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> a) => calls.Add(a);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 v) { foreach (UnityAction<T0> a in calls.ToArray()) a(v); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public partial class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public partial class Text : Graphic
    {
        public string text = "";
    }

    public partial class Image : Graphic
    {
        public enum Type { Simple, Filled }
        public Sprite sprite;
        public Type type;
        float fill = 1;
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }

    public partial class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public partial class Button : Selectable
    {
        public partial class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public partial class InputField : Selectable
    {
        public partial class SubmitEvent : UnityEvent<string> { }
        string value = "";
        public SubmitEvent onEndEdit = new SubmitEvent();
        public string text
        {
            get => value;
            set => this.value = value ?? "";
        }
        /// <summary>
        /// Does nothing here, while Unity's InputField.Select gives the field input focus.
        /// </summary>
        public void Select() { }
        /// <summary>Host API: the player types a text and ends the edit.</summary>
        public void EndEdit(string typed) { text = typed; onEndEdit.Invoke(this.value); }
    }

    public partial class ScrollRect : MonoBehaviour
    {
        public RectTransform content, viewport;
        float v = 1;
        public float verticalNormalizedPosition { get => v; set => v = Mathf.Clamp01(value); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public enum LoadSceneMode { Single }

    public static partial class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        internal static void RaiseLoaded(string name) => sceneLoaded?.Invoke(new Scene { name = name }, LoadSceneMode.Single);
        /// <summary>Loads at the end of the frame, as Unity does.</summary>
        public static void LoadScene(string name) => Engine.RequestScene(name);
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}
