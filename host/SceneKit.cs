// Scene-building helpers for the start: Unity's editor would create these objects and the
// inspector would fill their fields; here the scene is built in code.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Stands in for animated visibility: clip events call Show and Hide by name, as an animated
    /// "enabled" curve would.
    /// </summary>
    public class AnimVisibility : MonoBehaviour
    {
        public Graphic graphic;
        public GameObject target;

        void Show()
        {
            if (graphic != null) graphic.enabled = true;
            if (target != null) target.SetActive(true);
        }

        void Hide()
        {
            if (graphic != null) graphic.enabled = false;
            if (target != null) target.SetActive(false);
        }
    }

    public class SceneKit
    {
        public readonly List<GameObject> Panels = new List<GameObject>();

        public static GameObject Obj(string name, Transform parent = null, bool active = true)
        {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent);
            go.SetActive(active);
            return go;
        }

        public static T Add<T>(GameObject go) where T : Component
        {
            return go.AddComponent<T>();
        }

        /// A UI object: position and size in canvas pixels from its parent's centre.
        public static GameObject UI(string name, Transform parent, float x = 0, float y = 0, float w = 200, float h = 80, bool active = true)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent);
            RectTransform rt = (RectTransform)go.transform;
            rt.localPosition = new Vector3(x, y, 0);
            rt.sizeDelta = new Vector2(w, h);
            go.SetActive(active);
            return go;
        }

        public static Text Label(string name, Transform parent, string text, float x = 0, float y = 0, float w = 400, float h = 80)
        {
            Text t = UI(name, parent, x, y, w, h).AddComponent<Text>();
            t.text = text;
            return t;
        }

        public static Image Img(string name, Transform parent, Sprite sprite = null, float x = 0, float y = 0, float w = 100, float h = 100)
        {
            Image i = UI(name, parent, x, y, w, h).AddComponent<Image>();
            i.sprite = sprite;
            return i;
        }

        /// A button wired to a handler, as an inspector OnClick entry would be.
        public static Button Btn(string name, Transform parent, string label, UnityAction onClick, float x = 0, float y = 0, float w = 200, float h = 80)
        {
            GameObject go = UI(name, parent, x, y, w, h);
            Button b = go.AddComponent<Button>();
            if (label != null) Label(name + "Label", go.transform, label, 0, 0, w, h);
            if (onClick != null) b.onClick.AddListener(onClick);
            return b;
        }

        /// A button whose Key sends its name (or, for a keyboard key, its letter) to KeyManager.
        public static Button KeyBtn(string name, Transform parent, string label, float x = 0, float y = 0, bool keyboardKey = false, float w = 200, float h = 80)
        {
            Button b = Btn(name, parent, label, null, x, y, w, h);
            Key k = b.gameObject.AddComponent<Key>();
            k.isKeyboardKey = keyboardKey;
            k.passButtonName = !keyboardKey;
            return b;
        }

        public static Toggle Tgl(string name, Transform parent, string label, UnityAction<bool> onChanged, float x = 0, float y = 0)
        {
            GameObject go = UI(name, parent, x, y);
            Toggle t = go.AddComponent<Toggle>();
            Label(name + "Label", go.transform, label);
            t.onValueChanged.AddListener(onChanged);
            return t;
        }

        public static ParticleSystem Particles(string name, Transform parent, bool active = true)
        {
            return Obj(name, parent, active).AddComponent<ParticleSystem>();
        }

        public static Transform Point(string name, Transform parent, Vector3 pos)
        {
            Transform t = Obj(name, parent).transform;
            t.localPosition = pos;
            return t;
        }

        /// A canvas whose local units are screen pixels; a raycaster gates its taps when asked for.
        public static GameObject Canvas(string name, Transform parent, Camera cam, bool raycaster)
        {
            GameObject go = UI(name, parent, 0, 0, Screen.width, Screen.height);
            go.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            go.AddComponent<Canvas>().worldCamera = cam;
            if (raycaster) go.AddComponent<GraphicRaycaster>();
            return go;
        }

        public UITransitions Slide(GameObject panel, GameManager.GameMode mask)
        {
            UITransitions t = panel.AddComponent<UITransitions>();
            t.modeMask = mask;
            t.vOnscreenOffset = ((RectTransform)panel.transform).localPosition;
            t.vOffscreenOffset = t.vOnscreenOffset + new Vector3(Screen.width * 2, 0, 0);
            Panels.Add(panel);
            return t;
        }

        public GameObject Panel(string name, Transform parent, bool active = false)
        {
            GameObject go = UI(name, parent, 0, 0, Screen.width, Screen.height, active);
            Panels.Add(go);
            return go;
        }

        /// A text that is hidden until its animator's clip shows it.
        public static Animator AnimatedText(string name, Transform parent, string text, float length)
        {
            Text t = Label(name, parent, text);
            t.enabled = false;
            AnimVisibility v = t.gameObject.AddComponent<AnimVisibility>();
            v.graphic = t;
            Animator a = t.gameObject.AddComponent<Animator>();
            a.SetClip("PlayAnim", new AnimationClip(name, length).Event(0f, "Show").Event(length, "Hide"));
            return a;
        }

        /// A share screen's parts, as ScreenGrabManager and ScreenGrabManager2 both take them.
        public class ShareParts
        {
            public Canvas canvas;
            public Text guessy, title, pattern;
            public CluePanel answer;
            public List<CluePanel> panels = new List<CluePanel>();
            public List<Transform> positions = new List<Transform>();
        }

        /// The screen a grab captures: texts, an answer panel and three clue panels (text and flag,
        /// no buy button), with a camera position for each count of revealed clues.
        public static ShareParts ShareScreen(string prefix, Transform parent, Camera cam, Transform posParent)
        {
            GameObject go = Canvas(prefix + "Canvas", parent, cam, false);
            ShareParts s = new ShareParts { canvas = go.GetComponent<Canvas>() };
            s.guessy = Label(prefix + "GuessyText", go.transform, "", 0, 800);
            s.title = Label(prefix + "Title", go.transform, "", 0, 700);
            s.pattern = Label(prefix + "AnswerPattern", go.transform, "", 0, -700);
            for (int i = -1; i < 3; i++)
            {
                string name = prefix + (i < 0 ? "AnswerPanel" : "CluePanel" + i);
                CluePanel cp = Add<CluePanel>(UI(name, go.transform, 0, 400 - i * 200, 1000, 180));
                cp.clueIndex = i;
                cp.smallText = Label(name + "Text", cp.transform, "");
                cp.flagImage = Img(name + "Flag", cp.transform, null, -400);
                if (i < 0)
                    s.answer = cp;
                else
                {
                    s.panels.Add(cp);
                    s.positions.Add(Point(prefix + "CamPos" + i, posParent, new Vector3(0, 8 + i, -25 + i * 2)));
                }
            }
            return s;
        }

        public static List<T> List<T>(params T[] items)
        {
            return new List<T>(items);
        }
    }
}
