// Working replacement of the maker's UI framework (Miroza.UI): a page is a UI screen built from res/UI/<PageName>.layout,
// holding nodes (panels) that it finds in its layout or adds from res/UI/<NodeName>.layout. Written from the game's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Miroza.UI
{
    public abstract class Page : MonoBehaviour
    {
        /// <summary>Called once when the page is built, with the arguments OpenPage was given.</summary>
        public virtual void Init(params object[] args)
        {
        }

        public virtual void Open()
        {
            gameObject.SetActive(true);
            InitAllNodes();
        }

        public virtual void Refresh()
        {
        }

        public virtual void Close()
        {
            gameObject.SetActive(false);
        }

        /// <summary>Gives every node in the page's layout its page and its Init, once.</summary>
        public void InitAllNodes()
        {
            foreach (Node node in GetComponentsInChildren<Node>(true))
            {
                if (node.ParentPage == null)
                {
                    node.ParentPage = this;
                    node.Init();
                }
            }
        }

        public T GetNode<T>() where T : Node
        {
            return (T)GetNode(typeof(T));
        }

        public Node GetNode(Type type)
        {
            if (type == null)
                return null;
            foreach (Node node in GetComponentsInChildren<Node>(true))
            {
                if (type.IsInstanceOfType(node) && !node.m_Removed)
                    return node;
            }
            return null;
        }

        /// <summary>The page's node of the type if it has one (in its layout or added before), else one built from
        /// res/UI/<NodeName>.layout under the page with its Init run on the arguments; then opened unless asked not to.</summary>
        public Node AddNode<T>(bool open = true, params object[] args) where T : Node
        {
            return AddNode(typeof(T), open, args);
        }

        public Node AddNode(Type type, bool open = true, params object[] args)
        {
            Node node = GetNode(type);
            if (node == null)
            {
                GameObject go = UIFactory.Create(type.Name, type, transform);
                node = (Node)go.GetComponent(type);
                node.ParentPage = this;
                node.Init(args ?? new object[0]);
            }
            if (open)
                node.Open();
            return node;
        }
    }

    public class Node : MonoBehaviour
    {
        [NonSerialized]
        public Page ParentPage;
        [NonSerialized]
        internal bool m_Removed;

        /// <summary>The canvas at the root of the UI the node is in.</summary>
        public Canvas RootCanvas
        {
            get { return PageManager.Instance.GetComponent<Canvas>(); }
        }

        public static Node AddAndOpen<T>(Page page, bool open, params object[] args) where T : Node
        {
            Node node = page.AddNode<T>(open, args);
            node.Open();
            return node;
        }

        public virtual void Init(params object[] args)
        {
        }

        public virtual void Open()
        {
            gameObject.SetActive(true);
        }

        public virtual void Refresh()
        {
        }

        /// <summary>Whether the node is open (its object active).</summary>
        public bool IsShown()
        {
            return gameObject.activeSelf;
        }

        public virtual void Close(bool destroy = false)
        {
            if (destroy)
            {
                m_Removed = true;
                Destroy(gameObject);
            }
            else
                gameObject.SetActive(false);
        }
    }

    /// <summary>Builds a UI object from its layout, or a bare object with the component when there is no layout.</summary>
    public static class UIFactory
    {
        public static GameObject Create(string name, Type component, Transform parent)
        {
            GameObject prefab = Resources.Load<GameObject>("UI/" + name);
            GameObject go;
            if (prefab != null)
            {
                go = Instantiate(prefab, parent);
            }
            else
            {
                go = new GameObject(name);
                go.transform.SetParent(parent, false);
                if (component != null)
                    go.AddComponent(component);
            }
            go.name = name;
            return go;
        }

        static GameObject Instantiate(GameObject prefab, Transform parent)
        {
            return UnityEngine.Object.Instantiate(prefab, parent);
        }
    }
}
