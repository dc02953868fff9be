// Stand-in for the Unity engine's game objects and components: attaching a component calls its OnEnable, and
// switching Behaviour.enabled calls OnEnable or OnDisable when the value changes, as Unity does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Transform
    {
        public Vector3 position;
    }

    public sealed class GameObject
    {
        private readonly List<Component> components = new List<Component>();

        public readonly Transform transform = new Transform();
        public int layer;
        public string name;

        public GameObject(string name)
        {
            this.name = name;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            component.SendMessage("OnEnable");
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component component in components)
            {
                if (component is T found) return found;
            }
            return null;
        }
    }

    /// <summary>Base of the engine's objects. Nothing native stands behind them here, so destroying releases nothing.</summary>
    public class Object
    {
        public static void DestroyImmediate(Object obj) { }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

        internal void SendMessage(string methodName)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            method?.Invoke(this, null);
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                SendMessage(value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class ScriptableObject
    {
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float aspect = 1f;
        public float nearClipPlane = 0.3f;

        /// <summary>
        /// Perspective projection looking along +z from the camera's position: (0, 0) is the bottom left of the
        /// view, (1, 1) the top right, z the distance along the view.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            float halfHeight = d.z * MathF.Tan(fieldOfView * 0.5f * MathF.PI / 180f);
            return new Vector3(0.5f + 0.5f * d.x / (halfHeight * aspect), 0.5f + 0.5f * d.y / halfHeight, d.z);
        }
    }
}
