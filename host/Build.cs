using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Makes the objects the scene files held: GameObjects with their components, and blank placeholders
    /// where the scenes referenced art and sound that the repository does not have.
    /// </summary>
    public static class Build
    {
        /// <summary>
        /// The new object is parented first and only then set active or inactive, as the active
        /// argument says.
        /// </summary>
        public static GameObject Object(string name, Transform parent = null, bool active = true)
        {
            GameObject go = new GameObject(name);
            // worldPositionStays false: the child keeps its default local position, rotation and
            // scale under the parent.
            if (parent != null)
                go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
        {
            return Object(name, parent, active).AddComponent<T>();
        }

        public static Text Text(string name, Transform parent, string text = "")
        {
            Text label = Add<Text>(name, parent);
            label.text = text;
            return label;
        }

        public static Image Image(string name, Transform parent, bool active = true)
        {
            return Add<Image>(name, parent, active);
        }

        /// <summary>A button with its image and a child "Text" label; onClick is what the inspector bound.</summary>
        public static Button Button(string name, Transform parent, UnityAction onClick = null, bool active = true)
        {
            GameObject go = Object(name, parent, active);
            go.AddComponent<Image>();
            Button button = go.AddComponent<Button>();
            // The label is named "Text" and shows the button's name; callers find it with
            // Find("Text").
            Text("Text", go.transform, name);
            if (onClick != null)
                button.onClick.AddListener(onClick);
            return button;
        }

        public static GameObject Prefab(string name)
        {
            return Engine.CreatePrefab(name);
        }

        public static Sprite Sprite(string name)
        {
            Sprite sprite = new Sprite();
            sprite.name = name;
            return sprite;
        }

        public static Sprite[] Sprites(string name, int count)
        {
            Sprite[] sprites = new Sprite[count];
            // Names are name plus index: Sprites("loading_", 4) gives loading_0 to loading_3. A
            // count of zero gives an empty array.
            for (int i = 0; i < count; i++)
                sprites[i] = Sprite(name + i);
            return sprites;
        }

        public static AudioClip[] Clips(string name, int count)
        {
            AudioClip[] clips = new AudioClip[count];
            for (int i = 0; i < count; i++)
                clips[i] = AudioClip.Create(name + i, 1, 1, 44100, false);
            return clips;
        }

        /// <summary>Sets a field the inspector showed though the script keeps it private ([SerializeField]).</summary>
        public static void Inspector(object target, string field, object value)
        {
            // A private field is found only on the type that declares it, so the loop asks each
            // class up the chain with DeclaredOnly, and the most derived declaration wins. A name
            // no class declares throws MissingFieldException, so a renamed field fails at build
            // time instead of staying empty.
            for (System.Type type = target.GetType(); type != null; type = type.BaseType)
            {
                System.Reflection.FieldInfo info = type.GetField(field, System.Reflection.BindingFlags.Instance
                    | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    info.SetValue(target, value);
                    return;
                }
            }
            throw new System.MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>
        /// Gives every Text or Image field of a script that is still empty (public or [SerializeField]) a child
        /// of that name under parent (the script's own object by default): the labels and pictures it fills in.
        /// </summary>
        public static T Fill<T>(T script, Transform parent = null) where T : Component
        {
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance
                | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            // Without DeclaredOnly this also returns public fields of base classes, but not
            // private [SerializeField] fields declared in a base class; those stay empty.
            foreach (System.Reflection.FieldInfo field in script.GetType().GetFields(flags))
            {
                if (!field.IsPublic && !System.Attribute.IsDefined(field, typeof(SerializeField)))
                    continue;
                // Object here is UnityEngine.Object, whose null test also counts destroyed
                // objects. Fields already set are kept, so Fill can follow manual assignments.
                if (field.GetValue(script) as Object != null)
                    continue;
                Transform under = parent != null ? parent : script.transform;
                // Only fields of exactly Text or Image are filled; a field typed as a subclass or
                // as Graphic stays empty.
                if (field.FieldType == typeof(Text))
                    field.SetValue(script, Text(field.Name, under));
                else if (field.FieldType == typeof(Image))
                    field.SetValue(script, Image(field.Name, under));
            }
            return script;
        }
    }
}
